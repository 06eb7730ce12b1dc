using System.Windows.Forms;

namespace ZalleDor
{
    public class Juliet : object
    {
        public Juliet(Form owner)
        {
        }
    }
}
