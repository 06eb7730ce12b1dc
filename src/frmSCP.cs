using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The super check partial window: it follows the call box it is given and lists the master file's
    /// calls that contain what is typed there.
    /// </summary>
    public class frmSCP : Form
    {
        private readonly TextBox call;
        private readonly RichTextBox results;

        public frmSCP(TextBox call)
        {
            this.call = call;
            Text = "Super Check Partial";
            ClientSize = new Size(480, 220);
            ShowInTaskbar = false;
            results = new RichTextBox { Name = "rtbSCP", Dock = DockStyle.Fill, ReadOnly = true, Font = new Font(FontFamily.GenericMonospace, 12f) };
            Controls.Add(results);
            call.TextChanged += call_TextChanged;
        }

        private void call_TextChanged(object sender, EventArgs e)
        {
            SuperCheckPartial.ShowMatches(results, call.Text);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Lower right of the main form, clear of the entry boxes.
            if (Owner != null)
                Location = new Point(Math.Max(0, Owner.Right - Width - 20), Math.Max(0, Owner.Bottom - Height - 40));
            SuperCheckPartial.currentlyShowingForm = true;
            call_TextChanged(this, e);
        }

        // Closing a shown window disposes it; a window disposed unshown ends here too.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                call.TextChanged -= call_TextChanged;
                SuperCheckPartial.currentlyShowingForm = false;
            }
            base.Dispose(disposing);
        }
    }
}
