using System.Windows.Forms;

namespace ZalleDor
{
    public class frmWebContestUploaderOther : Form
    {
        public frmWebContestUploaderOther()
        {
        }
    }
}
