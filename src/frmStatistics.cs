using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Contacts by band and mode, by precedence, the sections worked and the points.
    /// </summary>
    public class frmStatistics : Form
    {
        public frmStatistics()
        {
            Name = "frmStatistics";
            Text = "Statistics";
            ClientSize = new Size(520, 480);
            StartPosition = FormStartPosition.CenterParent;
            TextBox text = new TextBox { Name = "txtStatistics", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 10) };
            Button close = new Button { Name = "btnClose", Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            Controls.Add(text);
            Controls.Add(close);
            CancelButton = close;
            text.Text = Report();
        }

        // A band's metres, for listing the longest band first; bands with no number go last.
        private static double Metres(string band)
        {
            double metres;
            return double.TryParse(band, NumberStyles.Float, CultureInfo.InvariantCulture, out metres) ? metres : -1;
        }

        private static string Report()
        {
            VariablesQSORecord[] log;
            lock (QSOList.QSOlist)
                log = QSOList.QSOlist.ToArray();
            string[] modes = { "CW", "PH", "DIG" };
            StringBuilder s = new StringBuilder();
            s.AppendLine(string.Format("{0,-8}{1,7}{2,7}{3,7}{4,8}", "Band", "CW", "PH", "DIG", "Total"));
            foreach (var band in log.GroupBy(r => r.fldBand).OrderByDescending(g => Metres(g.Key)))
                s.AppendLine(string.Format("{0,-8}{1,7}{2,7}{3,7}{4,8}", band.Key, band.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "CW"),
                    band.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "PH"), band.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "DIG"), band.Count()));
            s.AppendLine(string.Format("{0,-8}{1,7}{2,7}{3,7}{4,8}", "Total", log.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "CW"),
                log.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "PH"), log.Count(r => RigInterface.PH_CWorDig(r.fldMode) == "DIG"), log.Length));
            s.AppendLine();
            s.AppendLine("By precedence: " + string.Join("  ", log.GroupBy(r => r.fldPrecedence).OrderBy(g => g.Key).Select(g => (g.Key.Length > 0 ? g.Key : "?") + " " + g.Count())));
            int sections = OtherMultiplierLists.OtherMultipliers160.Count;
            s.AppendLine("Sections worked: " + sections + " of " + MainWorker.SectionCounter);
            s.AppendLine("Sections needed: " + MainWorker.GetSectionsRemainingList());
            s.AppendLine();
            // Every contact is worth 2 points; the points times the sections make the score.
            s.AppendLine("QSO points: " + log.Length + " x 2 = " + log.Length * 2);
            s.AppendLine("Score: " + log.Length * 2 + " x " + sections + " = " + (log.Length * 2 * sections).ToString("N0"));
            return s.ToString();
        }
    }
}
