using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace ZalleDor
{
    public delegate void FrequencyDataHandler(string frequency, string band, string mode);

    /// <summary>
    /// The radio: mode families and segments, and the serial CAT link that polls it.
    /// </summary>
    public class RigInterface
    {
        /// <summary>
        /// "None", or "CAT" for a radio that speaks the text CAT dialect (FA; MD;).
        /// </summary>
        public static string RigName = "None";
        public static string ComPort = "";
        public static int BaudRate = 9600;
        /// <summary>
        /// Milliseconds between two questions to the radio.
        /// </summary>
        public static int PollingInterval = 500;
        public static bool PollingRig;
        /// <summary>
        /// The radio's frequency in MHz while polling, shown in Form1.lblUserFrequency.
        /// </summary>
        public static string strFrequency = "";
        /// <summary>
        /// What the link last did, for the rig interface form.
        /// </summary>
        public static string Status = "Closed.";

        // The instance whose port is open; ChangeFrequency, being static, tunes through it.
        private static RigInterface active;
        private SerialPort port;
        private readonly object portLock = new object();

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

        /// <summary>
        /// Tunes the radio's VFO A; the frequency is in MHz, or in kHz when not inMHz. Unless
        /// keepMode, the radio also takes the mode of the frequency's segment (CW, or the
        /// sideband: lower below 10 MHz except on 60 m, upper above).
        /// </summary>
        public static void ChangeFrequency(double frequency, bool inMHz, bool keepMode)
        {
            RigInterface rig = active;
            if (rig == null || !PollingRig || frequency <= 0)
                return;
            long hz = (long)Math.Round(frequency * (inMHz ? 1e6 : 1e3));
            string command = "FA" + hz.ToString("D11", CultureInfo.InvariantCulture) + ";";
            if (!keepMode)
            {
                string mode = DetermineMode(hz / 1e6, "", false);
                if (mode == "CW")
                    command += "MD3;";
                else if (mode == "SSB")
                    command += hz < 10000000 && BandSectionStateLookup.BandFromFrequency((hz / 1e6).ToString(CultureInfo.CurrentCulture)) != "60" ? "MD1;" : "MD2;";
            }
            SerialPort port = rig.port;
            if (port == null)
                return;
            try
            {
                lock (rig.portLock)
                    port.Write(command);
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is TimeoutException)
            {
                Status = "The radio could not be tuned: " + ex.Message;
            }
        }

        /// <summary>
        /// Opens the chosen port, asks the radio once and starts polling it; false, with Status
        /// saying why, when no rig is chosen, the port will not open or the radio does not answer.
        /// </summary>
        public bool OpenPort()
        {
            ClosePort();
            if (RigName == "None")
            {
                Status = "No rig chosen.";
                return false;
            }
            SerialPort port = new SerialPort(ComPort, BaudRate) { ReadTimeout = 400, WriteTimeout = 400 };
            try
            {
                port.Open();
                this.port = port;
                active = this;
                PollingRig = true;
                // The first answer comes before polling starts, so a silent radio is seen at once.
                AskRig(port);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is InvalidOperationException || ex is TimeoutException || ex is FormatException)
            {
                ClosePort();
                Status = "The rig on " + ComPort + " did not open: " + ex.Message;
                return false;
            }
            Status = "Open on " + ComPort + ".";
            new Thread(() => Poll(port)) { IsBackground = true, Name = "Rig polling" }.Start();
            return true;
        }

        /// <summary>
        /// Stops polling and closes the port; the polling thread ends when it sees its port gone.
        /// </summary>
        public void ClosePort()
        {
            SerialPort port = this.port;
            this.port = null;
            if (active == this)
            {
                active = null;
                PollingRig = false;
                strFrequency = "";
            }
            if (port == null)
                return;
            // Taken so the port does not close under a question the polling thread is asking.
            lock (portLock)
                port.Close();
            Status = "Closed.";
        }

        private void Poll(SerialPort port)
        {
            while (this.port == port)
            {
                Thread.Sleep(Math.Max(50, PollingInterval));
                try
                {
                    AskRig(port);
                }
                catch (Exception ex) when (ex is TimeoutException || ex is FormatException)
                {
                    // A radio switched off or busy answers again later; polling goes on.
                    Status = "No answer from the rig on " + port.PortName + ".";
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidOperationException)
                {
                    if (this.port == port)
                    {
                        ClosePort();
                        Status = "The rig's port failed: " + ex.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the frequency and the mode, keeps the frequency in strFrequency and hands all
        /// three to FrequencyData: the frequency in MHz as "14.02500", its band, and the mode.
        /// </summary>
        private void AskRig(SerialPort port)
        {
            string fa, md;
            lock (portLock)
            {
                fa = Ask(port, "FA");
                md = Ask(port, "MD");
            }
            if (fa.Length != 11 || !long.TryParse(fa, NumberStyles.None, CultureInfo.InvariantCulture, out long hz))
                throw new FormatException("The radio's frequency reads FA" + fa + ";");
            string frequency = (hz / 1e6).ToString("0.00000", CultureInfo.CurrentCulture);
            string mode = md.Length == 1 ? ModeNames[Math.Max(0, "0123456789ABC".IndexOf(md))] : "";
            if (this.port != port)
                return;
            strFrequency = frequency;
            Status = "Open on " + port.PortName + ": " + frequency + " MHz " + mode;
            try
            {
                FrequencyData?.Invoke(frequency, BandSectionStateLookup.BandFromFrequency(frequency), mode);
            }
            catch (InvalidOperationException)
            {
                // The form that listens has closed while the answer was on its way.
            }
        }

        // The modes of MD<n>; in the common dialect; 7 is CW reversed, 9 RTTY reversed.
        private static readonly string[] ModeNames = { "", "SSB", "SSB", "CW", "FM", "AM", "RTTY", "CW", "DATA", "RTTY", "DATA", "FM", "DATA" };

        /// <summary>
        /// Sends the query "name;" and returns what follows name in the answer, skipping any
        /// other answer the radio sends on its own.
        /// </summary>
        private static string Ask(SerialPort port, string name)
        {
            port.DiscardInBuffer();
            port.Write(name + ";");
            for (int i = 0; i < 4; i++)
            {
                string answer = port.ReadTo(";").Trim();
                if (answer.StartsWith(name))
                    return answer.Substring(name.Length);
            }
            throw new FormatException("The radio does not answer " + name + ";");
        }
    }
}
