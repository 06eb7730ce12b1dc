using System.Globalization;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class BandSectionStateLookup
    {
        // Band names, as the band menu tags them, with their edges in MHz.
        private static readonly string[] Bands = { "160", "80", "60", "40", "30", "20", "17", "15", "12", "10", "6", "2", "1.25", "70cm", "33cm", "23cm", "13cm", "9cm", "6cm", "3cm" };
        private static readonly double[,] BandEdges =
        {
            { 1.8, 2.0 }, { 3.5, 4.0 }, { 5.3, 5.41 }, { 7.0, 7.3 }, { 10.1, 10.15 }, { 14.0, 14.35 }, { 18.068, 18.168 },
            { 21.0, 21.45 }, { 24.89, 24.99 }, { 28.0, 29.7 }, { 50, 54 }, { 144, 148 }, { 222, 225 }, { 420, 450 },
            { 902, 928 }, { 1240, 1300 }, { 2300, 2450 }, { 3300, 3500 }, { 5650, 5925 }, { 10000, 10500 },
        };

        /// <summary>
        /// The band of a frequency in MHz; a frequency that does not parse keeps the current
        /// band, one outside every band gives "Other".
        /// </summary>
        public static string BandFromFrequency(string frequency)
        {
            double mhz;
            if (!double.TryParse(frequency, NumberStyles.Float, CultureInfo.CurrentCulture, out mhz) || mhz <= 0)
                return Variables.currentBand;
            for (int i = 0; i < Bands.Length; i++)
            {
                if (mhz >= BandEdges[i, 0] && mhz <= BandEdges[i, 1])
                    return Bands[i];
            }
            return "Other";
        }

        /// <summary>
        /// The section of a Canadian prefix, read from position start on. VE3 and VA3 give "ON",
        /// which the operator finishes as ONN, ONS, ONE, or GH.
        /// </summary>
        public static string CanadianSectionFromCall(string prefix, int start)
        {
            string p = prefix.Length > start ? prefix.Substring(start).ToUpper() : "";
            if (p.StartsWith("VO"))
                return "NL";
            if (p.StartsWith("VY0") || p.StartsWith("VY1") || p.StartsWith("VE8"))
                return "TER";
            if (p.StartsWith("VY2"))
                return "PE";
            if (p.StartsWith("VE9") || p.StartsWith("VA9"))
                return "NB";
            if (p.Length < 3 || !(p.StartsWith("VE") || p.StartsWith("VA")))
                return "";
            switch (p[2])
            {
                case '1': return "NS";
                case '2': return "QC";
                case '3': return "ON";
                case '4': return "MB";
                case '5': return "SK";
                case '6': return "AB";
                case '7': return "BC";
            }
            return "";
        }

        /// <summary>
        /// GTA, the Golden Horseshoe's old name, becomes GH as its last letter is typed; any
        /// Ontario section marks the contact as Canada.
        /// </summary>
        public static void ONtoGTAKeypressConversion(TextBox section, TextBox country, KeyPressEventArgs e)
        {
            if (e.Handled || e.KeyChar < ' ')
                return;
            string typed = section.Text.Substring(0, section.SelectionStart) + e.KeyChar;
            if (typed == "GTA")
            {
                section.Text = "GH";
                section.SelectionStart = 2;
                e.Handled = true;
                typed = "GH";
            }
            if ((typed == "GH" || typed == "ONN" || typed == "ONS" || typed == "ONE") && country.TextLength == 0)
                country.Text = "Canada";
        }
    }
}
