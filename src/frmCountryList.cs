using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCountryList : Form
    {
        public frmCountryList()
        {
        }
    }
}
