using System.Windows.Forms;

namespace ZalleDor
{
    public class frmDXSpottingGraph2 : Form
    {
        public frmDXSpottingGraph2()
        {
        }
    }
}
