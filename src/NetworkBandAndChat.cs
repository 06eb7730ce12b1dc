namespace ZalleDor
{
    public delegate void NetworkMessageHandler(string message, string messageTo, string messageFrom);
    public delegate void NetworkTextHandler(string text);

    public class NetworkBandAndChat
    {
        public static bool NetworkFunctionsEnabled;
        public static string ServerName = "";
        public static string thisClientName = System.Net.Dns.GetHostName();

        public event NetworkMessageHandler NewMessage;
        public event NetworkTextHandler NewBandOverlap;
        public event NetworkTextHandler NewDXSpot;
        public event NetworkTextHandler NewNetworkTransaction;

        public bool ClientConnectionStatus()
        {
            return false;
        }

        public void SendFromClientToServer(string data)
        {
        }

        public void SendFromServerToClients(string data)
        {
        }

        public void StopService()
        {
        }
    }
}
