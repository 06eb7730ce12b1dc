/*
 * Copies the colour and font settings held in Variables onto the main form and its two lists, and
 * overwrites those settings with a light or a dark set. ColorContestConfigurable only reads the
 * settings, while the two reset methods only write them through SetTheme, which also saves them.
 * The form therefore shows a reset only once ColorContestConfigurable runs again.
 * VerifyResetMessage just asks the user to confirm; it changes no colours itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Paints the main form in the colours and fonts kept in Variables, and resets them to a
    /// light or a dark theme.
    /// </summary>
    public static class DarkMode
    {
        public static void ColorContestConfigurable(Form form, ListView mainList, ListView dxList, bool adjustFonts)
        {
            form.BackColor = Variables.FormColor;
            form.ForeColor = Variables.FormForeColor;
            // Only the form's direct children are visited, so controls inside panels or group
            // boxes keep their colours.
            foreach (Control c in form.Controls)
            {
                if (c is TextBox)
                {
                    c.BackColor = Variables.TextBoxBackColor;
                    c.ForeColor = Variables.TextBoxForeColor;
                }
                else if (c is Label && !c.Name.StartsWith("lblSec") && c.Name != "lblDialogue")
                {
                    c.BackColor = Variables.LabelBackColor;
                    c.ForeColor = Variables.LabelForeColor;
                }
            }
            foreach (ListView list in new[] { mainList, dxList })
            {
                list.BackColor = Variables.TextBoxBackColor;
                list.ForeColor = Variables.TextBoxForeColor;
            }
            // Colours are applied on every call, fonts only when adjustFonts is set.
            if (adjustFonts)
            {
                mainList.Font = Variables.MainListFont;
                dxList.Font = Variables.DXListFont;
            }
        }

        public static void ResetLightThemeColors()
        {
            SetTheme(SystemColors.Control, Color.Black, SystemColors.Control, Color.Black, Color.White, Color.Black, Color.LightYellow, Color.Blue, Color.Silver);
        }

        public static void ResetDarkThemeColors()
        {
            SetTheme(Color.FromArgb(32, 32, 32), Color.Gainsboro, Color.FromArgb(32, 32, 32), Color.Gainsboro, Color.FromArgb(48, 48, 48), Color.White, Color.FromArgb(70, 70, 40), Color.DeepSkyBlue, Color.DimGray);
        }

        /// <summary>
        /// The arguments follow the order of the Variables fields below, and the last two are the
        /// remaining and worked multiplier colours. Every reset saves the settings at once.
        /// </summary>
        private static void SetTheme(Color form, Color formFore, Color label, Color labelFore, Color textBox, Color textBoxFore, Color activeTextBox, Color remaining, Color worked)
        {
            Variables.FormColor = form;
            Variables.FormForeColor = formFore;
            Variables.LabelBackColor = label;
            Variables.LabelForeColor = labelFore;
            Variables.TextBoxBackColor = textBox;
            Variables.TextBoxForeColor = textBoxFore;
            Variables.ActiveTextBoxBackColor = activeTextBox;
            Variables.MultiplierColorRemaining = remaining;
            Variables.MultiplierColorWorked = worked;
            MainWorker.SaveSettings();
        }

        public static bool VerifyResetMessage(Label dialogue)
        {
            // Button2 is the default, so Enter answers No; any answer but Yes returns false and
            // leaves the label unchanged.
            if (MessageBox.Show("Are you sure that you want to reset all of your colors?", "Reset Colors?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return false;
            dialogue.Text = "Colors reset.";
            return true;
        }
    }
}
