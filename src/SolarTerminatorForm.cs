using System.Windows.Forms;

namespace ZalleDor
{
    public class SolarTerminatorForm : Form
    {
        public SolarTerminatorForm(Form owner)
        {
        }
    }
}
