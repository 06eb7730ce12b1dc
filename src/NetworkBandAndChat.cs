using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace ZalleDor
{
    public delegate void NetworkMessageHandler(string message, string messageTo, string messageFrom);
    public delegate void NetworkTextHandler(string text);

    /// <summary>
    /// Links the stations of a multi-station setup over TCP: the server station listens and the
    /// others connect to it. Every message is framed &lt;BOR&gt; … &lt;EOR&gt;; its first tag says
    /// what it is: STATUS (a station's band and mode), MSG (chat), DXSPOT, or NTWK (a log
    /// transaction, which Form1 handles). The server passes chat, spots and status on to the
    /// other stations.
    /// </summary>
    public class NetworkBandAndChat
    {
        public const string BOR = "<BOR>", EOR = "<EOR>";
        public static bool NetworkFunctionsEnabled;
        public static string ServerName = "";
        public static int ServerPort = 7373;
        public static string thisClientName = Dns.GetHostName();
        // How long a client waits before it tries a lost server again.
        public static int ReconnectMilliseconds = 2000;

        public event NetworkMessageHandler NewMessage;
        public event NetworkTextHandler NewBandOverlap;
        public event NetworkTextHandler NewDXSpot;
        public event NetworkTextHandler NewNetworkTransaction;

        /// <summary>
        /// Every known station's band and mode, this station's own included.
        /// </summary>
        public readonly Dictionary<string, string[]> Stations = new Dictionary<string, string[]>();
        public bool IsServer { get; private set; }
        public string StationName { get; private set; } = thisClientName;
        public string Status { get; private set; } = "Network functions are off.";

        // Events are raised on the thread that made this object (the UI thread) when it has one.
        private readonly SynchronizationContext ui = SynchronizationContext.Current;
        private TcpListener listener;
        private volatile TcpClient link;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        // The station name each client link last reported, so a dropped link takes its station along.
        private readonly Dictionary<TcpClient, string> linkNames = new Dictionary<TcpClient, string>();
        // Each Start makes a new generation; loops of an older one end.
        private volatile int generation;
        private volatile bool running;
        private string band = Variables.currentBand, mode = Variables.currentMode;

        /// <summary>
        /// Starts as the settings say: nothing when network functions and TCP logging are both off.
        /// </summary>
        public void Start()
        {
            if (NetworkFunctionsEnabled || NetworkLogging.TCPNetworkLogging)
                Start(!NetworkLogging.TCPNetworkClient, ServerName, ServerPort, thisClientName);
            else
                StopService();
        }

        /// <summary>
        /// The server listens on port (only on host when host is an IP address); a client keeps
        /// connecting to host:port until StopService.
        /// </summary>
        public void Start(bool asServer, string host, int port, string name)
        {
            StopService();
            int thisGeneration = ++generation;
            IsServer = asServer;
            StationName = name;
            lock (Stations)
                Stations[name] = new[] { band, mode };
            if (asServer)
            {
                IPAddress address;
                try
                {
                    listener = new TcpListener(IPAddress.TryParse(host, out address) ? address : IPAddress.Any, port);
                    listener.Start();
                    Status = "Server: listening on port " + port + ".";
                    running = true;
                }
                catch (SocketException ex)
                {
                    listener = null;
                    Status = "Server: cannot listen on port " + port + ": " + ex.Message;
                    return;
                }
                TcpListener l = listener;
                Background(() => AcceptLoop(l));
            }
            else
            {
                Status = "Client: connecting to " + host + ":" + port + " …";
                running = true;
                Background(() => ClientLoop(host, port, thisGeneration));
            }
        }

        public bool ClientConnectionStatus()
        {
            return IsServer ? listener != null : link != null;
        }

        public void SendFromClientToServer(string data)
        {
            TcpClient server = link;
            if (server != null)
                Write(server, data);
        }

        /// <summary>
        /// The server's own message to every client. A log transaction (NTWK) first goes to this
        /// station's handler, just as a client's would, and the handler writes the log and passes
        /// the result on with Broadcast.
        /// </summary>
        public void SendFromServerToClients(string data)
        {
            if (data.StartsWith(BOR + "<NTWK>"))
                Received(data, null);
            else
                Broadcast(data, null);
        }

        /// <summary>
        /// Sends the data as it is to every client but except.
        /// </summary>
        public void Broadcast(string data, TcpClient except = null)
        {
            List<TcpClient> all;
            lock (clients)
                all = clients.Where(c => c != except).ToList();
            foreach (TcpClient c in all)
                Write(c, data);
        }

        /// <summary>
        /// Tells the other stations this station's band and mode, and warns when another is on it.
        /// </summary>
        public void SendBandAndMode(string newBand, string newMode)
        {
            band = newBand;
            mode = newMode;
            if (!running)
                return;
            List<string> overlapping;
            lock (Stations)
            {
                Stations[StationName] = new[] { band, mode };
                overlapping = Stations.Where(s => s.Key != StationName && s.Value[0] == band).Select(s => s.Key).ToList();
            }
            Send(StatusMessage(StationName, band, mode));
            foreach (string other in overlapping)
                Raise(() => NewBandOverlap?.Invoke(other));
        }

        public void SendChat(string text, string to = "ALL")
        {
            Send(Message("MSG", StationName, "TO", to, "TEXT", text));
        }

        public void SendDXSpot(string spot)
        {
            Send(Message("DXSPOT", StationName, "TEXT", spot));
        }

        public void StopService()
        {
            generation++;
            running = false;
            if (listener != null)
                listener.Stop();
            listener = null;
            TcpClient server = link;
            link = null;
            server?.Close();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
                linkNames.Clear();
            }
            lock (Stations)
                Stations.Clear();
            Status = "Network functions are off.";
        }

        /// <summary>
        /// The text between &lt;name&gt; and &lt;/name&gt;, or "" when the tag is missing.
        /// </summary>
        public static string Tag(string text, string name)
        {
            int start = text.IndexOf("<" + name + ">", StringComparison.Ordinal);
            if (start < 0)
                return "";
            start += name.Length + 2;
            int end = text.IndexOf("</" + name + ">", start, StringComparison.Ordinal);
            return end < 0 ? "" : text.Substring(start, end - start);
        }

        private static string TagText(string text, string name)
        {
            return WebUtility.HtmlDecode(Tag(text, name));
        }

        /// <summary>
        /// A framed message of this kind from name, with the tags and (escaped) values that follow.
        /// </summary>
        private static string Message(string kind, string name, params string[] tagsAndValues)
        {
            StringBuilder message = new StringBuilder(BOR + "<" + kind + "><FROM>" + SecurityElement.Escape(name) + "</FROM>");
            for (int i = 0; i < tagsAndValues.Length; i += 2)
                message.Append("<" + tagsAndValues[i] + ">" + SecurityElement.Escape(tagsAndValues[i + 1] ?? "") + "</" + tagsAndValues[i] + ">");
            return message.Append(EOR).ToString();
        }

        private static string StatusMessage(string name, string onBand, string onMode)
        {
            return Message("STATUS", name, "BAND", onBand, "MODE", onMode);
        }

        private void Send(string data)
        {
            if (IsServer)
                Broadcast(data);
            else
                SendFromClientToServer(data);
        }

        private void Raise(Action action)
        {
            if (ui != null)
                ui.Post(_ => action(), null);
            else
                action();
        }

        private static void Background(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        private static void Write(TcpClient c, string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            try
            {
                lock (c)
                    c.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                // A broken link is closed; its read loop then drops it.
                c.Close();
            }
        }

        private void AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try
                {
                    c = l.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // StopService stopped the listener
                }
                lock (clients)
                    clients.Add(c);
                // A station that joins learns at once which band each other station is on.
                List<string> known;
                lock (Stations)
                    known = Stations.Select(s => StatusMessage(s.Key, s.Value[0], s.Value[1])).ToList();
                known.ForEach(m => Write(c, m));
                Background(() => ReadLoop(c));
            }
        }

        private void ClientLoop(string host, int port, int thisGeneration)
        {
            while (thisGeneration == generation)
            {
                TcpClient c = new TcpClient();
                try
                {
                    c.Connect(host, port);
                    if (thisGeneration != generation)
                        break;
                    link = c;
                    Status = "Client: connected to " + host + ":" + port + ".";
                    Raise(() => NewMessage?.Invoke("Connected to " + host + " for band status and messaging.", StationName, host));
                    Write(c, StatusMessage(StationName, band, mode));
                    ReadLoop(c);
                }
                catch (Exception)
                {
                }
                c.Close();
                if (thisGeneration != generation)
                    break;
                link = null;
                Status = "Client: lost " + host + ":" + port + ", trying again …";
                lock (Stations)
                {
                    foreach (string other in Stations.Keys.Where(k => k != StationName).ToList())
                        Stations.Remove(other);
                }
                Thread.Sleep(ReconnectMilliseconds);
            }
        }

        /// <summary>
        /// Reads frames off one link until it drops.
        /// </summary>
        private void ReadLoop(TcpClient c)
        {
            StringBuilder pending = new StringBuilder();
            char[] chars = new char[8192];
            try
            {
                StreamReader reader = new StreamReader(c.GetStream(), Encoding.UTF8);
                int n;
                while ((n = reader.Read(chars, 0, chars.Length)) > 0)
                {
                    pending.Append(chars, 0, n);
                    // Only the new text, with a tag cut at its start, can end a frame, so a long
                    // frame (the whole log) is not searched again on every read.
                    int from = Math.Max(0, pending.Length - n - EOR.Length + 1);
                    if (pending.ToString(from, pending.Length - from).IndexOf(EOR, StringComparison.Ordinal) < 0)
                        continue;
                    string text = pending.ToString();
                    int end;
                    while ((end = text.IndexOf(EOR, StringComparison.Ordinal)) >= 0)
                    {
                        Received(text.Substring(0, end + EOR.Length), c);
                        text = text.Substring(end + EOR.Length);
                    }
                    pending.Clear().Append(text);
                }
            }
            catch (Exception)
            {
            }
            c.Close();
            string name = null;
            lock (clients)
            {
                clients.Remove(c);
                if (linkNames.TryGetValue(c, out name))
                    linkNames.Remove(c);
            }
            if (name != null)
            {
                lock (Stations)
                    Stations.Remove(name);
                Broadcast(StatusMessage(name, "", ""));
            }
        }

        /// <summary>
        /// One frame from a link (from is null for the server's own log transactions).
        /// </summary>
        private void Received(string frame, TcpClient from)
        {
            int start = frame.IndexOf(BOR, StringComparison.Ordinal);
            string message = start < 0 ? frame : frame.Substring(start);
            string body = start < 0 ? frame : message.Substring(BOR.Length);
            if (body.StartsWith("<NTWK>"))
            {
                // The server handles a client's transaction; a client takes what the server sends.
                Raise(() => NewNetworkTransaction?.Invoke(message));
                return;
            }
            string who = TagText(body, "FROM");
            if (IsServer && from != null)
            {
                if (body.StartsWith("<STATUS>"))
                {
                    lock (clients)
                        linkNames[from] = who;
                }
                Broadcast(message, from);
            }
            if (who == StationName)
                return;
            if (body.StartsWith("<STATUS>"))
            {
                string onBand = TagText(body, "BAND"), onMode = TagText(body, "MODE");
                lock (Stations)
                {
                    if (onBand.Length == 0)
                        Stations.Remove(who);
                    else
                        Stations[who] = new[] { onBand, onMode };
                }
                if (onBand.Length > 0 && onBand == band)
                    Raise(() => NewBandOverlap?.Invoke(who));
            }
            else if (body.StartsWith("<MSG>"))
            {
                string to = TagText(body, "TO");
                if (to == "ALL" || to == StationName)
                    Raise(() => NewMessage?.Invoke(TagText(body, "TEXT"), to, who));
            }
            else if (body.StartsWith("<DXSPOT>"))
                Raise(() => NewDXSpot?.Invoke(TagText(body, "TEXT")));
        }
    }
}
