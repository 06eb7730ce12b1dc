using System.Windows.Forms;

namespace ZalleDor
{
    public class frmVoiceNavigation : Form
    {
        public frmVoiceNavigation()
        {
        }
    }
}
