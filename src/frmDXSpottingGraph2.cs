/*
 * Counts the DX spots per band every two seconds and draws one bar per band, scaled to the busiest
 * band. Count rebuilds the totals from DXFiltering.Spots under its lock and asks for a repaint.
 * OnPaint draws from those totals, and resizing the form repaints it too.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// View > DX Spots Summary Graph: a bar of the spots heard on each contest band.
    /// </summary>
    public class frmDXSpottingGraph2 : Form
    {
        /// <summary>
        /// Other is last, so its index, Bands.Length - 1, takes every spot on an unlisted band.
        /// </summary>
        public static readonly string[] Bands = { "160", "80", "40", "20", "15", "10", "Other" };
        private readonly int[] counts = new int[Bands.Length];
        private readonly Timer refresh = new Timer { Interval = 2000 };

        public frmDXSpottingGraph2()
        {
            Name = "frmDXSpottingGraph2";
            ClientSize = new Size(560, 360);
            DoubleBuffered = true;
            BackColor = Color.White;
            Count();
            refresh.Tick += (s, e) => Count();
            refresh.Start();
            Resize += (s, e) => Invalidate();
            FormClosed += (s, e) => refresh.Dispose();
        }

        /// <summary>
        /// Counts the spots per band; a band outside the contest bands counts as Other.
        /// </summary>
        private void Count()
        {
            // The totals are rebuilt from zero on each tick, so spots that leave the list drop out
            // of the bars.
            Array.Clear(counts, 0, counts.Length);
            lock (DXFiltering.Spots)
            {
                foreach (DXSpot s in DXFiltering.Spots)
                {
                    int i = Array.IndexOf(Bands, s.Band);
                    counts[i < 0 ? Bands.Length - 1 : i]++;
                }
            }
            Text = "DX Spots Summary: " + DXFiltering.Spots.Count + " spots";
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // At least 1, so an empty spot list draws no bars instead of dividing by zero.
            int max = Math.Max(1, counts.Max());
            int width = ClientSize.Width / Bands.Length, height = ClientSize.Height - 60;
            for (int i = 0; i < Bands.Length; i++)
            {
                // With a drawing height of 300 and counts of 5 and 20, the bars are 75 and 300
                // pixels tall, all on a baseline at 20 + height.
                int bar = height * counts[i] / max;
                Rectangle r = new Rectangle(i * width + 8, 20 + height - bar, width - 16, bar);
                e.Graphics.FillRectangle(Brushes.SteelBlue, r);
                e.Graphics.DrawString(counts[i].ToString(), Font, Brushes.Black, r.X, r.Y - 16);
                e.Graphics.DrawString(Bands[i] == "Other" ? "Other" : Bands[i] + " m", Font, Brushes.Black, r.X, ClientSize.Height - 30);
            }
        }
    }
}
