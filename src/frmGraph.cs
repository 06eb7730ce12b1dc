/*
 * Builds an hour-by-hour count of logged contacts once, in the constructor, and draws it as a bar
 * chart on every paint. The constructor parses each record's date and time, cuts it down to the
 * hour, and fills HourCounts for every hour from the later of the first contact and 47 hours
 * before the last, up to the last one. The chart therefore spans at most 48 hours and shows empty
 * hours as zero. OnPaint scales the bars to the busiest hour and thins the time labels to fit the
 * width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Contacts an hour (UTC) drawn as bars, over the log's last 48 hours at most.
    /// </summary>
    public class frmGraph : Form
    {
        // The contacts of each hour from the first to the last, empty hours included.
        public readonly SortedDictionary<DateTime, int> HourCounts = new SortedDictionary<DateTime, int>();

        public frmGraph()
        {
            Name = "frmGraph";
            ClientSize = new Size(900, 420);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            // Bar widths depend on the client width, so ResizeRedraw repaints the whole chart on a
            // resize; double buffering stops flicker.
            DoubleBuffered = ResizeRedraw = true;
            List<DateTime> hours = new List<DateTime>();
            DateTime when;
            // The log is locked while it is read; records whose date and time do not parse as
            // yyyy/MM/dd HH:mm are skipped.
            lock (QSOList.QSOlist)
                foreach (VariablesQSORecord r in QSOList.QSOlist)
                    if (DateTime.TryParseExact(r.fldDateStr + " " + r.fldTimeOnStr, "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                        hours.Add(when.Date.AddHours(when.Hour));
            // With no parsed contacts the loop does not run and Min and Max are never called, as
            // they throw on an empty list. Example: hours from 01:00 on day 1 to 03:00 on day 3;
            // 03:00 less 47 h is 04:00 on day 1, which is later than 01:00, so the range runs from
            // 04:00 on day 1 to 03:00 on day 3, which is 48 hours.
            for (DateTime h = hours.Count == 0 ? DateTime.MaxValue : new[] { hours.Min(), hours.Max().AddHours(-47) }.Max(); hours.Count > 0 && h <= hours.Max(); h = h.AddHours(1))
                HourCounts[h] = hours.Count(x => x == h);
            // The total covers only the hours in the window, so contacts more than 47 hours before
            // the last one are left out of it.
            Text = "Contacts per Hour (UTC)  -  " + HourCounts.Values.Sum() + " contacts";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // The plot area leaves 50 pixels at the left for the scale value, 20 at the right and
            // top, and 40 below for the hour labels.
            Rectangle area = new Rectangle(50, 20, ClientSize.Width - 70, ClientSize.Height - 60);
            g.DrawLines(Pens.Black, new[] { new Point(area.Left, area.Top), new Point(area.Left, area.Bottom), new Point(area.Right, area.Bottom) });
            if (HourCounts.Count == 0)
            {
                g.DrawString("No contacts logged yet.", Font, Brushes.Black, area.Left + 10, area.Top + 10);
                return;
            }
            int most = HourCounts.Values.Max(), i = 0;
            // Example: 48 hours on a 900-pixel-wide window give an 830-pixel plot and slots of
            // about 17.3 pixels, too narrow for counts above the bars; 50 / 17.3 rounds up to 3,
            // so an hour label is drawn in every third slot.
            float width = (float)area.Width / HourCounts.Count;
            // The busiest hour's count, at the top left, is the only mark on the scale.
            g.DrawString(most.ToString(), Font, Brushes.Black, 5, area.Top);
            foreach (KeyValuePair<DateTime, int> hour in HourCounts)
            {
                // Height is the hour's share of the busiest hour times the plot height; an hour
                // with half the maximum gets half the height.
                float height = (float)area.Height * hour.Value / Math.Max(1, most), x = area.Left + i * width;
                // Each bar takes the middle 80% of its slot, which leaves a 10% gap on each side.
                g.FillRectangle(Brushes.SteelBlue, x + width * 0.1f, area.Bottom - height, width * 0.8f, height);
                if (hour.Value > 0 && width > 18)
                    g.DrawString(hour.Value.ToString(), Font, Brushes.Black, x + 2, area.Bottom - height - Font.Height);
                // Hour labels thin out so they never overlap.
                if (i++ % Math.Max(1, (int)Math.Ceiling(50 / width)) == 0)
                    g.DrawString(hour.Key.ToString("dd HH", CultureInfo.InvariantCulture) + "z", Font, Brushes.Black, x, area.Bottom + 4);
            }
        }
    }
}
