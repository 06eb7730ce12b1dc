using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Registration: shows the registration status and the 30-contact limit and takes a call
    /// and a password. There is no registration service here to confirm a password, so every
    /// attempt is refused and the status stays as it is.
    /// </summary>
    public class frmSplash : Form
    {
        private readonly TextBox call = new TextBox { Name = "txtRegistrationCall", Location = new Point(130, 122), Width = 200, CharacterCasing = CharacterCasing.Upper };
        private readonly TextBox password = new TextBox { Name = "txtRegistrationPassword", Location = new Point(130, 152), Width = 200, UseSystemPasswordChar = true };
        private readonly Label result = new Label { Name = "lblRegistrationResult", Location = new Point(12, 184), Size = new Size(456, 52), ForeColor = Color.DarkRed };

        public frmSplash()
        {
            Name = "frmSplash";
            Text = "Registration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 280);
            bool registered = Variables.userPasswordStatus == "3.3";
            Label status = new Label
            {
                Name = "lblRegistrationStatus",
                Location = new Point(12, 12),
                Size = new Size(456, 100),
                Text = Constants.FullTitle + "\r\n\r\n" + (registered ? "Registered to " + Variables.RegistrationCall + "." :
                    "Unregistered.  An unregistered copy logs at most 30 contacts; to log more, enter the call you registered and the password you received for it.")
            };
            Button register = new Button { Name = "btnRegister", Text = "Register", Location = new Point(262, 242), Width = 100 };
            Button close = new Button { Name = "btnClose", Text = "Close", Location = new Point(368, 242), Width = 100, DialogResult = DialogResult.Cancel };
            register.Click += (s, e) => TryRegister();
            Controls.AddRange(new Control[] { status, new Label { Text = "Call:", Location = new Point(12, 125), AutoSize = true }, call,
                new Label { Text = "Password:", Location = new Point(12, 155), AutoSize = true }, password, result, register, close });
            AcceptButton = register;
            CancelButton = close;
            call.Text = Variables.RegistrationCall;
        }

        /// <summary>
        /// A password could only be confirmed by the registration service, which this copy
        /// cannot reach, so the attempt is refused and the status is left unregistered.
        /// </summary>
        private void TryRegister()
        {
            if (call.Text.Trim().Length == 0 || password.Text.Trim().Length == 0)
                result.Text = "Please enter both your call and your password.";
            else
                result.Text = "The password for " + call.Text.Trim() + " could not be confirmed: no registration service is available to this copy.  It stays unregistered, limited to 30 contacts.";
            password.Text = "";
            password.Focus();
        }
    }
}
