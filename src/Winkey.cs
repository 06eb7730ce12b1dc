namespace ZalleDor
{
    public delegate void WinkeyByteHandler(byte value);

    public static class Winkey
    {
        public static event SendingCompleteHandler CompletedWKSending;
        public static event WinkeyByteHandler WKEcho;
        public static event WinkeyByteHandler WKNewSpeedPot;
        public static bool WinkeyOpen;
        public static int WKStatus;

        public static void CloseWinkey()
        {
        }
    }
}
