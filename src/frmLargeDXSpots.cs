using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// View > Large DX Spots Form: the spot list in large print in a window of its own; clicking
    /// a spot takes it as the main form's spot list would.
    /// </summary>
    public class frmLargeDXSpots : Form
    {
        private readonly ListView lvSpots = new ListView { Name = "lvSpots", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly Timer refresh = new Timer { Interval = 1000 };
        private int shownVersion = -1;

        public frmLargeDXSpots(Action<DXSpot> take)
        {
            Name = "frmLargeDXSpots";
            Text = "DX Spots";
            ClientSize = new Size(1000, 500);
            lvSpots.Font = new Font(FontFamily.GenericSansSerif, 16);
            foreach (string column in new[] { "Call", "Frequency", "Section", "Status", "Comments", "Time", "Spotter" })
                lvSpots.Columns.Add(column, column == "Comments" ? 300 : 120);
            lvSpots.Click += (s, e) =>
            {
                if (lvSpots.SelectedItems.Count > 0)
                    take((DXSpot)lvSpots.SelectedItems[0].Tag);
            };
            Controls.Add(lvSpots);
            refresh.Tick += (s, e) => ListSpots();
            Load += (s, e) =>
            {
                ListSpots();
                refresh.Start();
            };
            FormClosed += (s, e) => refresh.Dispose();
        }

        private void ListSpots()
        {
            if (shownVersion == DXFiltering.Version)
                return;
            shownVersion = DXFiltering.Version;
            lvSpots.BeginUpdate();
            lvSpots.Items.Clear();
            lock (DXFiltering.Spots)
            {
                foreach (DXSpot s in DXFiltering.Spots)
                    lvSpots.Items.Add(new ListViewItem(new[] { s.Call, s.Frequency.ToString("N4"), s.Section, DXFiltering.Status(s.Call), s.Comment, s.Time, s.Spotter }) { Tag = s });
            }
            lvSpots.EndUpdate();
        }
    }
}
