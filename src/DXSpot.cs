using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZalleDor
{
    /// <summary>
    /// One spot from a cluster line: "DX de SPOTTER:  14025.0  W1AW  comment  2130Z".
    /// </summary>
    public class DXSpot
    {
        public string Spotter = "", Call = "", Comment = "", Time = "", Band = "", Mode = "", Section = "";
        public string QTH = "", Prefix = "", Continent = "", Bearing = "", Distance = "";
        // In MHz, as the entry boxes and the rig take it.
        public double Frequency;
        public DateTime Received = DateTime.UtcNow;

        private static readonly Regex SpotLine = new Regex(@"^DX de\s+([^\s:]+):?\s+(\d+(?:\.\d+)?)\s+(\S+)\s*(.*?)\s*(?:(\d{4})Z)?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The spot a cluster line holds, or null when the line is not a spot. The frequency is
        /// read in kHz.
        /// </summary>
        public static DXSpot Parse(string line)
        {
            Match m = SpotLine.Match((line ?? "").Trim());
            double khz;
            if (!m.Success || !double.TryParse(m.Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out khz) || khz <= 0)
                return null;
            DXSpot spot = new DXSpot { Spotter = m.Groups[1].Value.ToUpper(), Frequency = khz / 1000, Call = m.Groups[3].Value.ToUpper(), Comment = m.Groups[4].Value };
            spot.Time = m.Groups[5].Success ? m.Groups[5].Value + "Z" : DateTime.UtcNow.ToString("HHmm") + "Z";
            spot.Band = BandSectionStateLookup.BandFromFrequency(spot.Frequency.ToString());
            spot.Mode = RigInterface.DetermineMode(spot.Frequency, "SSB", false);
            spot.Section = SectionFromComment(spot.Comment);
            // When the comment names no section, the history file or a Canadian call may.
            if (spot.Section.Length == 0)
                spot.Section = HistorySection(spot.Call);
            if (spot.Section.Length == 0)
                spot.Section = BandSectionStateLookup.CanadianSectionFromCall(spot.Call, 0);
            spot.Prefix = CountryList.CallPrefix(spot.Call);
            CountryEntity them = CountryList.Lookup(spot.Call), us = CountryList.Lookup(Variables.userCall);
            spot.QTH = string.Join(", ", new[] { spot.Section, them == null ? "" : them.Name }.Where(t => t.Length > 0));
            if (them != null)
                spot.Continent = them.Continent;
            if (them != null && us != null)
            {
                double bearing, miles;
                CountryList.BearingAndDistance(us, them, out bearing, out miles);
                spot.Bearing = Variables.BearingAsCompassPoint ? MiscellaneousFunctions.ConvertBearingToLetters(bearing) : ((int)Math.Round(bearing) % 360).ToString();
                spot.Distance = Math.Round(miles).ToString("N0");
            }
            return spot;
        }

        /// <summary>
        /// The last word of the comment that is one of the section labels' abbreviations.
        /// </summary>
        public static string SectionFromComment(string comment)
        {
            string[] words = comment.ToUpper().Split(new[] { ' ', ',', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Reverse().FirstOrDefault(w => Array.IndexOf(MainWorker.lblSecAbbr, w, 0, MainWorker.SectionCounter) >= 0) ?? "";
        }

        private static Dictionary<string, string> history = new Dictionary<string, string>();
        private static string historyFrom;

        // The section the history file gives the call, when lookups are on; the file is read once.
        private static string HistorySection(string call)
        {
            if (!HistoryFile.HistoryLookupEnabled || !ApplicationPath.FileExists(HistoryFile.FilePath))
                return "";
            if (historyFrom != HistoryFile.FilePath)
            {
                history = HistoryFile.Read(HistoryFile.FilePath).GroupBy(e => e[0]).ToDictionary(g => g.Key, g => g.Last()[3]);
                historyFrom = HistoryFile.FilePath;
            }
            string section;
            return history.TryGetValue(call, out section) ? section : "";
        }

        /// <summary>
        /// An entry-box frequency in MHz; a number above 1000 is taken as kHz. 0 when it does not parse.
        /// </summary>
        public static double ToMHz(string frequency)
        {
            double f;
            if (!double.TryParse(frequency, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out f) || f <= 0)
                return 0;
            return f > 1000 ? f / 1000 : f;
        }
    }
}
