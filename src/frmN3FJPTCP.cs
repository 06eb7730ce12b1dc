/*
 * A fixed dialog for two links: this program's own API server, and a client link to another
 * logging program. The constructor copies the current settings into the controls, builds two group
 * boxes, and starts a half-second timer that shows the server state and the connected programs. OK
 * runs Apply in its Click handler, and the button's DialogResult then closes the dialog. Apply
 * stores the settings and restarts or closes connections only where something changed; Cancel
 * stores nothing.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > Application Program Interface: this program's API server (on or off, port, state,
    /// connected programs) and the link to the other logging program (host, port, call tab question).
    /// </summary>
    public class frmN3FJPTCP : Form
    {
        private readonly CheckBox chkServerEnabled = new CheckBox { Name = "chkServerEnabled", Text = "Let other programs connect (API server)" };
        private readonly CheckBox chkAllAddresses = new CheckBox { Name = "chkAllAddresses", Text = "Also from other computers" };
        private readonly NumericUpDown numPort = new NumericUpDown { Name = "numPort", Minimum = 1, Maximum = 65535 };
        private readonly Label lblState = new Label { Name = "lblState" };
        private readonly ListBox lstClients = new ListBox { Name = "lstClients" };
        private readonly TextBox txtClientHost = new TextBox { Name = "txtClientHost" };
        private readonly NumericUpDown numClientPort = new NumericUpDown { Name = "numClientPort", Minimum = 1, Maximum = 65535 };
        private readonly CheckBox chkCheckEntity = new CheckBox { Name = "chkCheckEntity", Text = "On call tab, ask whether the country was worked" };
        /// <summary>
        /// Polls twice a second for the lifetime of the form; Dispose releases it.
        /// </summary>
        private readonly Timer refresh = new Timer { Interval = 500 };

        public frmN3FJPTCP()
        {
            Text = "Application Program Interface (API)";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(440, 400);

            chkServerEnabled.Checked = Variables.N3FJPTCPEnabled;
            // A NumericUpDown throws when Value is set outside its range, so the saved ports are
            // clamped to 1-65535 first.
            numPort.Value = Math.Max(1, Math.Min(65535, N3FJPTCP.Port));
            chkAllAddresses.Checked = N3FJPTCP.ListenOnAllAddresses;
            txtClientHost.Text = N3FJPAPIClient.Host;
            numClientPort.Value = Math.Max(1, Math.Min(65535, N3FJPAPIClient.Port));
            chkCheckEntity.Checked = N3FJPAPIClient.CheckEntityOnCallTab;

            GroupBox server = Group("This program's API server", 10, 220);
            Place(server, chkServerEnabled, 10, 20, 400);
            Place(server, new Label { Text = "TCP port:" }, 10, 50, 80);
            Place(server, numPort, 90, 48, 80);
            Place(server, chkAllAddresses, 190, 48, 220);
            Place(server, lblState, 10, 80, 400);
            Place(server, new Label { Text = "Connected programs:" }, 10, 105, 400);
            // Place returns the control, so the list's height can be set in the same statement.
            Place(server, lstClients, 10, 125, 400).Height = 85;

            GroupBox other = Group("The other logging program", 240, 110);
            Place(other, new Label { Text = "Host:" }, 10, 25, 50);
            Place(other, txtClientHost, 60, 22, 180);
            Place(other, new Label { Text = "Port:" }, 255, 25, 40);
            Place(other, numClientPort, 300, 22, 80);
            Place(other, chkCheckEntity, 10, 55, 400);

            Button ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            // Apply runs before the button's DialogResult closes the dialog.
            Place(this, ok, 250, 362, 80).Click += (s, e) => Apply();
            Place(this, cancel, 345, 362, 80);
            AcceptButton = ok;
            CancelButton = cancel;

            refresh.Tick += (s, e) => ShowState();
            refresh.Start();
            // Called once directly so the state shows before the first tick.
            ShowState();
        }

        private GroupBox Group(string text, int top, int height)
        {
            GroupBox box = new GroupBox { Text = text, Location = new Point(10, top), Size = new Size(420, height) };
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Sets position and width and adds the control to the given parent, which is either a
        /// group box or the form itself.
        /// </summary>
        private static Control Place(Control parent, Control c, int x, int y, int width)
        {
            c.Location = new Point(x, y);
            c.Width = width;
            parent.Controls.Add(c);
            return c;
        }

        private void ShowState()
        {
            lblState.Text = "State: " + N3FJPTCP.State;
            string[] names = N3FJPTCP.ClientNames();
            // The list is rebuilt only when the names differ in content or order, so a selection
            // survives the half-second refresh while nothing changes.
            if (!names.SequenceEqual(lstClients.Items.Cast<string>()))
            {
                lstClients.Items.Clear();
                lstClients.Items.AddRange(names);
            }
        }

        /// <summary>
        /// Keeps the settings; the server starts, stops or moves to a new port as they say.
        /// </summary>
        private void Apply()
        {
            // Computed before the new values are stored, by comparing them with the old ones.
            // Example: with the server on and listening, changing the port from 7000 to 7001 sets
            // moved, so Open runs again.
            bool moved = N3FJPTCP.Port != (int)numPort.Value || N3FJPTCP.ListenOnAllAddresses != chkAllAddresses.Checked;
            Variables.N3FJPTCPEnabled = chkServerEnabled.Checked;
            N3FJPTCP.Port = (int)numPort.Value;
            N3FJPTCP.ListenOnAllAddresses = chkAllAddresses.Checked;
            // Connected programs stay connected unless the server has to move.
            if (!Variables.N3FJPTCPEnabled)
                N3FJPTCP.Close();
            else if (moved || !N3FJPTCP.Listening)
                N3FJPTCP.Open();
            // Host and port are compared before they are overwritten below, and with the same
            // trimmed text that is stored, so the client link closes only on a real change.
            if (N3FJPAPIClient.Host != txtClientHost.Text.Trim() || N3FJPAPIClient.Port != (int)numClientPort.Value)
                N3FJPAPIClient.CloseClient();
            N3FJPAPIClient.Host = txtClientHost.Text.Trim();
            N3FJPAPIClient.Port = (int)numClientPort.Value;
            N3FJPAPIClient.CheckEntityOnCallTab = chkCheckEntity.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released only on an explicit dispose, not from the finalizer.
            if (disposing)
                refresh.Dispose();
            base.Dispose(disposing);
        }
    }
}
