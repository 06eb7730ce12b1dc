using System.IO.Ports;
using System.Windows.Forms;

namespace ZalleDor
{
    public delegate void SendingCompleteHandler();

    /// <summary>
    /// The CW keyer's state as the log sees it: its port, the repeat and keying choices, and
    /// what is being sent. No sender lives here.
    /// </summary>
    public static class CW
    {
        // Raised by a sender when a message ends; this program has no sender of its own.
#pragma warning disable CS0067
        public static event SendingCompleteHandler CompletedSending;
#pragma warning restore CS0067
        public static string comPortName = "";
        /// <summary>
        /// The keying port (DTR or RTS keys the radio) while one is open.
        /// </summary>
        public static SerialPort Port;
        /// <summary>
        /// Set while a message ends the contact: its completion logs it.
        /// </summary>
        public static bool NeedToEnterContact;
        public static bool RepeatOn;
        /// <summary>
        /// Seconds between repeats of a message.
        /// </summary>
        public static double RepeatDelay;
        /// <summary>
        /// 0 none, 1 DTR keying, 2 RTS keying, 3 Winkey.
        /// </summary>
        public static int KeyingOption;
        public static bool keyboardSending;
        public static bool processingCWBuffer;
        // The letters the Winkey echoed, newest last, as DisplayWinkeyText shows them.
        private static string echoed = "";

        /// <summary>
        /// Keys up and closes the keying port.
        /// </summary>
        public static void ClosePort()
        {
            SerialPort port = Port;
            Port = null;
            if (port == null)
                return;
            if (port.IsOpen)
                KeyUp(port);
            port.Close();
        }

        private static void KeyUp(SerialPort port)
        {
            port.DtrEnable = false;
            port.RtsEnable = false;
        }

        /// <summary>
        /// Ends what is being sent at once: keys up, clears the Winkey's buffer, and drops the
        /// contact a finished message would have logged.
        /// </summary>
        public static void StopSendingNow()
        {
            processingCWBuffer = false;
            NeedToEnterContact = false;
            echoed = "";
            if (Port != null && Port.IsOpen)
                KeyUp(Port);
            // 0x0A is the Winkey's "clear buffer" command: it stops sending at once.
            if (Winkey.WinkeyOpen && Winkey.Port != null && Winkey.Port.IsOpen)
                Winkey.Port.Write(new byte[] { 0x0A }, 0, 1);
        }

        /// <summary>
        /// Shows the letter the Winkey has just sent at the end of a running line in label.
        /// </summary>
        public static void DisplayWinkeyText(byte letter, Form form, Label label)
        {
            echoed += (char)letter;
            if (echoed.Length > 40)
                echoed = echoed.Substring(echoed.Length - 40);
            FormFunctions.SetControlVisibility(form, label, true);
            FormFunctions.SetTextToControl(form, label, echoed, 0, true);
        }
    }
}
