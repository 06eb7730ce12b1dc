using System.Windows.Forms;

namespace ZalleDor
{
    public class frmStatistics : Form
    {
        public frmStatistics()
        {
        }
    }
}
