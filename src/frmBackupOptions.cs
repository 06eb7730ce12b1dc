/*
 * Shows the backup settings held by Backup in a fixed dialog and writes them back only on Save.
 * The constructor loads the folder, the interval and the close flag into the boxes. Save_Click
 * stores them, tells Backup when the interval changed, saves the settings and closes with OK.
 * Cancel closes without storing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The backup folder, the minutes between timed backups and backup on close; Save keeps them.
    /// </summary>
    public class frmBackupOptions : Form
    {
        private readonly TextBox folder = new TextBox { Name = "txtBackupFolder", Location = new Point(12, 32), Width = 450 };
        private readonly NumericUpDown minutes = new NumericUpDown { Name = "numBackupMinutes", Location = new Point(250, 70), Width = 70, Minimum = 1, Maximum = 240 };
        private readonly CheckBox onClose = new CheckBox { Name = "chkBackupOnClose", Text = "Back up the log when the program closes", Location = new Point(12, 105), AutoSize = true };

        public frmBackupOptions()
        {
            Text = "Backup Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 185);
            folder.Text = Backup.Folder();
            // NumericUpDown rejects a value outside 1 to 240, so the stored minutes are rounded
            // and clamped first: 0.4 becomes 1 and 500 becomes 240.
            minutes.Value = (decimal)Math.Min(240, Math.Max(1, Math.Round(Backup.BackupMinutes)));
            onClose.Checked = Backup.BackupOnCloseEnabled;
            Button save = new Button { Name = "btnSave", Text = "&Save", Location = new Point(290, 145) };
            // Its DialogResult closes the dialog without touching the settings.
            Button cancel = new Button { Name = "btnCancel", Text = "&Cancel", Location = new Point(380, 145), DialogResult = DialogResult.Cancel };
            save.Click += Save_Click;
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Backup folder (copies of the log under time-stamped names):", Location = new Point(12, 12), AutoSize = true },
                folder,
                new Label { Text = "Back up a changed log every (minutes):", Location = new Point(12, 72), AutoSize = true },
                minutes, onClose, save, cancel,
            });
            AcceptButton = save;
            CancelButton = cancel;
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // The default folder is kept as empty, so it follows the settings folder.
            string defaultFolder = MainWorker.userPathSettings + @"\Backup";
            // The comparison is on the trimmed text and is case-sensitive, so the default folder
            // typed in other letter case is stored as given.
            Backup.BackupFolder = folder.Text.Trim() == defaultFolder || folder.Text.Trim().Length == 0 ? "" : folder.Text.Trim();
            Backup.BackupOnCloseEnabled = onClose.Checked;
            // Only a changed interval is passed on through IntervalChanged.
            if (Backup.BackupMinutes != (double)minutes.Value)
            {
                Backup.BackupMinutes = (double)minutes.Value;
                Backup.IntervalChanged();
            }
            MainWorker.SaveSettings();
            // Setting DialogResult closes the modal dialog with OK, after the settings are saved.
            DialogResult = DialogResult.OK;
        }
    }
}
