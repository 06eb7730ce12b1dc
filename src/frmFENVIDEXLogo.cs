/*
 * A borderless splash window that paints an emblem, shows the title and version, and loads the
 * country list while it is on screen. The close timer starts in the Shown handler, before the
 * load, so the display time counts from the first showing. Refresh forces the labels and emblem to
 * paint at once, ahead of the load call, rather than when the message loop next gets to it. A
 * timer tick or a click closes the form, and FormClosed disposes the timer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The start-up logo: the program's name and version by a placeholder emblem, shown while
    /// the country file loads. It closes itself after DisplayMilliseconds, or at a click.
    /// </summary>
    public class frmFENVIDEXLogo : Form
    {
        /// <summary>
        /// Public and static so it can be set before the form is built; the constructor reads it
        /// once.
        /// </summary>
        public static int DisplayMilliseconds = 2000;

        public frmFENVIDEXLogo()
        {
            Name = "frmFENVIDEXLogo";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 240);
            BackColor = Color.FromArgb(0, 64, 96);
            ShowInTaskbar = false;
            Controls.Add(new Label { Name = "lblLogoTitle", Text = "FENVIDEX's\r\nARRL November Sweepstakes\r\nContest Log", ForeColor = Color.White, Font = new Font(FontFamily.GenericSansSerif, 15, FontStyle.Bold), Location = new Point(200, 40), Size = new Size(310, 100) });
            Controls.Add(new Label { Name = "lblLogoVersion", Text = "Version " + Constants.ProgramVersion, ForeColor = Color.FromArgb(0, 192, 192), Font = new Font(FontFamily.GenericSansSerif, 12), Location = new Point(200, 150), Size = new Size(300, 30) });
            // A Windows Forms Timer refuses an interval of zero or less, so values below 1 become
            // 1 ms.
            Timer closeTimer = new Timer { Interval = System.Math.Max(1, DisplayMilliseconds) };
            closeTimer.Tick += (s, e) => Close();
            Shown += (s, e) =>
            {
                closeTimer.Start();
                Refresh();
                CountryList.EnsureLoaded();
            };
            Click += (s, e) => Close();
            FormClosed += (s, e) => closeTimer.Dispose();
        }

        // The emblem is a placeholder: a ring round a lightning zigzag.
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen ring = new Pen(Color.FromArgb(0, 192, 192), 8))
            using (Pen bolt = new Pen(Color.White, 6))
            {
                // The ring is a 140-pixel circle centred at (100, 120), and every point of the
                // zigzag lies inside it.
                e.Graphics.DrawEllipse(ring, 30, 50, 140, 140);
                e.Graphics.DrawLines(bolt, new[] { new Point(110, 70), new Point(80, 125), new Point(115, 120), new Point(90, 172) });
            }
        }
    }
}
