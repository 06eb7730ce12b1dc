using System.Drawing;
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
            // The placeholder art: an empty frame where the map picture would be.
            Panel map = new Panel { Name = "pnlMap", Dock = DockStyle.Fill, BackColor = Color.FromArgb(232, 240, 248) };
            map.Paint += (s, e) => e.Graphics.DrawRectangle(Pens.SteelBlue, 6, 6, map.Width - 13, map.Height - 13);
            int worked = 0, column = -1, row = 0;
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                // The board lists its sections column by column; a new Left is a new call area.
                if (i == 0 || MainWorker.lblSecCtl[i].Left != MainWorker.lblSecCtl[i - 1].Left)
                {
                    column++;
                    row = 0;
                }
                string section = MainWorker.lblSecAbbr[i];
                bool done = OtherMultiplierLists.OtherMultipliers160.Contains(section);
                worked += done ? 1 : 0;
                map.Controls.Add(new Label { Name = "lblMap" + section, Text = section, Location = new Point(14 + column * 67, 20 + row++ * 26), Size = new Size(62, 24), TextAlign = ContentAlignment.MiddleCenter,
                    BorderStyle = BorderStyle.FixedSingle, Font = new Font(Font.FontFamily, 10, FontStyle.Bold), BackColor = Color.White, ForeColor = done ? Variables.MultiplierColorWorked : Variables.MultiplierColorRemaining });
            }
            Controls.Add(map);
            Controls.Add(new Label { Name = "lblMapSummary", Dock = DockStyle.Bottom, Height = 28, TextAlign = ContentAlignment.MiddleCenter, Text = "Worked: " + worked + "    Needed: " + (MainWorker.SectionCounter - worked) });
        }
    }
}
