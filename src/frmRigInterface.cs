/*
 * A fixed dialog for the rig link that lasts for the whole run: a user close only hides it, and
 * each showing reloads the saved rig, port, baud rate and polling interval into the controls. Open
 * stores those four values, saves the settings, asks the RigInterface passed in to open its port,
 * and reports a failure in a message box; Close closes the port. A 300 ms timer copies
 * RigInterface.Status to the status line while the form is visible.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > Rig Interface: the rig, its port, baud rate and polling interval; Open saves
    /// the choice and opens the port, Close closes it. Closing the window only hides it.
    /// </summary>
    public class frmRigInterface : Form
    {
        private readonly RigInterface rig;
        private readonly ComboBox cboRig, cboPort, cboBaud;
        private readonly NumericUpDown numInterval;
        private readonly Label lblStatus;
        private readonly Timer tmrStatus = new Timer { Interval = 300 };
        /// <summary>
        /// The stored rig names, in the same order as the items of cboRig, so a list index maps to
        /// a name.
        /// </summary>
        private static readonly string[] Rigs = { "None", "CAT" };

        public frmRigInterface(RigInterface rig)
        {
            this.rig = rig;
            Text = "Rig Interface";
            ClientSize = new Size(360, 230);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            cboRig = Combo("cboRig", 10, ComboBoxStyle.DropDownList, "None", "CAT (FA; MD;)");
            // The DropDown style lets a port be typed as well as picked; the list holds the ports
            // the system reported when the form was built.
            cboPort = Combo("cboPort", 45, ComboBoxStyle.DropDown, SerialPort.GetPortNames());
            cboBaud = Combo("cboBaud", 80, ComboBoxStyle.DropDownList, "4800", "9600", "19200", "38400", "57600", "115200");
            // Value throws outside 100-5000, so the saved interval is clamped before it is shown.
            numInterval = new NumericUpDown { Name = "numInterval", Location = new Point(150, 115), Width = 90, Minimum = 100, Maximum = 5000, Increment = 100 };
            Button btnOpen = new Button { Name = "btnOpen", Text = "Open", Location = new Point(150, 150) };
            Button btnClose = new Button { Name = "btnClose", Text = "Close", Location = new Point(240, 150) };
            lblStatus = new Label { Name = "lblStatus", Location = new Point(10, 185), Size = new Size(340, 40) };
            string[] captions = { "Rig:", "Serial port:", "Baud rate:", "Polling (ms):" };
            // Captions sit 35 pixels apart, 3 pixels below the tops of the rows at 10, 45, 80 and
            // 115.
            for (int i = 0; i < captions.Length; i++)
                Controls.Add(new Label { Text = captions[i], Location = new Point(10, 13 + 35 * i), AutoSize = true });
            Controls.AddRange(new Control[] { numInterval, btnOpen, btnClose, lblStatus });
            btnOpen.Click += (s, e) => OpenRig();
            btnClose.Click += (s, e) =>
            {
                rig.ClosePort();
                ShowStatus();
            };
            tmrStatus.Tick += (s, e) => ShowStatus();
            // The status timer is released together with the form.
            Disposed += (s, e) => tmrStatus.Dispose();
        }

        /// <summary>
        /// Builds a combo box at x = 150 and the given height, fills it and adds it to the form.
        /// </summary>
        private ComboBox Combo(string name, int top, ComboBoxStyle style, params string[] items)
        {
            ComboBox box = new ComboBox { Name = name, Location = new Point(150, top), Width = 200, DropDownStyle = style };
            box.Items.AddRange(items);
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Shows the saved choice each time the form is shown, and follows the link's status
        /// while it is visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // A saved name that is not in Rigs gives -1, which Math.Max turns into 0, None.
                cboRig.SelectedIndex = Math.Max(0, Array.IndexOf(Rigs, RigInterface.RigName));
                // A port the system does not list (a link such as /tmp/ttyRIG0) is typed in.
                cboPort.Text = RigInterface.ComPort.Length > 0 ? RigInterface.ComPort : cboPort.Items.Cast<string>().FirstOrDefault() ?? "";
                // A saved rate that is not in the list leaves no selection, so 9600 is chosen
                // instead.
                cboBaud.SelectedItem = RigInterface.BaudRate.ToString();
                if (cboBaud.SelectedIndex < 0)
                    cboBaud.SelectedItem = "9600";
                // Example: a saved interval of 50 shows as 100, and one of 9000 shows as 5000.
                numInterval.Value = Math.Max(numInterval.Minimum, Math.Min(numInterval.Maximum, RigInterface.PollingInterval));
                ShowStatus();
            }
            // The status timer runs only while the form is visible.
            tmrStatus.Enabled = Visible;
        }

        private void OpenRig()
        {
            // SelectedIndex is -1 when nothing is chosen, and Math.Max maps that to None.
            RigInterface.RigName = Rigs[Math.Max(0, cboRig.SelectedIndex)];
            RigInterface.ComPort = cboPort.Text.Trim();
            // Every list item is a number, so the parse succeeds; with no selection the cast gives
            // null and 9600 is used.
            RigInterface.BaudRate = int.Parse((string)cboBaud.SelectedItem ?? "9600");
            RigInterface.PollingInterval = (int)numInterval.Value;
            // The settings are saved before the port is opened, so the choice is kept whatever
            // OpenPort does.
            MainWorker.SaveSettings();
            rig.OpenPort();
            ShowStatus();
            // Failing to start polling is reported only when a rig other than None is chosen, with
            // the link's status as the message.
            if (!RigInterface.PollingRig && RigInterface.RigName != "None")
                MessageBox.Show(RigInterface.Status, "Rig Interface", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void ShowStatus()
        {
            lblStatus.Text = RigInterface.Status;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only a user close is turned into a hide; other close reasons, such as program exit,
            // close the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
