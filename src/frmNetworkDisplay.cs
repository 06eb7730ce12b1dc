/*
 * A tool window that edits the network settings, lists the stations the network reports with their
 * band and mode, and carries chat. It keeps the NetworkBandAndChat passed in, subscribes to its
 * NewMessage event, and reads its station table once a second while visible. A user close only
 * hides the window, so the one instance and its handlers last for the whole run. Each showing
 * reloads the settings from their static homes, and the first creation of the window handle starts
 * the network. Save checks the port, stores and saves the settings, and restarts the network.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > Network: the network settings, the stations with their band and mode, and chat.
    /// The first showing starts the network as the saved settings say.
    /// </summary>
    public class frmNetworkDisplay : Form
    {
        /// <summary>
        /// The network this form starts and sends chat through, and whose Status, Stations and
        /// StationName it shows.
        /// </summary>
        private readonly NetworkBandAndChat network;
        private readonly CheckBox chkNetworkEnabled = new CheckBox { Name = "chkNetworkEnabled", Text = "Network functions on (band status and chat)", AutoSize = true };
        private readonly TextBox txtServerName = new TextBox { Name = "txtServerName", Width = 150 };
        private readonly TextBox txtServerPort = new TextBox { Name = "txtServerPort", Width = 60 };
        private readonly TextBox txtStationName = new TextBox { Name = "txtStationName", Width = 150 };
        private readonly CheckBox chkTCPLogging = new CheckBox { Name = "chkTCPLogging", Text = "TCP network logging (the server keeps the log)", AutoSize = true };
        private readonly RadioButton radServer = new RadioButton { Name = "radServer", Text = "This station is the server", AutoSize = true };
        private readonly RadioButton radClient = new RadioButton { Name = "radClient", Text = "This station is a client", AutoSize = true };
        private readonly Label lblStatus = new Label { Name = "lblStatus", AutoSize = true };
        private readonly ListView lvStations = new ListView { Name = "lvStations", View = View.Details, FullRowSelect = true, Size = new Size(400, 110) };
        private readonly TextBox txtChatLog = new TextBox { Name = "txtChatLog", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Size = new Size(400, 110) };
        private readonly TextBox txtChat = new TextBox { Name = "txtChat", Width = 320 };
        private readonly Timer refresh = new Timer { Interval = 1000 };
        /// <summary>
        /// The stations text last drawn, with rows joined by newlines and columns by tabs. It
        /// starts null, and string.Join never returns null, so the first call fills the list.
        /// </summary>
        private string shownStations;

        public frmNetworkDisplay(NetworkBandAndChat network)
        {
            this.network = network;
            Text = "Network";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(420, 470);
            Button btnSave = new Button { Name = "btnSave", Text = "Save", Width = 75 };
            Button btnSend = new Button { Name = "btnSend", Text = "Send", Width = 75 };
            lvStations.Columns.Add("Station", 200);
            lvStations.Columns.Add("Band", 80);
            lvStations.Columns.Add("Mode", 80);
            // The top-down flow stacks the rows; Row puts controls side by side in an auto-sized
            // panel.
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(6) };
            panel.Controls.AddRange(new Control[]
            {
                chkNetworkEnabled, Row(new Label { Text = "Server name", Width = 90 }, txtServerName, new Label { Text = "Port", Width = 35 }, txtServerPort),
                Row(new Label { Text = "This station", Width = 90 }, txtStationName), chkTCPLogging, Row(radServer, radClient),
                Row(btnSave, lblStatus), lvStations, txtChatLog, Row(txtChat, btnSend),
            });
            Controls.Add(panel);
            // With Send as the accept button, Enter sends the chat line.
            AcceptButton = btnSend;

            btnSave.Click += (s, e) => SaveAndRestart();
            btnSend.Click += (s, e) => SendChat();
            // NewMessage may be raised off the UI thread; ShowMessage moves itself onto it.
            network.NewMessage += ShowMessage;
            refresh.Tick += (s, e) =>
            {
                // The timer keeps ticking while the form is hidden, but the stations are read only
                // when it is visible.
                if (Visible)
                    ShowStations();
            };
            refresh.Start();
            // Shown again, the form drops unsaved edits and shows the settings in force.
            VisibleChanged += (s, e) =>
            {
                // Each showing overwrites the controls with the stored settings.
                if (Visible)
                    ShowSettings();
            };
            // Closing only hides the window; the program shows it again from Settings > Network.
            FormClosing += (s, e) =>
            {
                // Only a user close becomes a hide; closes for other reasons, such as program
                // exit, go through.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
            // Fills the controls before the first showing as well.
            ShowSettings();
            // The network starts when Form1 first shows this form, right before it subscribes to
            // the network's events, so the first band alert and message reach it.
            bool started = false;
            HandleCreated += (s, e) =>
            {
                // started is captured by the handler, so Start runs on the first handle creation
                // only, however often the handle is made again.
                if (!started)
                {
                    started = true;
                    network.Start();
                }
                // Mono makes the window anew, and maps it, when the program sets ShowInTaskbar on
                // the hidden form at start; a quick unseen show and hide takes it off the screen.
                else if (!Visible)
                    BeginInvoke(new Action(() =>
                    {
                        // BeginInvoke runs this after the handle event has returned. The opacity
                        // is saved, set to zero so the show and hide are not seen, and then
                        // restored.
                        double opacity = Opacity;
                        Opacity = 0;
                        Show();
                        Hide();
                        Opacity = opacity;
                    }));
            };
        }

        /// <summary>
        /// Wraps controls in an auto-sized, margin-free panel that lays them out left to right.
        /// </summary>
        private static FlowLayoutPanel Row(params Control[] controls)
        {
            FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
            row.Controls.AddRange(controls);
            return row;
        }

        /// <summary>
        /// Both radio buttons are set from the one flag, so exactly one of them is checked.
        /// </summary>
        private void ShowSettings()
        {
            chkNetworkEnabled.Checked = NetworkBandAndChat.NetworkFunctionsEnabled;
            txtServerName.Text = NetworkBandAndChat.ServerName;
            txtServerPort.Text = NetworkBandAndChat.ServerPort.ToString();
            txtStationName.Text = NetworkBandAndChat.thisClientName;
            chkTCPLogging.Checked = NetworkLogging.TCPNetworkLogging;
            radClient.Checked = NetworkLogging.TCPNetworkClient;
            radServer.Checked = !NetworkLogging.TCPNetworkClient;
        }

        /// <summary>
        /// Keeps the settings and starts the network anew with them.
        /// </summary>
        private void SaveAndRestart()
        {
            int port;
            // A port that is not a whole number from 1 to 65535 stops the save with a message,
            // before any setting changes.
            if (!int.TryParse(txtServerPort.Text, out port) || port < 1 || port > 65535)
            {
                MessageBox.Show("The port must be a number from 1 to 65535.", "Network", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Compared before the stores below, since after them both sides would be equal.
            bool loggingChanged = chkTCPLogging.Checked != NetworkLogging.TCPNetworkLogging || radClient.Checked != NetworkLogging.TCPNetworkClient;
            NetworkBandAndChat.NetworkFunctionsEnabled = chkNetworkEnabled.Checked;
            NetworkBandAndChat.ServerName = txtServerName.Text.Trim();
            NetworkBandAndChat.ServerPort = port;
            // An empty or blank station name falls back to the computer's host name.
            NetworkBandAndChat.thisClientName = txtStationName.Text.Trim().Length > 0 ? txtStationName.Text.Trim() : Dns.GetHostName();
            NetworkLogging.TCPNetworkLogging = chkTCPLogging.Checked;
            NetworkLogging.TCPNetworkClient = radClient.Checked;
            // The settings are saved before the network restarts with them.
            MainWorker.SaveSettings();
            // Start is called again on the same object, which has been running since the handle
            // was first made.
            network.Start();
            ShowStations();
            // The log is loaded one way or the other at start, so a new logging method needs one.
            if (loggingChanged)
                MessageBox.Show("The TCP network logging setting takes full effect the next time the program starts.", "Network", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ShowStations()
        {
            lblStatus.Text = network.Status;
            string[][] rows;
            // The shared table is locked only while a copy is taken, sorted by station name; each
            // row is the name followed by the first two entries of its value, band and mode.
            lock (network.Stations)
                rows = network.Stations.OrderBy(s => s.Key).Select(s => new[] { s.Key, s.Value[0], s.Value[1] }).ToArray();
            // The list is drawn again only when it changed, so it does not flicker each second.
            string shown = string.Join("\n", rows.Select(r => string.Join("\t", r)));
            if (shown == shownStations)
                return;
            // The text is remembered before the list is redrawn, so the next identical poll
            // returns early.
            shownStations = shown;
            // BeginUpdate and EndUpdate turn the clear and refill into a single redraw.
            lvStations.BeginUpdate();
            lvStations.Items.Clear();
            lvStations.Items.AddRange(rows.Select(r => new ListViewItem(r)).ToArray());
            lvStations.EndUpdate();
        }

        private void SendChat()
        {
            // Only an empty line is ignored; a line of spaces is still sent.
            if (txtChat.TextLength == 0)
                return;
            network.SendChat(txtChat.Text);
            // The line goes into the local chat log at once, addressed to ALL, under the station
            // name the network uses.
            ShowMessage(txtChat.Text, "ALL", network.StationName);
            txtChat.Clear();
        }

        private void ShowMessage(string message, string messageTo, string messageFrom)
        {
            // When the event arrives on another thread, BeginInvoke reposts the same call to the
            // UI thread without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new NetworkMessageHandler(ShowMessage), message, messageTo, messageFrom);
                return;
            }
            // Each line is stamped with the UTC hour and minute and shows the sender; the
            // addressee is not shown.
            txtChatLog.AppendText(DateTime.UtcNow.ToString("HH:mm") + " " + messageFrom + ": " + message + "\r\n");
        }
    }
}
