/*
 * Converts the log's contacts to and from ADIF text. Export reads every contact through MainWorker
 * and walks the record's fields by reflection. It writes mapped fields under their ADIF names via
 * ToAdif and the rest under the App prefix. Import splits the text into one tag dictionary per
 * record and sets matching fields by reflection with FromAdif. It then passes each record through
 * FinalCheckBeforeAdding before adding it.
 */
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
        // ADIF fields and the record fields they carry. The other fields of a contact travel as
        // APP_ZALLEDOR_<FIELD>, so an export imported again gives the same contacts.
        private static readonly Dictionary<string, string> Map = new Dictionary<string, string>
        {
            { "CALL", "fldCall" }, { "QSO_DATE", "fldDateStr" }, { "TIME_ON", "fldTimeOnStr" }, { "BAND", "fldBand" },
            { "MODE", "fldMode" }, { "FREQ", "fldFrequency" }, { "RST_SENT", "fldRstS" }, { "RST_RCVD", "fldRstR" },
            { "STX", "fldSerialNoS" }, { "SRX", "fldSerialNoR" }, { "PRECEDENCE", "fldPrecedence" }, { "CHECK", "fldCheck" },
            { "ARRL_SECT", "fldSection" }, { "CONTEST_ID", "fldContestID" }, { "COMMENT", "fldComments" },
            { "OPERATOR", "fldOperator" }, { "NAME", "fldNameR" }, { "STATE", "fldState" }, { "COUNTRY", "fldCountryWorked" },
        };
        private const string App = "APP_ZALLEDOR_";
        private static readonly FieldInfo[] Fields = typeof(VariablesQSORecord).GetFields().Where(f => f.Name != "fldPrimaryKey").ToArray();

        private static string Tag(string name, string value)
        {
            // Tag("CALL", "W1AW") gives <CALL:4>W1AW and a space; ReadRecords skips to the next
            // '<', so the space is never read.
            return "<" + name + ":" + value.Length + ">" + value + " ";
        }

        // The log keeps phone as PH; ADIF calls it SSB.
        private static string ToAdif(string name, string value)
        {
            switch (name)
            {
                // yyyy/MM/dd goes out as yyyyMMdd, which Reform turns back on import.
                case "QSO_DATE": return value.Replace("/", "");
                // 14:05 goes out as 1405.
                case "TIME_ON": return value.Replace(":", "");
                // 20 goes out as 20m; Other becomes empty, so the export loop writes no BAND tag.
                case "BAND": return value == "Other" ? "" : value.EndsWith("cm") ? value : value + "m";
                // On import SSB comes back as PH, while RTTY stays RTTY.
                case "MODE": return RigInterface.PH_CWorDig(value) == "PH" ? "SSB" : value == "DIG" ? "RTTY" : value;
                case "CONTEST_ID": return value.Replace("-PH", "-SSB");
            }
            return value;
        }

        private static string FromAdif(string name, string value)
        {
            switch (name)
            {
                // 15M gives 15, while 23CM becomes 23cm so the cm is kept.
                case "BAND": return value.ToLower().EndsWith("cm") ? value.ToLower() : value.TrimEnd('m', 'M');
                case "MODE": return value.ToUpper() == "SSB" ? "PH" : value.ToUpper();
                case "CONTEST_ID": return value.ToUpper().Replace("-SSB", "-PH");
            }
            return value.Trim();
        }

        /// <summary>
        /// Writes the log's contacts (with allRecords false only the last one) as ADIF, with a
        /// header unless they are appended to a file already there.
        /// </summary>
        public static void ExportADIFFile(string path, ProgressBar progress, bool allRecords, bool appendToFile)
        {
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldPrimaryKey");
            List<VariablesQSORecord> records = QSOListTemp.QSOlistTemp;
            // On an empty log Skip(-1) yields nothing, so at most a header is written.
            if (!allRecords)
                records = records.Skip(records.Count - 1).ToList();
            StringBuilder adif = new StringBuilder();
            // Appending to an existing file adds records only, keeping that file's single header.
            if (!appendToFile || !ApplicationPath.FileExists(path))
                adif.Append(Constants.FullTitle + " log " + MainWorker.userPathFile + "\r\n" + Tag("ADIF_VER", "3.1.4") + Tag("PROGRAMID", "ZalleDor") + "<EOH>\r\n");
            progress.Maximum = records.Count + 1;
            progress.Value = 0;
            progress.Visible = true;
            foreach (VariablesQSORecord record in records)
            {
                foreach (FieldInfo field in Fields)
                {
                    object value = field.GetValue(record);
                    // An unmapped field gets the default pair, whose null key sends it out under
                    // the App prefix.
                    string name = Map.FirstOrDefault(m => m.Value == field.Name).Key;
                    // Each field Map names must be a string, as it is cast. Other fields use the
                    // invariant culture, so a double parses back the same on import in any locale.
                    string text = name != null ? ToAdif(name, (string)value ?? "") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                    if (text.Length > 0 && !(value is double && (double)value == 0))
                        adif.Append(Tag(name ?? App + field.Name.ToUpper(), text));
                }
                // On import STATION_CALLSIGN has neither a Map entry nor the App prefix, so it
                // matches no field and is dropped.
                adif.Append((Variables.userCall.Length > 0 ? Tag("STATION_CALLSIGN", Variables.userCall) : "") + "<EOR>\r\n");
                progress.Value++;
            }
            progress.Visible = false;
            using (StreamWriter writer = new StreamWriter(path, appendToFile, new UTF8Encoding(false)))
                writer.Write(adif.ToString());
        }

        /// <summary>
        /// The records of an ADIF file: runs of &lt;NAME:length[:type]&gt;value tags in any order and
        /// case, each ended by &lt;EOR&gt;, after the header that ends with &lt;EOH&gt;.
        /// </summary>
        private static List<Dictionary<string, string>> ReadRecords(string text)
        {
            List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Reading starts at <EOH>, skipping header tags such as ADIF_VER; with no <EOH>,
            // Math.Max turns -1 into 0.
            int at = text.StartsWith("<") ? 0 : Math.Max(0, text.IndexOf("<EOH>", StringComparison.OrdinalIgnoreCase));
            int close, length;
            while ((at = text.IndexOf('<', at)) >= 0 && (close = text.IndexOf('>', at)) > 0)
            {
                // FREQ:6:N splits into FREQ, 6 and N; the type part is ignored.
                string[] spec = text.Substring(at + 1, close - at - 1).Split(':');
                at = close + 1;
                // An <EOR> with no fields before it adds nothing, and fields after the last <EOR>
                // are never added.
                if (spec[0].ToUpper() == "EOR" && fields.Count > 0)
                {
                    records.Add(fields);
                    fields = new Dictionary<string, string>();
                }
                else if (spec.Length > 1 && int.TryParse(spec[1], out length) && length >= 0)
                {
                    // Clipping keeps a cut-off file from throwing. Moving past the value keeps a
                    // '<' inside it from being read as a tag.
                    length = Math.Min(length, text.Length - at);
                    // A tag repeated within one record keeps its last value.
                    fields[spec[0].Trim().ToUpper()] = text.Substring(at, length);
                    at += length;
                }
            }
            return records;
        }

        /// <summary>
        /// Adds the records of an ADIF file to the log in one transaction, each through
        /// FinalCheckBeforeAdding.
        /// </summary>
        public static void ImportADIFFile(string path, ProgressBar progress, Label dialogue)
        {
            List<Dictionary<string, string>> records = ReadRecords(File.ReadAllText(path));
            progress.Maximum = records.Count + 1;
            progress.Value = 0;
            progress.Visible = true;
            // Commit comes only after the loop, so an exception from any record leaves the
            // transaction uncommitted.
            using (SqliteTransaction transaction = AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile).BeginTransaction())
            {
                foreach (Dictionary<string, string> fields in records)
                {
                    VariablesQSORecord record = new VariablesQSORecord();
                    foreach (KeyValuePair<string, string> pair in fields)
                    {
                        // APP_ZALLEDOR_FLDTIMEOFFSTR loses its prefix and matches fldTimeOffStr
                        // case-insensitively below. Any other unmapped tag gets an empty name,
                        // matches no field, and is ignored.
                        string name = Map.ContainsKey(pair.Key) ? Map[pair.Key] : pair.Key.StartsWith(App) ? pair.Key.Substring(App.Length) : "";
                        FieldInfo field = Fields.FirstOrDefault(f => f.Name.ToUpper() == name.ToUpper());
                        double number;
                        // A double that does not parse becomes 0.
                        if (field != null && field.FieldType == typeof(double))
                            field.SetValue(record, double.TryParse(pair.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0);
                        else if (field != null)
                            field.SetValue(record, Map.ContainsKey(pair.Key) ? FromAdif(pair.Key, pair.Value) : pair.Value);
                    }
                    FinalCheckBeforeAdding(ref record);
                    // Recomputed from the converted mode, replacing any value the file carried.
                    record.fldModeContest = RigInterface.PH_CWorDig(record.fldMode);
                    MainWorker.AddRecord(record, 1);
                    progress.Value++;
                }
                transaction.Commit();
            }
            progress.Visible = false;
            // Marking the log changed starts the backup timer if it is not running.
            Backup.needToBackup = true;
            if (dialogue != null)
                dialogue.Text = records.Count + " contacts imported from " + path + ".";
        }

        /// <summary>
        /// M/d/yyyy takes the month first.
        /// </summary>
        private static readonly string[] DateForms = { "yyyy/MM/dd", "yyyyMMdd", "yyyy-MM-dd", "yyyy/M/d", "yyyy-M-d", "M/d/yyyy" };
        private static readonly string[] TimeForms = { "HH:mm", "HHmm", "HHmmss", "HH:mm:ss", "H:mm" };

        private static string Reform(string value, string[] forms, string form)
        {
            DateTime when;
            // A value in no listed form, empty included, comes back unchanged and untrimmed.
            return DateTime.TryParseExact(value.Trim(), forms, CultureInfo.InvariantCulture, DateTimeStyles.None, out when) ? when.ToString(form, CultureInfo.InvariantCulture) : value;
        }

        /// <summary>
        /// Puts a contact in the log's own forms before it is stored: no nulls, the call in capitals,
        /// the band from the frequency when it has none, the date as yyyy/MM/dd and the times as
        /// HH:mm. A contact already in these forms stays as it is.
        /// </summary>
        public static void FinalCheckBeforeAdding(ref VariablesQSORecord record)
        {
            // Nulls become empty first, so the Trim and Length calls below cannot meet null.
            foreach (FieldInfo field in Fields.Where(f => f.FieldType == typeof(string)))
                field.SetValue(record, field.GetValue(record) ?? "");
            record.fldCall = record.fldCall.Trim().ToUpper();
            // 14.025 falls in 14.0 to 14.35 and gives 20; an unparsable frequency keeps
            // Variables.currentBand.
            if (record.fldBand.Length == 0)
                record.fldBand = BandSectionStateLookup.BandFromFrequency(record.fldFrequency);
            record.fldDateStr = Reform(record.fldDateStr, DateForms, "yyyy/MM/dd");
            // 1405 and 14:05:30 both become 14:05, and 9:05 becomes 09:05.
            record.fldTimeOnStr = Reform(record.fldTimeOnStr, TimeForms, "HH:mm");
            record.fldTimeOffStr = Reform(record.fldTimeOffStr, TimeForms, "HH:mm");
        }
    }
}
