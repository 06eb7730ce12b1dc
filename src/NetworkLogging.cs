namespace ZalleDor
{
    public static class NetworkLogging
    {
        public static bool TCPNetworkLogging;
        public static bool TCPNetworkClient;

        public static string CreateStringRecord(VariablesQSORecord record)
        {
            return "";
        }
    }
}
