using System.Windows.Forms;

namespace ZalleDor
{
    public class frmGraph : Form
    {
        public frmGraph()
        {
        }
    }
}
