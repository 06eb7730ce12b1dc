using System.Windows.Forms;

namespace ZalleDor
{
    public class frmSplash : Form
    {
        public frmSplash()
        {
        }
    }
}
