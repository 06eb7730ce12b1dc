using System.Windows.Forms;

namespace ZalleDor
{
    public class ThirdPartyAcknowledgementsForm : Form
    {
        public ThirdPartyAcknowledgementsForm(Form owner)
        {
        }
    }
}
