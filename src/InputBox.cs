/*
 * Builds a fixed-size modal dialog from a prompt label, a text box seeded with value, and OK and
 * Cancel buttons, then returns the dialog's result. Enter and Esc press OK and Cancel through
 * AcceptButton and CancelButton.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Asks for one line of text. The value given is shown first; Cancel leaves it empty.
    /// </summary>
    public static class InputBox
    {
        public static DialogResult Display(string title, string prompt, ref string value)
        {
            using (Form form = new Form())
            {
                Label label = new Label { Text = prompt, Location = new Point(10, 10), Size = new Size(380, 60) };
                TextBox text = new TextBox { Name = "txtInput", Text = value, Location = new Point(10, 75), Width = 380 };
                Button ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(230, 105) };
                Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(315, 105) };
                form.Text = title;
                form.ClientSize = new Size(400, 140);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Controls.AddRange(new Control[] { label, text, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                DialogResult result = form.ShowDialog();
                // Any close other than OK, including the title bar's close box, also empties
                // value. The text box is read here, before the using block disposes the form.
                value = result == DialogResult.OK ? text.Text : "";
                return result;
            }
        }
    }
}
