using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The spots of the band in use, lowest frequency first; clicking one fills the main form's
    /// entry boxes and tunes the rig to it.
    /// </summary>
    public class frmBandMap : Form
    {
        private readonly TextBox call, frequency, date, timeOn, band, mode, name, comments, state, county;
        private readonly ListView lvBandMap = new ListView { Name = "lvBandMap", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly Timer refresh = new Timer { Interval = 1000 };
        private int shownVersion = -1;
        private string shownBand = "";

        public frmBandMap(TextBox call, TextBox frequency, TextBox date, TextBox timeOn, TextBox band, TextBox mode, TextBox name, TextBox comments, TextBox state, TextBox county)
        {
            this.call = call; this.frequency = frequency; this.date = date; this.timeOn = timeOn; this.band = band;
            this.mode = mode; this.name = name; this.comments = comments; this.state = state; this.county = county;
            Name = "frmBandMap";
            ClientSize = new Size(420, 600);
            Font = new Font(Font.FontFamily, 11);
            foreach (string column in new[] { "Frequency", "Call", "Section", "Status", "Time" })
                lvBandMap.Columns.Add(column, column == "Section" || column == "Time" ? 70 : 95);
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
            return band.TextLength > 0 ? band.Text : Variables.currentBand;
        }

        /// <summary>
        /// Lists the band's spots again, only when a spot came or the band changed.
        /// </summary>
        private void ListSpots()
        {
            if (shownVersion == DXFiltering.Version && shownBand == MapBand())
                return;
            shownVersion = DXFiltering.Version;
            shownBand = MapBand();
            Text = "Band Map: " + shownBand + (shownBand == "Other" ? "" : " m");
            lvBandMap.BeginUpdate();
            lvBandMap.Items.Clear();
            foreach (DXSpot s in DXFiltering.SpotsOnBand(shownBand))
                lvBandMap.Items.Add(new ListViewItem(new[] { s.Frequency.ToString("N4"), s.Call, s.Section, DXFiltering.Status(s.Call), s.Time }) { Tag = s });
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
