/*
 * Edits the DX cluster settings held as statics on TelnetWorker and drives the worker it was
 * given. The constructor loads the boxes from those settings. ApplySettings checks the port and
 * the keep-alive, stores every box, saves the settings and resizes the main layout. Connect
 * applies the settings before opening the link, Send passes the command line to the worker, and
 * AddText appends the cluster's text while keeping the box bounded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > DX Spotting: the cluster's address and login, connect and disconnect, the
    /// cluster's text and a line to send it commands. Closing only hides it, so the text keeps.
    /// </summary>
    public class frmDXSpotting : Form
    {
        private readonly TelnetWorker worker;
        private readonly TextBox txtHost, txtPort, txtLoginCall, txtKeepAlive, txtClusterText, txtCommand;
        private readonly ComboBox cboSource;
        private readonly CheckBox chkEnabled;
        private readonly Label lblStatus;

        public frmDXSpotting(TelnetWorker worker)
        {
            this.worker = worker;
            Name = "frmDXSpotting";
            Text = "DX Spotting";
            ClientSize = new Size(640, 520);
            StartPosition = FormStartPosition.CenterScreen;
            txtHost = Box("txtHost", "Host", 10, 10, 200, TelnetWorker.Host);
            txtPort = Box("txtPort", "Port", 220, 10, 70, TelnetWorker.Port.ToString());
            // With no login call stored, the user's call is offered.
            txtLoginCall = Box("txtLoginCall", "Login call", 300, 10, 120, TelnetWorker.LoginCall.Length > 0 ? TelnetWorker.LoginCall : Variables.userCall);
            txtKeepAlive = Box("txtKeepAlive", "Keep-alive minutes (0 = off)", 430, 10, 190, TelnetWorker.KeepAliveMinutes.ToString());
            cboSource = new ComboBox { Name = "cboSource", DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(10, 60, 200, 24) };
            cboSource.Items.AddRange(new object[] { "Telnet DX cluster", "Spots from the network only" });
            // A stored source of 1 selects the network-only choice; any other value selects the
            // Telnet cluster.
            cboSource.SelectedIndex = TelnetWorker.DataSource == 1 ? 1 : 0;
            chkEnabled = new CheckBox { Name = "chkEnabled", Text = "Enable DX spotting (spot list shown, connect at start)", Bounds = new Rectangle(220, 60, 400, 24), Checked = TelnetWorker.Enabled };
            // Ticking or clearing the box applies and saves every setting at once, not just this
            // one.
            chkEnabled.CheckedChanged += (s, e) => ApplySettings();
            Controls.AddRange(new Control[] { cboSource, chkEnabled });
            Button("btnConnect", "Connect", 10, 92, (s, e) =>
            {
                // When the box was clear, this fires CheckedChanged, so the settings may be
                // applied twice; the link opens only when the values pass.
                chkEnabled.Checked = true;
                if (ApplySettings())
                    worker.OpenTelnet();
            });
            Button("btnDisconnect", "Disconnect", 120, 92, (s, e) => worker.CloseTelnet());
            lblStatus = new Label { Name = "lblStatus", Bounds = new Rectangle(230, 96, 400, 22) };
            txtClusterText = new TextBox { Name = "txtClusterText", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 9), Bounds = new Rectangle(10, 126, 620, 350) };
            txtCommand = new TextBox { Name = "txtCommand", Bounds = new Rectangle(10, 486, 510, 24) };
            Controls.AddRange(new Control[] { lblStatus, txtClusterText, txtCommand });
            // Enter sends the typed command, as a terminal would.
            AcceptButton = Button("btnSend", "Send", 530, 484, (s, e) => SendCommand());
            FormClosing += (s, e) =>
            {
                // Only a close by the user is turned into hiding; other reasons, such as the
                // program ending, close the form.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        private TextBox Box(string name, string label, int x, int y, int width, string text)
        {
            Controls.Add(new Label { Text = label, Bounds = new Rectangle(x, y, width, 20) });
            TextBox box = new TextBox { Name = name, Text = text, Bounds = new Rectangle(x, y + 22, width, 24) };
            Controls.Add(box);
            return box;
        }

        private Button Button(string name, string text, int x, int y, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, Bounds = new Rectangle(x, y, 100, 28) };
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Takes the boxes into the settings and saves them; false, with the reason shown, when
        /// the port or minutes are not numbers.
        /// </summary>
        private bool ApplySettings()
        {
            int port, minutes;
            // A port of 0 or 70000, a keep-alive of -1, or any text that is not a number is
            // refused before any setting changes.
            if (!int.TryParse(txtPort.Text, out port) || port < 1 || port > 65535 || !int.TryParse(txtKeepAlive.Text, out minutes) || minutes < 0)
            {
                lblStatus.Text = "The port must be 1 to 65535 and the keep-alive 0 or more minutes.";
                return false;
            }
            TelnetWorker.Host = txtHost.Text.Trim();
            TelnetWorker.Port = port;
            TelnetWorker.LoginCall = txtLoginCall.Text.Trim().ToUpper();
            TelnetWorker.KeepAliveMinutes = minutes;
            // The list's index is stored as it is: 0 for the cluster and 1 for network spots only.
            TelnetWorker.DataSource = cboSource.SelectedIndex;
            TelnetWorker.Enabled = chkEnabled.Checked;
            MainWorker.SaveSettings();
            // The main form's layout is resized after the settings change.
            ResizeDXSpotting.ResizeForDXSpotting();
            return true;
        }

        private void SendCommand()
        {
            // A false result shows the not-connected message; only a sent command is echoed with
            // "> " and cleared from the line.
            if (worker.Send(txtCommand.Text))
            {
                AddText("> " + txtCommand.Text);
                txtCommand.Clear();
            }
            else
                lblStatus.Text = "Not connected: press Connect first.";
        }

        /// <summary>
        /// Adds a line of the cluster's text; the status line follows the link's state.
        /// </summary>
        public void AddText(string line)
        {
            // Past 60,000 characters the first 30,000 are dropped, which keeps the box's text
            // bounded; the cut may fall inside a line.
            if (txtClusterText.TextLength > 60000)
                txtClusterText.Text = txtClusterText.Text.Substring(30000);
            txtClusterText.AppendText(line + Environment.NewLine);
            // The status is refreshed on each line, so it changes only when text arrives.
            lblStatus.Text = worker.Connected ? "Connected to " + TelnetWorker.Host + ":" + TelnetWorker.Port : "Not connected";
        }
    }
}
