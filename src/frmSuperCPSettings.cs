/*
 * Edits the Super Check Partial settings in its own controls and writes them back only from OK.
 * There, the new values are set, the settings are saved and ApplySettings is called, in that
 * order. Cancel leaves the stored values untouched. The status line re-reads the named file on
 * every change to the path box, so typing a path one character at a time reads the file again each
 * time it exists. The two display choices are greyed out while the feature is off, but they keep
 * their checked state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > Super Check Partial: on or off, the master call file, and where the matches are shown.
    /// </summary>
    public class frmSuperCPSettings : Form
    {
        private readonly CheckBox chkSCPEnabled = new CheckBox { Name = "chkSCPEnabled", Text = "Enable Super Check Partial", Location = new Point(12, 12), Width = 420 };
        private readonly RadioButton rbSeparateWindow = new RadioButton { Name = "rbSeparateWindow", Text = "Show matching calls in a separate window", Location = new Point(30, 40), Width = 400 };
        private readonly RadioButton rbMainForm = new RadioButton { Name = "rbMainForm", Text = "Show matching calls on the main form", Location = new Point(30, 64), Width = 400 };
        private readonly TextBox txtMasterFile = new TextBox { Name = "txtMasterFile", Location = new Point(12, 118), Width = 440 };
        private readonly Label lblSCPStatus = new Label { Name = "lblSCPStatus", Location = new Point(12, 146), Size = new Size(520, 22) };

        public frmSuperCPSettings()
        {
            Text = "Super Check Partial";
            ClientSize = new Size(544, 214);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            Label caption = new Label { Text = "Master call file (one call a line):", Location = new Point(12, 96), Width = 420 };
            Button browse = new Button { Name = "btnBrowse", Text = "Browse...", Location = new Point(460, 116), Width = 72 };
            Button ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(376, 178), Width = 75 };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(457, 178), Width = 75 };
            Controls.AddRange(new Control[] { chkSCPEnabled, rbSeparateWindow, rbMainForm, caption, txtMasterFile, browse, lblSCPStatus, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            // The controls are filled before any handler is attached at the end of the
            // constructor, so none of these assignments fires a handler; that is why ShowStatus is
            // called by hand right after.
            chkSCPEnabled.Checked = SuperCheckPartial.SCPEnabled;
            rbSeparateWindow.Checked = SuperCheckPartial.showResultsOnSeperateForm;
            rbMainForm.Checked = !SuperCheckPartial.showResultsOnSeperateForm;
            txtMasterFile.Text = SuperCheckPartial.MasterFile;
            ShowStatus();

            chkSCPEnabled.CheckedChanged += (s, e) => rbSeparateWindow.Enabled = rbMainForm.Enabled = chkSCPEnabled.Checked;
            // The CheckedChanged handler covers only later clicks; this line gives the radio
            // buttons the enabled state that matches the value just loaded.
            rbSeparateWindow.Enabled = rbMainForm.Enabled = chkSCPEnabled.Checked;
            txtMasterFile.TextChanged += (s, e) => ShowStatus();
            browse.Click += btnBrowse_Click;
            ok.Click += btnOK_Click;
        }

        /// <summary>
        /// Tells how many calls the chosen file holds, or that it is missing.
        /// </summary>
        private void ShowStatus()
        {
            string path = txtMasterFile.Text.Trim();
            // ReadCallFile is run on the whole file just to count its entries; a blank path fails
            // the existence check and shows the not-found message.
            lblSCPStatus.Text = ApplicationPath.FileExists(path) ? SuperCheckPartial.ReadCallFile(path).Length + " calls in the master file." : "The master call file is not found.";
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The dialog opens on the path in the box, and any result but OK leaves the box
            // unchanged.
            using (OpenFileDialog dialog = new OpenFileDialog { Title = "Master Call File", Filter = "Call files (*.scp;*.txt)|*.scp;*.txt|All files (*.*)|*.*", FileName = txtMasterFile.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    txtMasterFile.Text = dialog.FileName;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            SuperCheckPartial.SCPEnabled = chkSCPEnabled.Checked;
            SuperCheckPartial.showResultsOnSeperateForm = rbSeparateWindow.Checked;
            // The path is stored trimmed, the same form ShowStatus checks.
            SuperCheckPartial.MasterFilePath = txtMasterFile.Text.Trim();
            MainWorker.SaveSettings();
            SuperCheckPartial.ApplySettings();
            // Setting DialogResult closes the modal form. It is reached only when saving and
            // applying did not throw, so an exception leaves the dialog open with the user's
            // choices.
            DialogResult = DialogResult.OK;
        }
    }
}
