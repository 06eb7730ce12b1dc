using System.Windows.Forms;

namespace ZalleDor
{
    public class frmSuperCPSettings : Form
    {
        public frmSuperCPSettings()
        {
        }
    }
}
