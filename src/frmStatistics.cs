/*
 * Builds a read-only text report once, in the constructor, so its figures are those at the moment
 * of opening and do not follow later contacts. Report copies the shared contact list under its
 * lock and counts from that copy. For each band it splits the contacts into CW, PH and DIG by the
 * mode classifier and adds a total row. Then it adds a tally per precedence, the worked and needed
 * sections, the QSO points and the score.
 */
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Contacts by band and mode and by precedence, the sections worked and the points.
    /// </summary>
    public class frmStatistics : Form
    {
        public frmStatistics()
        {
            Name = "frmStatistics";
            Text = "Statistics";
            ClientSize = new Size(520, 480);
            StartPosition = FormStartPosition.CenterParent;
            Button close = new Button { Name = "btnClose", Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            Controls.Add(new TextBox { Name = "txtStatistics", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 10), Text = Report() });
            Controls.Add(close);
            CancelButton = close;
            ActiveControl = close;
        }

        private static string Report()
        {
            VariablesQSORecord[] log;
            // Copying inside the lock lets all the counting below run on a fixed array that
            // contacts added meanwhile cannot change.
            lock (QSOList.QSOlist)
                log = QSOList.QSOlist.ToArray();
            StringBuilder s = new StringBuilder(string.Format("{0,-8}{1,7}{2,7}{3,7}{4,8}\r\n", "Band", "CW", "PH", "DIG", "Total"));
            double metres;
            // Longest band first; a band that is not a number of metres goes last.
            var rows = log.GroupBy(r => r.fldBand).OrderByDescending(g => double.TryParse(g.Key, NumberStyles.Float, CultureInfo.InvariantCulture, out metres) ? metres : -1)
                .Select(g => new { Name = g.Key, Log = g.ToArray() }).Concat(new[] { new { Name = "Total", Log = log } });
            // A mode the classifier puts in none of the three classes still counts in the Total
            // column, so CW, PH and DIG may add up to less than it.
            foreach (var row in rows)
                s.AppendFormat("{0,-8}{1,7}{2,7}{3,7}{4,8}\r\n", row.Name, row.Log.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "CW"),
                    row.Log.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "PH"), row.Log.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "DIG"), row.Log.Length);
            // A blank precedence is shown as "?" and sorts first; for example, two A contacts and
            // one blank give "? 1  A 2".
            s.Append("\r\nBy precedence: " + string.Join("  ", log.GroupBy(r => r.fldPrecedence).OrderBy(g => g.Key).Select(g => (g.Key.Length > 0 ? g.Key : "?") + " " + g.Count())));
            // The same section count is the score multiplier; for example, 40 contacts and 30
            // sections give QSO points 40 x 2 = 80 and Score 80 x 30 = 2,400, with N0 adding the
            // current culture's group separator.
            int sections = OtherMultiplierLists.OtherMultipliers160.Count;
            s.Append("\r\nSections worked: " + sections + " of " + MainWorker.SectionCounter + "\r\nSections needed: " + MainWorker.GetSectionsRemainingList());
            // Every contact is worth 2 points; the points times the sections make the score.
            s.Append("\r\n\r\nQSO points: " + log.Length + " x 2 = " + log.Length * 2 + "\r\nScore: " + log.Length * 2 + " x " + sections + " = " + (log.Length * 2 * sections).ToString("N0"));
            return s.ToString();
        }
    }
}
