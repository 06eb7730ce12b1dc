using System.Windows.Forms;

namespace ZalleDor
{
    public class frmEditContestSpecific : Form
    {
        public frmEditContestSpecific(int primaryKey)
        {
        }
    }
}
