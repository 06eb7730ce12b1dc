using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The DX cluster link and the DX spotting form that drives it.
    /// </summary>
    public class TelnetWorker
    {
        // Settings, kept by MainWorker.SaveSettings.
        public static bool Enabled;
        public static string Host = "127.0.0.1";
        public static int Port = 7300;
        public static string LoginCall = "";
        // Minutes without a line sent before a keep-alive line goes; 0 sends none.
        public static int KeepAliveMinutes = 10;
        // 0: spots come from a telnet cluster; 1: from another station of the network only.
        public static int DataSource;

        private TcpClient client;
        private int keepAliveCounter;
        private frmDXSpotting form;

        public bool Connected
        {
            get { return client != null && client.Connected; }
        }

        public bool TelnetEnabled()
        {
            return Enabled;
        }

        public int TelnetDXDataSource()
        {
            return DataSource;
        }

        public bool TelnetKeepAliveEnabled()
        {
            return KeepAliveMinutes > 0;
        }

        /// <summary>
        /// Called each minute: once the chosen minutes pass with nothing sent, an empty line
        /// keeps the cluster from dropping the link.
        /// </summary>
        public void IncrementKeepAliveCounter()
        {
            if (++keepAliveCounter >= KeepAliveMinutes)
                Send("");
        }

        /// <summary>
        /// Makes the form (hidden) at start, loads the watch list, and connects when spotting
        /// from a cluster is enabled.
        /// </summary>
        public void StartDXSpottingFormInvisibly()
        {
            SpottingForm();
            WatchList.OpenWatchListFile();
            if (Enabled && DataSource == 0)
                OpenTelnet();
        }

        public void ShowDXSpottingForm()
        {
            SpottingForm().Show();
            form.Activate();
        }

        private frmDXSpotting SpottingForm()
        {
            if (form == null || form.IsDisposed)
            {
                form = new frmDXSpotting(this);
                IntPtr handle = form.Handle;
            }
            return form;
        }

        public void OpenTelnet()
        {
            CloseTelnet();
            WatchList.OpenWatchListFile();
            TcpClient c = new TcpClient();
            try
            {
                if (!c.ConnectAsync(Host, Port).Wait(5000))
                    throw new TimeoutException("no answer");
            }
            catch (Exception ex)
            {
                c.Close();
                Show("Unable to connect to " + Host + ":" + Port + ": " + (ex.InnerException ?? ex).Message);
                return;
            }
            client = c;
            keepAliveCounter = 0;
            Show("Connected to " + Host + ":" + Port);
            new Thread(() => Read(c)) { IsBackground = true }.Start();
        }

        public void CloseTelnet()
        {
            TcpClient c = client;
            client = null;
            if (c == null)
                return;
            c.Close();
            Show("Disconnected");
        }

        /// <summary>
        /// Sends one line (a command, or empty as a keep-alive); false when not connected.
        /// </summary>
        public bool Send(string line)
        {
            try
            {
                byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
                client.GetStream().Write(data, 0, data.Length);
                keepAliveCounter = 0;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Reads the cluster's text on a thread of its own. The login prompt ends without a line
        // break, so the unfinished text is checked for it.
        private void Read(TcpClient c)
        {
            StringBuilder pending = new StringBuilder();
            byte[] buffer = new byte[4096];
            try
            {
                int count;
                while ((count = c.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buffer, 0, count).Replace("\r", ""));
                    string text = pending.ToString();
                    int end = text.LastIndexOf('\n');
                    foreach (string line in text.Substring(0, end + 1).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        Received(line);
                    pending.Remove(0, end + 1);
                    string prompt = pending.ToString().Trim().ToLower();
                    if (prompt.EndsWith("login:") || prompt.EndsWith("call:"))
                    {
                        Received(pending.ToString());
                        pending.Clear();
                        Send(LoginCall.Length > 0 ? LoginCall : Variables.userCall);
                    }
                }
            }
            catch (Exception)
            {
            }
            if (client == c)
            {
                client = null;
                Show("The cluster closed the link");
            }
        }

        private void Received(string line)
        {
            Show(line);
            Form1 main = ResizeDXSpotting.f as Form1;
            if (line.StartsWith("DX de", StringComparison.OrdinalIgnoreCase) && main != null)
                OnThread(main, () => main.ListSpotLine(line, true));
        }

        private void Show(string text)
        {
            frmDXSpotting f = form;
            if (f != null)
                OnThread(f, () => f.AddText(text));
        }

        // Hands the work to the window's thread; a window closed meanwhile is passed over.
        private static void OnThread(Control window, Action action)
        {
            try
            {
                if (!window.IsDisposed && window.IsHandleCreated)
                    window.BeginInvoke(action);
            }
            catch (Exception)
            {
            }
        }
    }
}
