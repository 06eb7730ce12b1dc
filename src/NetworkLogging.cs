using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// TCP network logging: the server alone writes the log file, and the stations send it their
    /// contacts as ADD, EDIT and DELETE transactions (see Form1.NetworkTransactionFromServer).
    /// </summary>
    public static class NetworkLogging
    {
        public static bool TCPNetworkLogging;
        // Whether this station is a client; otherwise it is the server (for band and chat too).
        public static bool TCPNetworkClient;

        private static readonly FieldInfo[] Fields = typeof(VariablesQSORecord).GetFields();

        /// <summary>
        /// The contact as one line of XML, &lt;QSO&gt;&lt;fldCall&gt;W1AW&lt;/fldCall&gt;…&lt;/QSO&gt;;
        /// its text is escaped, so it cannot break the &lt;EOR&gt; framing.
        /// </summary>
        public static string CreateStringRecord(VariablesQSORecord record)
        {
            return new XElement("QSO", Fields.Select(f => new XElement(f.Name, Convert.ToString(f.GetValue(record) ?? "", CultureInfo.InvariantCulture)))).ToString(SaveOptions.DisableFormatting);
        }

        public static VariablesQSORecord ParseStringRecord(string xml)
        {
            return ParseRecord(XElement.Parse(xml));
        }

        /// <summary>
        /// The whole log, record after record, as the server sends it to a client that is behind.
        /// </summary>
        public static string CreateStringLog(IEnumerable<VariablesQSORecord> records)
        {
            return string.Concat(records.Select(CreateStringRecord));
        }

        public static List<VariablesQSORecord> ParseStringLog(string xml)
        {
            return XElement.Parse("<LOG>" + xml + "</LOG>").Elements("QSO").Select(ParseRecord).ToList();
        }

        private static VariablesQSORecord ParseRecord(XElement element)
        {
            VariablesQSORecord record = new VariablesQSORecord();
            foreach (FieldInfo f in Fields)
            {
                XElement value = element.Element(f.Name);
                if (value != null && (value.Value.Length > 0 || f.FieldType == typeof(string)))
                    f.SetValue(record, Convert.ChangeType(value.Value, f.FieldType, CultureInfo.InvariantCulture));
            }
            return record;
        }

        /// <summary>
        /// Writes an edited contact over the one with the same key in the log file.
        /// </summary>
        public static void UpdateRecord(string path, VariablesQSORecord record)
        {
            string sets = string.Join(", ", Fields.Where(f => f.Name != "fldPrimaryKey").Select(f => f.Name + " = @" + f.Name));
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(path))
            using (SqliteCommand command = new SqliteCommand("update tblcontacts set " + sets + " where fldPrimaryKey = @fldPrimaryKey", connection))
            {
                foreach (FieldInfo f in Fields)
                    command.Parameters.AddWithValue("@" + f.Name, f.GetValue(record) ?? "");
                command.ExecuteNonQuery();
            }
        }

        public static void DeleteRecord(string path, int key)
        {
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(path))
            using (SqliteCommand command = new SqliteCommand("delete from tblcontacts where fldPrimaryKey = @key", connection))
            {
                command.Parameters.AddWithValue("@key", key);
                command.ExecuteNonQuery();
            }
        }
    }
}
