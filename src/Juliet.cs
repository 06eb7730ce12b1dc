using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Ask Juliet: opens the chatbot's web page, as the other help links do.
    /// </summary>
    public class Juliet
    {
        public const string Address = "http://www.logsoftware.example/juliet";

        public Juliet(Form owner)
        {
            try
            {
                Process.Start(new ProcessStartInfo(Address));
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, ex.Message + "\r\n\r\nJuliet is at " + Address, "Unable to Retrieve Web Page", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
