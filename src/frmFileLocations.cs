using System.Windows.Forms;

namespace ZalleDor
{
    public class frmFileLocations : Form
    {
        public frmFileLocations()
        {
        }
    }
}
