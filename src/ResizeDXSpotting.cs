using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class ResizeDXSpotting
    {
        public static Form f;
        public static ListView c;

        /// <summary>
        /// With spotting enabled the spot list shows below the main list, which gives up the
        /// room; with it off the main list takes the room back.
        /// </summary>
        public static void ResizeForDXSpotting()
        {
            if (f == null || c == null)
                return;
            Control mainList = f.Controls.Find("listView1", true).FirstOrDefault();
            c.Visible = TelnetWorker.Enabled;
            if (mainList == null)
                return;
            mainList.Height = (TelnetWorker.Enabled ? c.Top - 6 : c.Bottom) - mainList.Top;
            if (c.Visible)
                c.BringToFront();
        }
    }
}
