using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Settings > Voice Navigation: off, the call prompt only, or a prompt for every field. It lists the
    /// prompt files the entry boxes play (Call.wav, Check.wav …, named after the box without "txtEntry")
    /// and whether each is in the shared folder.
    /// </summary>
    public class frmVoiceNavigation : Form
    {
        private readonly RadioButton[] choices =
        {
            new RadioButton { Name = "rbVoiceOff", Text = "Off", Location = new Point(12, 12), Width = 400 },
            new RadioButton { Name = "rbVoiceCallOnly", Text = "Call prompt only", Location = new Point(12, 36), Width = 400 },
            new RadioButton { Name = "rbVoiceEveryField", Text = "A prompt for every field", Location = new Point(12, 60), Width = 400 },
        };
        private readonly ListBox lstPromptFiles = new ListBox { Name = "lstPromptFiles", Location = new Point(12, 118), Size = new Size(420, 200), IntegralHeight = false };

        public frmVoiceNavigation()
        {
            Text = "Voice Navigation";
            ClientSize = new Size(444, 364);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            Label folder = new Label { Name = "lblPromptFolder", Text = "Prompt files (.wav) in " + MainWorker.userPathShared + ":", Location = new Point(12, 90), Size = new Size(420, 26) };
            Button ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(276, 328), Width = 75 };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(357, 328), Width = 75 };
            Controls.AddRange(choices);
            Controls.AddRange(new Control[] { folder, lstPromptFiles, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            choices[Math.Max(0, Math.Min(2, Variables.VoiceNavigationEnabled))].Checked = true;
            foreach (string prompt in PromptNames())
            {
                bool present = ApplicationPath.FileExists(MainWorker.userPathShared + @"\" + prompt + ".wav");
                lstPromptFiles.Items.Add(prompt + ".wav" + (present ? "   present" : "   missing"));
            }
            ok.Click += btnOK_Click;
        }

        /// <summary>
        /// The prompts of the main form's visible entry boxes, top row first; Call leads, as it is the one
        /// prompt the call-only choice plays.
        /// </summary>
        private static IEnumerable<string> PromptNames()
        {
            Form1 main = Application.OpenForms.OfType<Form1>().FirstOrDefault();
            IEnumerable<string> boxes = main == null ? new string[0] : main.Controls.OfType<TextBox>()
                .Where(t => t.Name.StartsWith("txtEntry") && t.Visible).OrderBy(t => t.Top).ThenBy(t => t.Left).Select(t => t.Name.Substring(8));
            return new[] { "Call" }.Concat(boxes.Where(n => n != "Call"));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Variables.VoiceNavigationEnabled = Array.FindIndex(choices, c => c.Checked);
            MainWorker.SaveSettings();
            DialogResult = DialogResult.OK;
        }
    }
}
