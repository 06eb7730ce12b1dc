using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The ARRL and RAC sections over a blank placeholder map, in the call-area columns of the
    /// main board; worked ones in the worked colour, needed ones in the remaining colour.
    /// </summary>
    public class frmSectionMap : Form
    {
        public frmSectionMap()
        {
            Name = "frmSectionMap";
            Text = "Section Map";
            ClientSize = new Size(760, 460);
            StartPosition = FormStartPosition.CenterScreen;
            Panel map = new Panel { Name = "pnlMap", Dock = DockStyle.Fill, BackColor = Color.FromArgb(232, 240, 248) };
            // The placeholder art: an empty frame where the map picture would be.
            map.Paint += (s, e) =>
            {
                e.Graphics.DrawRectangle(Pens.SteelBlue, 6, 6, map.Width - 13, map.Height - 13);
                e.Graphics.DrawString("ARRL / RAC Sections", new Font(Font.FontFamily, 14, FontStyle.Bold), Brushes.SteelBlue, 14, 12);
            };
            // The board's sections come column by column; a new Left starts a new call area.
            List<List<int>> areas = new List<List<int>>();
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                if (i == 0 || MainWorker.lblSecCtl[i].Left != MainWorker.lblSecCtl[i - 1].Left)
                    areas.Add(new List<int>());
                areas[areas.Count - 1].Add(i);
            }
            int worked = 0;
            for (int a = 0; a < areas.Count; a++)
            {
                for (int row = 0; row < areas[a].Count; row++)
                {
                    string section = MainWorker.lblSecAbbr[areas[a][row]];
                    bool done = OtherMultiplierLists.OtherMultipliers160.Contains(section);
                    worked += done ? 1 : 0;
                    map.Controls.Add(new Label
                    {
                        Name = "lblMap" + section,
                        Text = section,
                        Location = new Point(14 + a * 67, 48 + row * 26),
                        Size = new Size(62, 24),
                        TextAlign = ContentAlignment.MiddleCenter,
                        BorderStyle = BorderStyle.FixedSingle,
                        Font = new Font(Font.FontFamily, 10, FontStyle.Bold),
                        BackColor = Color.White,
                        ForeColor = done ? Variables.MultiplierColorWorked : Variables.MultiplierColorRemaining,
                    });
                }
            }
            Label summary = new Label { Name = "lblMapSummary", Dock = DockStyle.Bottom, Height = 28, TextAlign = ContentAlignment.MiddleCenter,
                Text = "Worked: " + worked + "    Needed: " + (MainWorker.SectionCounter - worked) };
            Controls.Add(map);
            Controls.Add(summary);
        }
    }
}
