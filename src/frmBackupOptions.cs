using System.Windows.Forms;

namespace ZalleDor
{
    public class frmBackupOptions : Form
    {
        public frmBackupOptions()
        {
        }
    }
}
