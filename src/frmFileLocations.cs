/*
 * A fixed dialog that lists four storage paths, each under its caption in a read-only text box, so
 * a path can be selected and copied but not edited.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Where the program keeps its files, in boxes the user can copy from.
    /// </summary>
    public class frmFileLocations : Form
    {
        public frmFileLocations()
        {
            Text = "File Locations";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 250);
            // Each row holds the box name, the caption and the path; the paths are read once, when
            // the form is built.
            string[,] places =
            {
                { "txtSettingsFolder", "Settings folder", MainWorker.userPathSettings },
                { "txtLogFile", "Log file", MainWorker.userPathFile },
                { "txtSharedFolder", "Shared folder", MainWorker.userPathShared },
                { "txtBackupFolder", "Backup folder", Backup.Folder() },
            };
            for (int i = 0; i < places.GetLength(0); i++)
            {
                // Rows are 48 pixels apart, with the caption at 12 + 48i and its box 18 pixels
                // lower.
                Controls.Add(new Label { Text = places[i, 1], Location = new Point(12, 12 + i * 48), AutoSize = true });
                Controls.Add(new TextBox { Name = places[i, 0], Text = places[i, 2], ReadOnly = true, Location = new Point(12, 30 + i * 48), Width = 615 });
            }
            Button ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(552, 212), DialogResult = DialogResult.OK };
            Controls.Add(ok);
            // The one button is both accept and cancel, so Enter and Escape both close the dialog
            // with OK.
            AcceptButton = CancelButton = ok;
        }
    }
}
