namespace ZalleDor
{
    public static class SuperCheckPartial
    {
        public static bool SCPEnabled;
        public static bool showResultsOnSeperateForm;
        public static bool currentlyShowingForm;
    }
}
