/*
 * Builds a fixed-size registration dialog whose status text is chosen once, when the form is
 * constructed, from the stored password status and registration call. Register checks only that
 * both boxes hold non-blank text. It then writes a refusal or a prompt into the result label,
 * clears the password box and puts focus back there. Nothing is stored or changed. Close carries
 * DialogResult.Cancel, so it or Escape ends a modal showing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Registration: shows the status and the 30-contact limit and takes a call and a password.
    /// Only the registration service could confirm a password and there is none here, so every
    /// attempt is refused and the status stays as it is.
    /// </summary>
    public class frmSplash : Form
    {
        public frmSplash()
        {
            Name = "frmSplash";
            Text = "Registration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 280);
            // Only an exact match of the stored status string shows the registered line; any other
            // value, null included, gives the unregistered text with its 30-contact limit.
            string status = Variables.userPasswordStatus == "3.3" ? "Registered to " + Variables.RegistrationCall + "." :
                "Unregistered.  An unregistered copy logs at most 30 contacts; to log more, enter the call you registered and the password you received for it.";
            // The box opens holding the call already stored, upper-cased as the user types, so a
            // saved call need not be typed again.
            TextBox call = new TextBox { Name = "txtRegistrationCall", Location = new Point(100, 122), Width = 200, CharacterCasing = CharacterCasing.Upper, Text = Variables.RegistrationCall };
            TextBox password = new TextBox { Name = "txtRegistrationPassword", Location = new Point(100, 152), Width = 200, UseSystemPasswordChar = true };
            Label result = new Label { Name = "lblRegistrationResult", Location = new Point(12, 184), Size = new Size(456, 52), ForeColor = Color.DarkRed };
            Button register = new Button { Name = "btnRegister", Text = "Register", Location = new Point(262, 242), Width = 100 };
            Button close = new Button { Name = "btnClose", Text = "Close", Location = new Point(368, 242), Width = 100, DialogResult = DialogResult.Cancel };
            register.Click += (s, e) =>
            {
                // Trimming makes a box holding only spaces count as empty, which gives the "please
                // enter both" message instead of the refusal.
                bool given = call.Text.Trim().Length > 0 && password.Text.Trim().Length > 0;
                result.Text = !given ? "Please enter both your call and your password." : "The password for " + call.Text.Trim()
                    + " could not be confirmed: no registration service is available to this copy.  It stays unregistered, limited to 30 contacts.";
                // The password is cleared after every attempt, empty or not, so each retry needs
                // it typed again.
                password.Text = "";
                password.Focus();
            };
            Controls.AddRange(new Control[] { new Label { Name = "lblRegistrationStatus", Location = new Point(12, 12), Size = new Size(456, 100), Text = Constants.FullTitle + "\r\n\r\n" + status },
                new Label { Text = "Call:", Location = new Point(12, 125), AutoSize = true }, call, new Label { Text = "Password:", Location = new Point(12, 155), AutoSize = true }, password, result, register, close });
            // Enter in either box presses Register.
            AcceptButton = register;
            CancelButton = close;
        }
    }
}
