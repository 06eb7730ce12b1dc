/*
 * A dialog that edits the history-file switch and path and can write the log to a file at once.
 * The constructor loads the current settings into the controls, and every edit of the path
 * refreshes the status line by reading the file and counting its calls. Create writes immediately,
 * whatever OK or Cancel follows. OK stores both settings, saves them and then calls
 * HistoryFile.OpenHistoryFile with the new values in place; Cancel stores nothing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > History File: picks the file, turns the lookup on or off, and writes this log into the file now.
    /// </summary>
    public class frmHistoryFile : Form
    {
        private readonly CheckBox chkHistoryLookup = new CheckBox { Name = "chkHistoryLookup", Text = "Look up check, precedence, section and name in the history file when leaving the call", Location = new Point(12, 12), Width = 540 };
        private readonly TextBox txtHistoryFile = new TextBox { Name = "txtHistoryFile", Location = new Point(12, 66), Width = 460 };
        private readonly Label lblHistoryStatus = new Label { Name = "lblHistoryStatus", Location = new Point(12, 96), Size = new Size(540, 40) };

        public frmHistoryFile()
        {
            Text = "History File";
            ClientSize = new Size(564, 186);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            Label caption = new Label { Text = "History file (call,check,precedence,section,name a line):", Location = new Point(12, 44), Width = 460 };
            Button browse = new Button { Name = "btnBrowse", Text = "Browse...", Location = new Point(480, 64), Width = 72 };
            Button create = new Button { Name = "btnCreate", Text = "Create From This Log Now", Location = new Point(12, 148), Width = 200 };
            Button ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(396, 148), Width = 75 };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(477, 148), Width = 75 };
            Controls.AddRange(new Control[] { chkHistoryLookup, caption, txtHistoryFile, browse, lblHistoryStatus, create, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            chkHistoryLookup.Checked = HistoryFile.HistoryLookupEnabled;
            txtHistoryFile.Text = HistoryFile.FilePath;
            // Setting Text above ran before any handler was attached, so the status is shown once
            // here before TextChanged is wired.
            ShowStatus();
            // Every keystroke re-reads the file, so the count follows the typed path.
            txtHistoryFile.TextChanged += (s, e) => ShowStatus();
            browse.Click += btnBrowse_Click;
            create.Click += btnCreate_Click;
            ok.Click += btnOK_Click;
        }

        private void ShowStatus()
        {
            // The path is trimmed in the same way as in Create and OK, so the status refers to the
            // file that would be used.
            string path = txtHistoryFile.Text.Trim();
            try
            {
                // A path that does not exist gets a hint instead of a read; only IO and access
                // errors are turned into a message.
                lblHistoryStatus.Text = ApplicationPath.FileExists(path) ? HistoryFile.Read(path).Count + " calls in the history file." : "The history file does not exist yet; Create makes it from this log.";
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                lblHistoryStatus.Text = "The history file cannot be read: " + ex.Message;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // A new name may be given: Create makes the file.
            using (OpenFileDialog dialog = new OpenFileDialog { Title = "History File", Filter = "History files (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*", CheckFileExists = false, FileName = txtHistoryFile.Text })
            {
                // CheckFileExists is off so a name not yet on disk can be picked; the dialog opens
                // on the current path.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    txtHistoryFile.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Writes the log's calls with their latest exchange into the chosen file; the calls it already holds stay.
        /// </summary>
        private void btnCreate_Click(object sender, EventArgs e)
        {
            string path = txtHistoryFile.Text.Trim();
            try
            {
                // The count that WriteFromLog returns is reported. Errors from bad or unsupported
                // paths are caught along with IO and access errors, and they go to the status line
                // rather than a message box.
                int count = HistoryFile.WriteFromLog(path);
                lblHistoryStatus.Text = count + " calls written to " + path + ".";
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                lblHistoryStatus.Text = "The history file cannot be written: " + ex.Message;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Both settings are set before SaveSettings so that they are saved, and before
            // OpenHistoryFile so that it sees them.
            HistoryFile.HistoryLookupEnabled = chkHistoryLookup.Checked;
            HistoryFile.HistoryFilePath = txtHistoryFile.Text.Trim();
            MainWorker.SaveSettings();
            HistoryFile.OpenHistoryFile();
            // The OK button has no DialogResult of its own, so the dialog closes only here, after
            // the settings are applied.
            DialogResult = DialogResult.OK;
        }
    }
}
