namespace ZalleDor
{
    public delegate void FrequencyDataHandler(string frequency, string band, string mode);

    /// <summary>
    /// The radio: mode families and segments, and the serial CAT link that polls it.
    /// </summary>
    public class RigInterface
    {
        public static string RigName = "None";
        public static bool PollingRig;
        public static string strFrequency = "";

        public event FrequencyDataHandler FrequencyData;

        /// <summary>
        /// The mode family of a mode: CW, PH or DIG; empty for a mode it does not know.
        /// </summary>
        public static string PH_CWorDig(string mode)
        {
            switch ((mode ?? "").ToUpper())
            {
                case "CW":
                    return "CW";
                case "PH": case "SSB": case "USB": case "LSB": case "AM": case "FM":
                    return "PH";
                case "DIG": case "RTTY": case "PSK": case "PSK31": case "FT8": case "FT4": case "DATA": case "JT65":
                    return "DIG";
            }
            return "";
        }

        // The CW portions of the HF contest bands, in MHz.
        private static readonly double[,] CWSegments = { { 1.8, 1.85 }, { 3.5, 3.6 }, { 7.0, 7.125 }, { 14.0, 14.15 }, { 21.0, 21.2 }, { 28.0, 28.3 }, { 50.0, 50.1 } };

        /// <summary>
        /// CW inside a band's CW portion, SSB elsewhere in a band, and the given mode outside the
        /// bands; the frequency is in MHz, or in kHz when inKHz.
        /// </summary>
        public static string DetermineMode(double frequency, string mode, bool inKHz)
        {
            double mhz = inKHz ? frequency / 1000 : frequency;
            for (int i = 0; i < CWSegments.GetLength(0); i++)
            {
                if (mhz >= CWSegments[i, 0] && mhz < CWSegments[i, 1])
                    return "CW";
            }
            string band = BandSectionStateLookup.BandFromFrequency(mhz.ToString());
            return mhz > 0 && band != "Other" ? "SSB" : mode;
        }

        public static void ChangeFrequency(double frequency, bool inMHz, bool keepMode)
        {
        }

        public bool OpenPort()
        {
            return false;
        }

        public void ClosePort()
        {
        }
    }
}
