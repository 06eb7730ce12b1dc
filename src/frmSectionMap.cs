using System.Windows.Forms;

namespace ZalleDor
{
    public class frmSectionMap : Form
    {
        public frmSectionMap()
        {
        }
    }
}
