namespace ZalleDor
{
    public static class MiscellaneousFunctions
    {
        public static string ConvertBearingToLetters(double bearing)
        {
            return "";
        }

        public static void DisplayHelpAbout()
        {
        }
    }
}
