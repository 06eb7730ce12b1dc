/*
 * A resizable window that fills a details list view from a static table, one row per band, with a
 * note docked below it. A row is selected when its band column equals Variables.currentBand, so
 * the current band stands out.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// US amateur HF privileges by licence class (FCC Part 97), in kHz; the current band's row
    /// is selected.
    /// </summary>
    public class frmFrequencyPrivileges : Form
    {
        // Band, Extra, Advanced, General, Technician and Novice.
        private static readonly string[,] Privileges =
        {
            { "160", "1800-2000 all modes", "1800-2000 all modes", "1800-2000 all modes", "none" },
            { "80", "3500-3600 CW/data, 3600-4000 phone", "3525-3600 CW/data, 3700-4000 phone", "3525-3600 CW/data, 3800-4000 phone", "3525-3600 CW" },
            { "60", "5 channels 5330.5-5403.5 and 5351.5-5366.5, USB/CW/data", "as Extra", "as Extra", "none" },
            { "40", "7000-7125 CW/data, 7125-7300 phone", "7025-7125 CW/data, 7125-7300 phone", "7025-7125 CW/data, 7175-7300 phone", "7025-7125 CW" },
            { "30", "10100-10150 CW/data", "10100-10150 CW/data", "10100-10150 CW/data", "none" },
            { "20", "14000-14150 CW/data, 14150-14350 phone", "14025-14150 CW/data, 14175-14350 phone", "14025-14150 CW/data, 14225-14350 phone", "none" },
            { "17", "18068-18110 CW/data, 18110-18168 phone", "as Extra", "as Extra", "none" },
            { "15", "21000-21200 CW/data, 21200-21450 phone", "21025-21200 CW/data, 21225-21450 phone", "21025-21200 CW/data, 21275-21450 phone", "21025-21200 CW" },
            { "12", "24890-24930 CW/data, 24930-24990 phone", "as Extra", "as Extra", "none" },
            { "10", "28000-28300 CW/data, 28300-29700 phone", "as Extra", "as Extra", "28000-28300 CW/data, 28300-28500 phone" },
        };

        public frmFrequencyPrivileges()
        {
            Name = "frmFrequencyPrivileges";
            Text = "US Amateur HF Frequency Privileges (kHz)";
            ClientSize = new Size(1140, 300);
            StartPosition = FormStartPosition.CenterScreen;
            // HideSelection is off so the current band stays highlighted when the list does not
            // have focus.
            ListView list = new ListView { Name = "lvPrivileges", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true, HideSelection = false };
            list.Columns.Add("Band (m)", 70);
            list.Columns.Add("Extra", 280);
            list.Columns.Add("Advanced", 260);
            list.Columns.Add("General", 260);
            list.Columns.Add("Technician / Novice", 260);
            // Each of the ten rows keeps its five columns in the order of the headers above.
            for (int i = 0; i < Privileges.GetLength(0); i++)
            {
                ListViewItem item = new ListViewItem(new[] { Privileges[i, 0], Privileges[i, 1], Privileges[i, 2], Privileges[i, 3], Privileges[i, 4] });
                // This is an exact string comparison, so the band must be held as the bare metre
                // number, such as "40"; if no row matches, none is selected.
                item.Selected = Privileges[i, 0] == Variables.currentBand;
                list.Items.Add(item);
            }
            Label note = new Label { Dock = DockStyle.Bottom, Height = 36, Text = "Sweepstakes bands: 160, 80, 40, 20, 15 and 10 m.  Technician and Novice HF segments are limited to 200 W; 60 m to 100 W ERP.  Check the current FCC rules before operating." };
            // Adding the Fill list before the bottom note means the note is docked first and the
            // list fills only the space left over; in the other order the list would run under the
            // note.
            Controls.Add(list);
            Controls.Add(note);
        }
    }
}
