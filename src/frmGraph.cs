using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Contacts an hour (UTC) drawn as bars, from the log's first hour to its last.
    /// </summary>
    public class frmGraph : Form
    {
        // The contacts of each hour, hours without contacts included; at most the last MaxHours.
        public readonly SortedDictionary<DateTime, int> HourCounts = new SortedDictionary<DateTime, int>();
        private const int MaxHours = 48;

        public frmGraph()
        {
            Name = "frmGraph";
            Text = "Contacts per Hour (UTC)";
            ClientSize = new Size(900, 420);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
            CountHours();
            Text += "  -  " + HourCounts.Values.Sum() + " contacts";
        }

        private void CountHours()
        {
            List<DateTime> hours = new List<DateTime>();
            lock (QSOList.QSOlist)
            {
                foreach (VariablesQSORecord r in QSOList.QSOlist)
                {
                    DateTime when;
                    if (DateTime.TryParseExact(r.fldDateStr + " " + r.fldTimeOnStr, new[] { "yyyy/MM/dd HH:mm", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd HHmm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                        hours.Add(when.Date.AddHours(when.Hour));
                }
            }
            if (hours.Count == 0)
                return;
            DateTime last = hours.Max();
            DateTime first = hours.Min() < last.AddHours(1 - MaxHours) ? last.AddHours(1 - MaxHours) : hours.Min();
            for (DateTime h = first; h <= last; h = h.AddHours(1))
                HourCounts[h] = hours.Count(x => x == h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle area = new Rectangle(50, 20, ClientSize.Width - 70, ClientSize.Height - 70);
            g.DrawLine(Pens.Black, area.Left, area.Top, area.Left, area.Bottom);
            g.DrawLine(Pens.Black, area.Left, area.Bottom, area.Right, area.Bottom);
            if (HourCounts.Count == 0)
            {
                g.DrawString("No contacts logged yet.", Font, Brushes.Black, area.Left + 10, area.Top + 10);
                return;
            }
            int most = Math.Max(1, HourCounts.Values.Max());
            float width = (float)area.Width / HourCounts.Count;
            g.DrawString(most.ToString(), Font, Brushes.Black, 5, area.Top);
            g.DrawString("0", Font, Brushes.Black, 5, area.Bottom - Font.Height);
            int i = 0;
            foreach (KeyValuePair<DateTime, int> hour in HourCounts)
            {
                float height = (float)area.Height * hour.Value / most;
                float x = area.Left + i * width;
                g.FillRectangle(Brushes.SteelBlue, x + width * 0.1f, area.Bottom - height, width * 0.8f, height);
                if (hour.Value > 0 && width > 18)
                    g.DrawString(hour.Value.ToString(), Font, Brushes.Black, x + 2, area.Bottom - height - Font.Height);
                // Hour labels thin out so they never overlap.
                if (i % Math.Max(1, (int)Math.Ceiling(40 / width)) == 0)
                    g.DrawString(hour.Key.ToString("HH", CultureInfo.InvariantCulture) + "z", Font, Brushes.Black, x, area.Bottom + 4);
                i++;
            }
            g.DrawString(HourCounts.Keys.First().ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + " to " + HourCounts.Keys.Last().ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), Font, Brushes.Black, area.Left, area.Bottom + 24);
        }
    }
}
