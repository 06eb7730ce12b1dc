using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The history file: plain CSV, one call a line as "call,check,precedence,section,name". It fills the
    /// exchange of calls worked before when the call box is left, and the log brings it up to date at close.
    /// </summary>
    public static class HistoryFile
    {
        // Saved settings: whether calls are looked up, and the file ("" means History.csv in the settings folder).
        public static bool HistoryLookupEnabled;
        public static string HistoryFilePath = "";

        // The loaded file, by call: { call, check, precedence, section, name }.
        private static readonly Dictionary<string, string[]> entries = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        // What the last lookup filled, and for which call. Form1 does not empty the name box after a contact is
        // logged, so a value still there when another call is looked up is the last station's, not this one's.
        private static string filledFor = "";
        private static readonly Dictionary<TextBox, string> filled = new Dictionary<TextBox, string>();

        public static string FilePath
        {
            get { return HistoryFilePath.Length > 0 ? HistoryFilePath : MainWorker.userPathSettings + @"\History.csv"; }
        }

        /// <summary>
        /// Loads the file when lookups are on; otherwise, or when it is missing or unreadable, nothing is found.
        /// </summary>
        public static void OpenHistoryFile()
        {
            entries.Clear();
            if (!HistoryLookupEnabled || !ApplicationPath.FileExists(FilePath))
                return;
            try
            {
                foreach (string[] entry in Read(FilePath))
                    entries[entry[0]] = entry;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// The lines of a history file. Blank lines, "#" comments and a "call,..." header are skipped; missing
        /// fields are empty, so a file of bare calls also reads.
        /// </summary>
        public static List<string[]> Read(string path)
        {
            List<string[]> list = new List<string[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(',');
                string[] entry = new string[5];
                for (int i = 0; i < entry.Length; i++)
                    entry[i] = i < parts.Length ? parts[i].Trim() : "";
                entry[0] = entry[0].ToUpper();
                entry[2] = entry[2].ToUpper();
                entry[3] = entry[3].ToUpper();
                if (entry[0].Length > 0 && entry[0] != "CALL" && !entry[0].StartsWith("#"))
                    list.Add(entry);
            }
            return list;
        }

        /// <summary>
        /// The entry of a call; a portable call (W1AW/3, VE3/W1AW) falls back to its longest part.
        /// </summary>
        private static string[] Find(string call)
        {
            string[] entry;
            call = call.Trim();
            if (entries.TryGetValue(call, out entry))
                return entry;
            string home = call.Split('/').OrderByDescending(p => p.Length).First();
            return call.Contains("/") && entries.TryGetValue(home, out entry) ? entry : null;
        }

        /// <summary>
        /// Merges the log into the file at close, when lookups are on: the file keeps every call it had, and
        /// each call of the log takes its latest exchange.
        /// </summary>
        public static void CreateHistoryFile()
        {
            if (!HistoryLookupEnabled)
                return;
            try
            {
                WriteFromLog(FilePath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Writes the log's calls with their latest exchange into the file at path, keeping the calls it
        /// already holds; a field the log left empty keeps the file's value. Returns the number of calls written.
        /// </summary>
        public static int WriteFromLog(string path)
        {
            Dictionary<string, string[]> merged = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            if (ApplicationPath.FileExists(path))
            {
                foreach (string[] entry in Read(path))
                    merged[entry[0]] = entry;
            }
            lock (QSOList.QSOlist)
            {
                // The log is in key order, so the last contact with a call holds its latest exchange.
                foreach (VariablesQSORecord qso in QSOList.QSOlist.OrderBy(q => q.fldPrimaryKey))
                {
                    string call = Clean(qso.fldCall).ToUpper();
                    if (call.Length == 0)
                        continue;
                    string[] old;
                    merged.TryGetValue(call, out old);
                    string[] logged = { call, Clean(qso.fldCheck), Clean(qso.fldPrecedence).ToUpper(), Clean(qso.fldSection).ToUpper(), Clean(qso.fldNameR) };
                    for (int i = 1; i < logged.Length; i++)
                    {
                        if (logged[i].Length == 0 && old != null)
                            logged[i] = old[i];
                    }
                    merged[call] = logged;
                }
            }
            File.WriteAllLines(path, merged.Keys.OrderBy(c => c, StringComparer.Ordinal).Select(c => string.Join(",", merged[c])));
            if (HistoryLookupEnabled && path == FilePath)
                OpenHistoryFile();
            return merged.Count;
        }

        // A comma inside a value would shift the fields of the line.
        private static string Clean(string value)
        {
            return (value ?? "").Replace(',', ' ').Trim();
        }

        /// <summary>
        /// Fills the check, name, precedence and section boxes from the history file, each only when it is empty;
        /// what it filled for an earlier call and is still unchanged is emptied first.
        /// The file holds no other fields, so the other boxes stay as they are; mode selects field sets of other
        /// contests and is not needed here.
        /// </summary>
        public static void LookupCall(string call, Label dialogue, TextBox computerID, TextBox check, TextBox operatorName,
            TextBox exchangeRST, TextBox exchange, TextBox name, TextBox precedence, TextBox section, TextBox note,
            TextBox state, TextBox county, TextBox grid, TextBox other1, TextBox other2, TextBox other3, TextBox other4,
            TextBox other5, int mode)
        {
            if (!HistoryLookupEnabled)
                return;
            if (!string.Equals(call.Trim(), filledFor, StringComparison.OrdinalIgnoreCase))
            {
                foreach (KeyValuePair<TextBox, string> pair in filled)
                {
                    if (pair.Key.Text == pair.Value)
                        pair.Key.Text = "";
                }
                filled.Clear();
                filledFor = call.Trim();
            }
            string[] entry = Find(call);
            if (entry == null)
                return;
            TextBox[] boxes = { check, precedence, section, name };
            for (int i = 0; i < boxes.Length; i++)
            {
                if (boxes[i].TextLength == 0 && entry[i + 1].Length > 0)
                    filled[boxes[i]] = boxes[i].Text = entry[i + 1];
            }
        }

        /// <summary>
        /// Greets the station by the name in the name box, after any message already shown (a dupe warning stays).
        /// </summary>
        public static void NameForDialogue(TextBox name, Label dialogue, string call)
        {
            if (!HistoryLookupEnabled || name.Text.Trim().Length == 0)
                return;
            string greeting = "Hello " + CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name.Text.Trim().ToLower()) + " (" + call.Trim().ToUpper() + ")!";
            if (dialogue.Text.Contains(greeting))
                return;
            dialogue.Text = dialogue.Text.Length == 0 ? greeting : dialogue.Text + "   " + greeting;
        }
    }
}
