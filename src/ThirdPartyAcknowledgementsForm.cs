/*
 * Builds and shows a small window that lists the entries of Libraries under a line with the
 * program's title, in a read-only scrolling box with a Close button along the bottom.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The libraries this build ships and their licences; shows itself beside its owner.
    /// </summary>
    public class ThirdPartyAcknowledgementsForm : Form
    {
        /// <summary>
        /// Each entry becomes one paragraph of the text, with a blank line between entries.
        /// </summary>
        private static readonly string[] Libraries =
        {
            "NAudio.Core 2.2.1 - audio for the phone keyer.  Mark Heath and contributors, MIT licence.",
            "Mono.Data.Sqlite - the log file's database access.  The Mono Project, MIT licence.",
            "SQLite - the database engine under it.  Public domain.",
            "Mono and its System.Windows.Forms - the runtime and the window toolkit this build runs on.  MIT licence.",
            "Country files (Download Country Files) - the cty.dat format and files kept by AD1C at country-files.com.",
            "Microsoft .NET Framework 4.8 reference assemblies - for the build.  Microsoft, MIT licence.",
        };

        public ThirdPartyAcknowledgementsForm(Form owner)
        {
            Name = "ThirdPartyAcknowledgementsForm";
            Text = "Third Party Acknowledgements";
            ClientSize = new Size(620, 260);
            StartPosition = FormStartPosition.CenterParent;
            TextBox text = new TextBox { Name = "txtAcknowledgements", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            text.Text = Constants.FullTitle + " is built with these, with thanks to their authors:\r\n\r\n" + string.Join("\r\n\r\n", Libraries);
            Button close = new Button { Name = "btnClose", Text = "Close", Dock = DockStyle.Bottom };
            close.Click += (s, e) => Close();
            Controls.Add(text);
            Controls.Add(close);
            // Focus starts on Close, so Enter or Space dismisses the window at once rather than
            // landing in the text.
            ActiveControl = close;
            // Show with an owner is modeless and keeps the window above its owner, so the
            // constructor returns while the window stays open.
            Show(owner);
        }
    }
}
