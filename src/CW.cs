using System.Windows.Forms;

namespace ZalleDor
{
    public delegate void SendingCompleteHandler();

    public static class CW
    {
        public static event SendingCompleteHandler CompletedSending;
        public static string comPortName = "";
        public static bool NeedToEnterContact;
        public static bool RepeatOn;
        public static double RepeatDelay;
        public static int KeyingOption;
        public static bool keyboardSending;
        public static bool processingCWBuffer;

        public static void ClosePort()
        {
        }

        public static void StopSendingNow()
        {
        }

        public static void DisplayWinkeyText(byte letter, Form form, Label label)
        {
        }
    }
}
