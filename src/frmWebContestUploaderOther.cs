/*
 * Edits the web score-upload settings by writing straight into the uploader's static properties.
 * Apply copies the four controls across. It runs on OK and also before Upload now, so an upload
 * always uses what is on screen. Values applied that way stay in effect even if the dialog is then
 * cancelled. A timer copies the uploader's last result into the label every 300 ms while the form
 * lives, and Dispose stops it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > Web Upload Contest Status: uploads on or off, scoreboard address, station, interval,
    /// Upload now and the last result.
    /// </summary>
    public class frmWebContestUploaderOther : Form
    {
        private readonly CheckBox chkEnabled = new CheckBox { Name = "chkEnabled", Text = "Upload the score to the scoreboard" };
        private readonly TextBox txtUrl = new TextBox { Name = "txtUrl" };
        private readonly TextBox txtStation = new TextBox { Name = "txtStation", CharacterCasing = CharacterCasing.Upper };
        private readonly NumericUpDown numInterval = new NumericUpDown { Name = "numInterval", Minimum = 1, Maximum = 1440 };
        private readonly Label lblLastResult = new Label { Name = "lblLastResult", AutoEllipsis = true };
        private readonly Timer refresh = new Timer { Interval = 300 };

        public frmWebContestUploaderOther()
        {
            Text = "Web Upload Contest Status";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 230);

            chkEnabled.Checked = WebContestStatusUploader.Enabled;
            txtUrl.Text = WebContestStatusUploader.Url;
            txtStation.Text = WebContestStatusUploader.Station;
            // The stored interval is clamped into the control's 1 to 1440 range first, because
            // NumericUpDown throws on a Value outside Minimum and Maximum; 0 becomes 1 and 2000
            // becomes 1440.
            numInterval.Value = Math.Max(1, Math.Min(1440, WebContestStatusUploader.IntervalMinutes));

            Place(chkEnabled, 10, 12, 430);
            Place(new Label { Text = "Scoreboard address:" }, 10, 45, 130);
            Place(txtUrl, 140, 42, 305);
            Place(new Label { Text = "Station (or your call):" }, 10, 75, 130);
            Place(txtStation, 140, 72, 120);
            Place(new Label { Text = "Upload every" }, 10, 105, 130);
            Place(numInterval, 140, 102, 60);
            Place(new Label { Text = "minutes" }, 205, 105, 80);
            Place(new Label { Text = "Last result:" }, 10, 140, 130);
            // Because Place returns the control, the label's height can be set in the same
            // statement; 40 pixels fits two lines, and AutoEllipsis cuts anything longer.
            Place(lblLastResult, 140, 140, 305).Height = 40;

            Button upload = new Button { Name = "btnUploadNow", Text = "Upload now" };
            Button ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            Place(upload, 10, 192, 100).Click += (s, e) =>
            {
                Apply();
                lblLastResult.Text = "Uploading…";
                // Setting the shared result as well keeps the next timer tick from putting the
                // previous result back into the label before the new upload reports.
                WebContestStatusUploader.LastResult = "Uploading…";
                WebContestStatusUploader.Upload();
            };
            // The button's DialogResult closes the form once this handler has applied the values.
            Place(ok, 270, 192, 80).Click += (s, e) => Apply();
            Place(cancel, 365, 192, 80);
            AcceptButton = ok;
            CancelButton = cancel;

            // The upload ends on another thread; its result is shown as it comes.
            refresh.Tick += (s, e) => lblLastResult.Text = WebContestStatusUploader.LastResult;
            refresh.Start();
            lblLastResult.Text = WebContestStatusUploader.LastResult;
        }

        /// <summary>
        /// Sets only position and width, adds the control to the form and hands it back, so callers
        /// can chain a Click handler or a Height onto the call.
        /// </summary>
        private Control Place(Control c, int x, int y, int width)
        {
            c.Location = new Point(x, y);
            c.Width = width;
            Controls.Add(c);
            return c;
        }

        private void Apply()
        {
            WebContestStatusUploader.Enabled = chkEnabled.Checked;
            WebContestStatusUploader.Url = txtUrl.Text.Trim();
            WebContestStatusUploader.Station = txtStation.Text.Trim();
            WebContestStatusUploader.IntervalMinutes = (int)numInterval.Value;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the timer stops its ticks, so it no longer writes into the label of a form
            // that is gone.
            if (disposing)
                refresh.Dispose();
            base.Dispose(disposing);
        }
    }
}
