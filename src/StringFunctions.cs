using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class StringFunctions
    {
        public static int AsciiValueSingleCharacterString(string character)
        {
            if (string.IsNullOrEmpty(character))
                return 0;
            return character[0];
        }

        public static void CapitalForce(KeyPressEventArgs e)
        {
            e.KeyChar = char.ToUpper(e.KeyChar);
        }

        public static bool CheckValidDateTime(string dateOrTime)
        {
            DateTime parsed;
            return DateTime.TryParse(dateOrTime, out parsed);
        }

        /// <summary>
        /// Hours, minutes and seconds, the hours counting past 24.
        /// </summary>
        public static string FormatElapsedTime(TimeSpan time)
        {
            return ((int)time.TotalHours).ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
        }

        /// <summary>
        /// Type-ahead: the key is added to what is typed, the first of the first count names that
        /// starts with it fills the box, and the rest of that name stays selected so the next key
        /// replaces it.
        /// </summary>
        public static void InStringKeyPressLookup(KeyPressEventArgs e, TextBox box, List<string> names, int count)
        {
            if (e.Handled || e.KeyChar < ' ' || names == null)
                return;
            string typed = box.Text.Substring(0, box.SelectionStart) + e.KeyChar;
            for (int i = 0; i < count && i < names.Count; i++)
            {
                if (names[i].StartsWith(typed, StringComparison.OrdinalIgnoreCase))
                {
                    box.Text = names[i];
                    box.SelectionStart = typed.Length;
                    box.SelectionLength = names[i].Length - typed.Length;
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Splits one line at commas; a field in double quotes may hold commas, and "" in it
        /// stands for one quote.
        /// </summary>
        public static List<string> ParseCommaDelimitedData(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = !quoted;
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString().Trim());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString().Trim());
            return fields;
        }
    }
}
