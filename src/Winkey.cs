using System.IO.Ports;

namespace ZalleDor
{
    public delegate void WinkeyByteHandler(byte value);

    /// <summary>
    /// The Winkey keyer's link: its port, its status, and what it reports back.
    /// </summary>
    public static class Winkey
    {
        public static event SendingCompleteHandler CompletedWKSending;
        public static event WinkeyByteHandler WKEcho;
        public static event WinkeyByteHandler WKNewSpeedPot;
        public static SerialPort Port;
        public static bool WinkeyOpen;
        /// <summary>
        /// The Winkey's last status bits: 0 idle, 4 busy sending (1 buffer full, 2 break-in).
        /// </summary>
        public static int WKStatus;
        /// <summary>
        /// The speed at the speed pot's lowest setting; the pot reports words per minute above it.
        /// </summary>
        public static int PotMinimumWPM = 10;

        /// <summary>
        /// Takes one byte the Winkey sent: a status byte (0xC0 on) ends a message when busy
        /// clears, a speed pot byte (0x80 on) gives the new speed, any other byte is the letter
        /// just sent.
        /// </summary>
        public static void Received(byte value)
        {
            if ((value & 0xC0) == 0xC0)
            {
                // The pushbutton status (0x08 on) says nothing about sending.
                if ((value & 0x08) != 0)
                    return;
                bool wasBusy = (WKStatus & 4) != 0;
                WKStatus = value & 0x07;
                if (wasBusy && (WKStatus & 4) == 0)
                    CompletedWKSending?.Invoke();
            }
            else if ((value & 0xC0) == 0x80)
                WKNewSpeedPot?.Invoke((byte)(PotMinimumWPM + (value & 0x3F)));
            else
                WKEcho?.Invoke(value);
        }

        /// <summary>
        /// Ends host mode (commands 0x00 0x03) and closes the port.
        /// </summary>
        public static void CloseWinkey()
        {
            SerialPort port = Port;
            Port = null;
            WinkeyOpen = false;
            WKStatus = 0;
            if (port == null)
                return;
            if (port.IsOpen)
                port.Write(new byte[] { 0x00, 0x03 }, 0, 2);
            port.Close();
        }
    }
}
