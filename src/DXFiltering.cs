namespace ZalleDor
{
    public static class DXFiltering
    {
        public static event SendingCompleteHandler CompletedClicking;
        public static bool JumpToNextDXSpotOnEntry;
    }
}
