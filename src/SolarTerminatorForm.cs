using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The gray line: day, twilight and night over a blank placeholder world grid (longitude
    /// across, latitude up) from the sun's position at the current UTC time, redrawn each
    /// minute. Shows itself beside its owner.
    /// </summary>
    public class SolarTerminatorForm : Form
    {
        public DateTime DrawnAt { get; private set; }

        public SolarTerminatorForm(Form owner)
        {
            Name = "SolarTerminatorForm";
            ClientSize = new Size(720, 380);
            StartPosition = FormStartPosition.CenterScreen;
            DoubleBuffered = ResizeRedraw = true;
            Timer minute = new Timer { Interval = 60000, Enabled = true };
            minute.Tick += (s, e) => Invalidate();
            FormClosed += (s, e) => minute.Dispose();
            Show(owner);
        }

        /// <summary>
        /// Where the sun is overhead (NOAA's approximations of declination and the equation of time).
        /// </summary>
        public static PointF SubsolarPoint(DateTime utc)
        {
            double g = 2 * Math.PI / 365 * (utc.DayOfYear - 1 + (utc.TimeOfDay.TotalHours - 12) / 24);
            double minutes = 229.18 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g) - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
            double declination = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g) - 0.006758 * Math.Cos(2 * g) + 0.000907 * Math.Sin(2 * g) - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
            return new PointF((float)((-15 * (utc.TimeOfDay.TotalHours - 12 + minutes / 60) + 540) % 360 - 180), (float)(declination * 180 / Math.PI));
        }

        /// <summary>
        /// The sun's height above the horizon in degrees: below 0 is night, 0 to -6 twilight.
        /// </summary>
        public static double SunElevation(double latitude, double longitude, DateTime utc)
        {
            PointF sun = SubsolarPoint(utc);
            double rad = Math.PI / 180;
            double cosZenith = Math.Sin(latitude * rad) * Math.Sin(sun.Y * rad) + Math.Cos(latitude * rad) * Math.Cos(sun.Y * rad) * Math.Cos((longitude - sun.X) * rad);
            return Math.Asin(Math.Max(-1, Math.Min(1, cosZenith))) / rad;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawnAt = DateTime.UtcNow;
            Text = "Gray Line Map  -  " + DrawnAt.ToString("yyyy/MM/dd HH:mm") + " UTC";
            Graphics g = e.Graphics;
            float w = ClientSize.Width, h = ClientSize.Height;
            Func<double, float> x = lon => (float)((lon + 180) / 360 * w), y = lat => (float)((90 - lat) / 180 * h);
            // The placeholder world: sea blue with a grid, the equator darker.
            g.Clear(Color.FromArgb(200, 225, 245));
            for (int d = -180; d <= 180; d += 30)
            {
                g.DrawLine(Pens.LightSteelBlue, x(d), 0, x(d), h);
                g.DrawLine(d == 0 ? Pens.SteelBlue : Pens.LightSteelBlue, 0, y(d / 2), w, y(d / 2));
            }
            using (Brush night = new SolidBrush(Color.FromArgb(140, 0, 0, 40)), twilight = new SolidBrush(Color.FromArgb(70, 0, 0, 40)))
            {
                for (float px = 0; px < w; px += 4)
                    for (float py = 0; py < h; py += 4)
                    {
                        double elevation = SunElevation(90 - (py + 2) / h * 180, (px + 2) / w * 360 - 180, DrawnAt);
                        if (elevation < 0)
                            g.FillRectangle(elevation < -6 ? night : twilight, px, py, 4, 4);
                    }
            }
            PointF sun = SubsolarPoint(DrawnAt);
            g.FillEllipse(Brushes.Gold, x(sun.X) - 8, y(sun.Y) - 8, 16, 16);
            CountryEntity home = CountryList.Lookup(Variables.userCall);
            if (home != null)
            {
                g.FillEllipse(Brushes.Red, x(home.Longitude) - 4, y(home.Latitude) - 4, 8, 8);
                g.DrawString(Variables.userCall, Font, Brushes.Red, x(home.Longitude) + 6, y(home.Latitude) - 6);
            }
        }
    }
}
