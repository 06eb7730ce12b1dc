namespace ZalleDor
{
    public static class PhoneWaves
    {
        public static string comPortName = "";

        public static void ClosePort()
        {
        }
    }
}
