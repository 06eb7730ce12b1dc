using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// The log as ADIF: export, import, and the check every stored contact passes.
    /// </summary>
    public static class ADIF
    {
        // ADIF field names and the record fields they carry. Every other field of a contact
        // travels as APP_ZALLEDOR_<field>, so an export imported again gives the same contacts.
        private static readonly string[,] Map =
        {
            { "CALL", "fldCall" }, { "QSO_DATE", "fldDateStr" }, { "TIME_ON", "fldTimeOnStr" }, { "TIME_OFF", "fldTimeOffStr" },
            { "BAND", "fldBand" }, { "MODE", "fldMode" }, { "FREQ", "fldFrequency" }, { "RST_SENT", "fldRstS" },
            { "RST_RCVD", "fldRstR" }, { "STX", "fldSerialNoS" }, { "SRX", "fldSerialNoR" }, { "PRECEDENCE", "fldPrecedence" },
            { "CHECK", "fldCheck" }, { "ARRL_SECT", "fldSection" }, { "CONTEST_ID", "fldContestID" }, { "COMMENT", "fldComments" },
            { "OPERATOR", "fldOperator" }, { "NAME", "fldNameR" }, { "STATE", "fldState" }, { "COUNTRY", "fldCountryWorked" },
            { "CQZ", "fldCQZone" }, { "ITUZ", "fldITUZone" }, { "GRIDSQUARE", "fldGridR" }, { "TX_PWR", "fldPower" },
            { "CLASS", "fldClass" }, { "CONT", "fldContinent" }, { "PFX", "fldPrefix" }, { "CNTY", "fldCountyR" },
        };
        private const string AppPrefix = "APP_ZALLEDOR_";

        private static string Tag(string name, string value)
        {
            return "<" + name + ":" + value.Length + ">" + value + " ";
        }

        private static string ToAdif(string name, string value)
        {
            switch (name)
            {
                case "QSO_DATE":
                    return value.Replace("/", "");
                case "TIME_ON": case "TIME_OFF":
                    return value.Replace(":", "");
                case "BAND":
                    return value == "Other" ? "" : value.EndsWith("cm") ? value : value + "m";
                case "MODE":
                    return value == "PH" || value == "USB" || value == "LSB" ? "SSB" : value == "DIG" ? "RTTY" : value;
                case "CONTEST_ID":
                    return value == "ARRL-SS-PH" ? "ARRL-SS-SSB" : value;
            }
            return value;
        }

        private static string FromAdif(string name, string value)
        {
            switch (name)
            {
                case "BAND":
                    return value.ToLower().EndsWith("cm") ? value.ToLower() : value.TrimEnd('m', 'M');
                case "MODE":
                    return value.ToUpper() == "SSB" ? "PH" : value.ToUpper();
                case "CONTEST_ID":
                    return value.ToUpper() == "ARRL-SS-SSB" ? "ARRL-SS-PH" : value.ToUpper();
            }
            return value;
        }

        /// <summary>
        /// Writes the log's contacts (with allRecords false only the last one) as ADIF, with a
        /// header unless the records are appended to a file that is already there.
        /// </summary>
        public static void ExportADIFFile(string path, ProgressBar progress, bool allRecords, bool appendToFile)
        {
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldPrimaryKey");
            List<VariablesQSORecord> records = QSOListTemp.QSOlistTemp;
            if (!allRecords)
                records = records.Skip(Math.Max(0, records.Count - 1)).ToList();
            StringBuilder adif = new StringBuilder();
            if (!appendToFile || !ApplicationPath.FileExists(path))
                adif.Append(Constants.FullTitle + " ADIF export of " + MainWorker.userPathFile + "\r\n" + Tag("ADIF_VER", "3.1.4") + Tag("PROGRAMID", "ZalleDor") + Tag("PROGRAMVERSION", Constants.ProgramVersion) + "<EOH>\r\n");
            string[] mapped = Enumerable.Range(0, Map.GetLength(0)).Select(i => Map[i, 1]).ToArray();
            progress.Maximum = records.Count + 1;
            progress.Value = 0;
            progress.Visible = true;
            foreach (VariablesQSORecord record in records)
            {
                for (int i = 0; i < Map.GetLength(0); i++)
                {
                    string value = ToAdif(Map[i, 0], (string)typeof(VariablesQSORecord).GetField(Map[i, 1]).GetValue(record) ?? "");
                    if (value.Length > 0)
                        adif.Append(Tag(Map[i, 0], value));
                }
                if (Variables.userCall.Length > 0)
                    adif.Append(Tag("STATION_CALLSIGN", Variables.userCall));
                foreach (FieldInfo field in typeof(VariablesQSORecord).GetFields().Where(f => f.Name != "fldPrimaryKey" && !mapped.Contains(f.Name)))
                {
                    object value = field.GetValue(record);
                    if (value is double ? (double)value != 0 : !string.IsNullOrEmpty((string)value))
                        adif.Append(Tag(AppPrefix + field.Name.ToUpper(), Convert.ToString(value, CultureInfo.InvariantCulture)));
                }
                adif.Append("<EOR>\r\n");
                progress.Value++;
                Application.DoEvents();
            }
            progress.Visible = false;
            using (StreamWriter writer = new StreamWriter(path, appendToFile, new UTF8Encoding(false)))
                writer.Write(adif.ToString());
        }

        /// <summary>
        /// Reads the records of an ADIF file: each a run of &lt;NAME:length[:type]&gt;value tags, in
        /// any order and case, ended by &lt;EOR&gt;. Whatever comes before &lt;EOH&gt; is the header.
        /// </summary>
        private static List<Dictionary<string, string>> ReadRecords(string text)
        {
            List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();
            Dictionary<string, string> fields = new Dictionary<string, string>();
            int at = text.StartsWith("<") ? 0 : text.IndexOf("<EOH>", StringComparison.OrdinalIgnoreCase);
            at = at < 0 ? 0 : at;
            while ((at = text.IndexOf('<', at)) >= 0)
            {
                int close = text.IndexOf('>', at);
                if (close < 0)
                    break;
                string[] spec = text.Substring(at + 1, close - at - 1).Split(':');
                string name = spec[0].Trim().ToUpper();
                at = close + 1;
                int length;
                if (name == "EOR")
                {
                    if (fields.Count > 0)
                        records.Add(fields);
                    fields = new Dictionary<string, string>();
                }
                else if (spec.Length > 1 && int.TryParse(spec[1], out length) && length >= 0)
                {
                    length = Math.Min(length, text.Length - at);
                    fields[name] = text.Substring(at, length);
                    at += length;
                }
            }
            return records;
        }

        /// <summary>
        /// Adds the records of an ADIF file to the log, each through FinalCheckBeforeAdding, in
        /// one transaction.
        /// </summary>
        public static void ImportADIFFile(string path, ProgressBar progress, Label dialogue)
        {
            List<Dictionary<string, string>> records = ReadRecords(File.ReadAllText(path));
            progress.Maximum = records.Count + 1;
            progress.Value = 0;
            progress.Visible = true;
            SqliteConnection connection = AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile);
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (Dictionary<string, string> fields in records)
                {
                    VariablesQSORecord record = new VariablesQSORecord();
                    foreach (KeyValuePair<string, string> pair in fields)
                    {
                        string name = null;
                        for (int i = 0; i < Map.GetLength(0); i++)
                        {
                            if (Map[i, 0] == pair.Key)
                                name = Map[i, 1];
                        }
                        if (pair.Key == "SRX_STRING" || pair.Key == "STX_STRING")
                            name = pair.Key == "SRX_STRING" ? "fldSerialNoR" : "fldSerialNoS";
                        FieldInfo field = name != null ? typeof(VariablesQSORecord).GetField(name)
                            : pair.Key.StartsWith(AppPrefix) ? typeof(VariablesQSORecord).GetFields().FirstOrDefault(f => f.Name.ToUpper() == pair.Key.Substring(AppPrefix.Length)) : null;
                        if (field == null || field.Name == "fldPrimaryKey")
                            continue;
                        if (field.FieldType == typeof(double))
                            field.SetValue(record, double.Parse(pair.Value, CultureInfo.InvariantCulture));
                        else
                            field.SetValue(record, name != null ? FromAdif(pair.Key, pair.Value.Trim()) : pair.Value);
                    }
                    FinalCheckBeforeAdding(ref record);
                    MainWorker.AddRecord(record, 1);
                    progress.Value++;
                }
                transaction.Commit();
            }
            progress.Visible = false;
            Backup.needToBackup = true;
            if (dialogue != null)
                dialogue.Text = records.Count + " contacts imported from " + path + ".";
        }

        private static readonly string[] DateForms = { "yyyy/MM/dd", "yyyyMMdd", "yyyy-MM-dd", "yyyy/M/d", "yyyy-M-d", "M/d/yyyy" };
        private static readonly string[] TimeForms = { "HH:mm", "HHmm", "HHmmss", "HH:mm:ss", "H:mm", "Hmm" };

        /// <summary>
        /// Puts a contact in the log's own forms before it is stored: no nulls, the call in capitals,
        /// the band from the frequency when it has none, the date as yyyy/MM/dd and the times as
        /// HH:mm. A contact already in these forms stays as it is.
        /// </summary>
        public static void FinalCheckBeforeAdding(ref VariablesQSORecord record)
        {
            foreach (FieldInfo field in typeof(VariablesQSORecord).GetFields().Where(f => f.FieldType == typeof(string)))
            {
                if (field.GetValue(record) == null)
                    field.SetValue(record, "");
            }
            record.fldCall = record.fldCall.Trim().ToUpper();
            if (record.fldBand.Length == 0)
                record.fldBand = BandSectionStateLookup.BandFromFrequency(record.fldFrequency);
            DateTime when;
            if (DateTime.TryParseExact(record.fldDateStr.Trim(), DateForms, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                record.fldDateStr = when.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            if (DateTime.TryParseExact(record.fldTimeOnStr.Trim(), TimeForms, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                record.fldTimeOnStr = when.ToString("HH:mm", CultureInfo.InvariantCulture);
            if (DateTime.TryParseExact(record.fldTimeOffStr.Trim(), TimeForms, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                record.fldTimeOffStr = when.ToString("HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
