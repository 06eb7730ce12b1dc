using System.IO.Ports;

namespace ZalleDor
{
    /// <summary>
    /// The phone keyer's port: its RTS or DTR line keys the radio's transmitter (PTT).
    /// </summary>
    public static class PhoneWaves
    {
        public static string comPortName = "";
        public static SerialPort Port;

        /// <summary>
        /// Drops PTT and closes the port.
        /// </summary>
        public static void ClosePort()
        {
            SerialPort port = Port;
            Port = null;
            if (port == null)
                return;
            if (port.IsOpen)
            {
                port.RtsEnable = false;
                port.DtrEnable = false;
            }
            port.Close();
        }
    }
}
