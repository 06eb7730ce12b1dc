using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The spots of the band in use, lowest frequency first; clicking one fills the main form's
    /// entry boxes and tunes the rig to it. Made with a take action it is the large DX spots
    /// window instead: every spot, newest first, a click handed to take.
    /// </summary>
    public class frmBandMap : Form
    {
        private readonly TextBox call, frequency, date, timeOn, band, mode, name, comments, state, county;
        private readonly Action<DXSpot> take;
        private readonly ListView lvBandMap = new ListView { Name = "lvBandMap", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly Timer refresh = new Timer { Interval = 1000 };
        private int shownVersion = -1;
        private string shownBand = "";

        public frmBandMap(TextBox call, TextBox frequency, TextBox date, TextBox timeOn, TextBox band, TextBox mode, TextBox name, TextBox comments, TextBox state, TextBox county) : this(null, 11, new Size(420, 600))
        {
            this.call = call; this.frequency = frequency; this.date = date; this.timeOn = timeOn; this.band = band;
            this.mode = mode; this.name = name; this.comments = comments; this.state = state; this.county = county;
        }

        public frmBandMap(Action<DXSpot> take) : this(take, 16, new Size(1000, 500))
        {
        }

        private frmBandMap(Action<DXSpot> take, float fontSize, Size size)
        {
            this.take = take;
            Name = take == null ? "frmBandMap" : "frmLargeDXSpots";
            ClientSize = size;
            lvBandMap.Font = new Font(FontFamily.GenericSansSerif, fontSize);
            foreach (string column in new[] { "Frequency", "Call", "Section", "Status", "Time", "Comments" })
                lvBandMap.Columns.Add(column, (int)(fontSize * (column == "Section" || column == "Time" ? 6 : column == "Comments" ? 20 : 8.5)));
            lvBandMap.Columns[0].TextAlign = HorizontalAlignment.Right;
            lvBandMap.Click += (s, e) => TakeSpot();
            lvBandMap.KeyPress += (s, e) =>
            {
                if (e.KeyChar == '\r')
                    TakeSpot();
            };
            Controls.Add(lvBandMap);
            refresh.Tick += (s, e) => ListSpots();
            Load += (s, e) =>
            {
                ListSpots();
                refresh.Start();
            };
            FormClosed += (s, e) => refresh.Dispose();
        }

        // The band of the entry box, or the current band when the box is empty.
        private string MapBand()
        {
            return take != null ? "" : band.TextLength > 0 ? band.Text : Variables.currentBand;
        }

        /// <summary>
        /// Lists the spots again, only when a spot came or the band changed.
        /// </summary>
        private void ListSpots()
        {
            if (shownVersion == DXFiltering.Version && shownBand == MapBand())
                return;
            shownVersion = DXFiltering.Version;
            shownBand = MapBand();
            Text = take != null ? "DX Spots" : "Band Map: " + shownBand + (shownBand == "Other" ? "" : " m");
            lvBandMap.BeginUpdate();
            lvBandMap.Items.Clear();
            lock (DXFiltering.Spots)
            {
                foreach (DXSpot s in take != null ? DXFiltering.Spots : DXFiltering.SpotsOnBand(shownBand))
                    lvBandMap.Items.Add(new ListViewItem(new[] { s.Frequency.ToString("N4"), s.Call, s.Section, DXFiltering.Status(s.Call), s.Time, s.Comment }) { Tag = s });
            }
            lvBandMap.EndUpdate();
        }

        /// <summary>
        /// A new contact with the spot: its call, frequency, band and mode go in, the boxes of
        /// the last contact are emptied, the rig is tuned and the main form finishes the entry.
        /// </summary>
        private void TakeSpot()
        {
            if (lvBandMap.SelectedItems.Count == 0)
                return;
            DXSpot s = (DXSpot)lvBandMap.SelectedItems[0].Tag;
            if (take != null)
            {
                take(s);
                return;
            }
            foreach (TextBox box in new[] { date, timeOn, name, comments, state, county })
                box.Text = "";
            Variables.currentBand = s.Band;
            Variables.currentMode = s.Mode;
            call.Text = s.Call;
            frequency.Text = s.Frequency.ToString("N5");
            band.Text = s.Band;
            mode.Text = s.Mode;
            if (RigInterface.PollingRig)
                RigInterface.ChangeFrequency(s.Frequency, true, false);
            DXFiltering.RaiseCompletedClicking();
            call.Focus();
        }
    }
}
