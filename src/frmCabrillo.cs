using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Asks the header of a Sweepstakes entry and writes the log as a Cabrillo 3.0 file.
    /// </summary>
    public class frmCabrillo : Form
    {
        // Kept between runs (MainWorker.SavedSettings).
        public static string Address = "", Club = "", Email = "";

        // HF band edges in kHz, for contacts logged without a frequency.
        private static readonly Dictionary<string, string> BandKHz = new Dictionary<string, string>
        {
            { "160", "1800" }, { "80", "3500" }, { "40", "7000" }, { "20", "14000" }, { "15", "21000" }, { "10", "28000" },
        };
        private int row;

        public frmCabrillo()
        {
            Text = "Write Cabrillo File";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 570);
            // The precedence sent gives the categories: Q QRP, A low power, B high power,
            // U unlimited (assisted), M multi-operator, S school.
            string precedence = Variables.userClass.ToUpper();
            AddBox("txtCall", "Call sign", Variables.userCall);
            AddBox("txtLocation", "Location (section)", Variables.userSection);
            AddChoice("cboOperator", "Category operator", precedence == "M" ? "MULTI-OP" : "SINGLE-OP", "SINGLE-OP", "MULTI-OP", "CHECKLOG");
            AddChoice("cboAssisted", "Category assisted", precedence == "U" || precedence == "M" ? "ASSISTED" : "NON-ASSISTED", "NON-ASSISTED", "ASSISTED");
            AddChoice("cboPower", "Category power", precedence == "Q" ? "QRP" : precedence == "A" ? "LOW" : "HIGH", "HIGH", "LOW", "QRP");
            AddChoice("cboStation", "Category station", precedence == "S" ? "SCHOOL" : "FIXED", "FIXED", "PORTABLE", "SCHOOL");
            AddChoice("cboTransmitter", "Category transmitter", "ONE", "ONE", "TWO", "UNLIMITED");
            AddBox("txtScore", "Claimed score", MainWorker.TotalQSOPoints.ToString("0", CultureInfo.InvariantCulture));
            AddBox("txtName", "Name", Variables.userName);
            AddBox("txtAddress", "Address", Address, 3);
            AddBox("txtClub", "Club", Club);
            AddBox("txtEmail", "Email", Email);
            AddBox("txtOperators", "Operators", Variables.userOperator.Length > 0 ? Variables.userOperator : Variables.userCall);
            AddBox("txtSoapbox", "Soapbox", "", 3);
            AddBox("txtFile", "File", MainWorker.userPathSettings + @"\" + (Variables.userCall.Length > 0 ? Variables.userCall.Replace('/', '-') : "Cabrillo") + ".log");
            Controls["txtFile"].Width = 270;
            Button browse = new Button { Text = "...", Location = new Point(435, Controls["txtFile"].Top - 1), Width = 40 };
            browse.Click += (s, e) =>
            {
                SaveFileDialog dialog = new SaveFileDialog { Filter = "Cabrillo files (*.log)|*.log|All files (*.*)|*.*", FileName = Controls["txtFile"].Text };
                if (dialog.ShowDialog() == DialogResult.OK)
                    Controls["txtFile"].Text = dialog.FileName;
            };
            Button write = new Button { Name = "btnWrite", Text = "&Write", Location = new Point(320, ClientSize.Height - 38) };
            Button cancel = new Button { Name = "btnCancel", Text = "&Cancel", Location = new Point(410, ClientSize.Height - 38), DialogResult = DialogResult.Cancel };
            write.Click += Write_Click;
            Controls.AddRange(new Control[] { browse, write, cancel });
            CancelButton = cancel;
        }

        private void AddCaption(string caption, int lines)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(12, 15 + row), AutoSize = true });
            row += 22 * lines + 6;
        }

        private void AddBox(string name, string caption, string text, int lines = 1)
        {
            Controls.Add(new TextBox { Name = name, Text = text, Location = new Point(160, 12 + row), Width = 315, Multiline = lines > 1, Height = 22 * lines, ScrollBars = lines > 1 ? ScrollBars.Vertical : ScrollBars.None });
            AddCaption(caption, lines);
        }

        private void AddChoice(string name, string caption, string chosen, params string[] choices)
        {
            ComboBox box = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(160, 12 + row), Width = 200 };
            box.Items.AddRange(choices);
            box.SelectedItem = chosen;
            Controls.Add(box);
            AddCaption(caption, 1);
        }

        private string Box(string name)
        {
            return Controls[name].Text.Trim();
        }

        private static IEnumerable<string> Lines(string text)
        {
            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.Length > 0);
        }

        /// <summary>
        /// One QSO: line after the Sweepstakes template: frequency in kHz, mode, date, time, then
        /// the exchange sent (call, serial, precedence, check, section) and the one received.
        /// </summary>
        private static string QSOLine(VariablesQSORecord r, string call)
        {
            double mhz;
            string khz;
            if (double.TryParse(r.fldFrequency, NumberStyles.Float, CultureInfo.CurrentCulture, out mhz) && mhz > 0)
                khz = Math.Round(mhz * 1000).ToString(CultureInfo.InvariantCulture);
            else if (!BandKHz.TryGetValue(r.fldBand, out khz))
                khz = r.fldBand;
            string mode = RigInterface.PH_CWorDig(r.fldMode);
            return string.Format(CultureInfo.InvariantCulture, "QSO: {0,5} {1,-2} {2} {3} {4,-10} {5,4} {6,-1} {7,-2} {8,-3} {9,-10} {10,4} {11,-1} {12,-2} {13}",
                khz, mode == "DIG" ? "DG" : mode.Length > 0 ? mode : r.fldMode, r.fldDateStr.Replace('/', '-'), r.fldTimeOnStr.Replace(":", ""),
                call, r.fldSerialNoS, Variables.userClass, Variables.userCheck, Variables.userSection,
                r.fldCall, r.fldSerialNoR, r.fldPrecedence, r.fldCheck, r.fldSection).TrimEnd();
        }

        private void Write_Click(object sender, EventArgs e)
        {
            bool phone = RigInterface.PH_CWorDig(Variables.ModeForThisContest) == "PH";
            StringBuilder log = new StringBuilder();
            log.AppendLine("START-OF-LOG: 3.0");
            log.AppendLine("CREATED-BY: " + Constants.FullTitle);
            log.AppendLine("CONTEST: " + (phone ? "ARRL-SS-SSB" : "ARRL-SS-CW"));
            log.AppendLine("CALLSIGN: " + Box("txtCall").ToUpper());
            log.AppendLine("LOCATION: " + Box("txtLocation").ToUpper());
            log.AppendLine("CATEGORY-OPERATOR: " + Box("cboOperator"));
            log.AppendLine("CATEGORY-ASSISTED: " + Box("cboAssisted"));
            log.AppendLine("CATEGORY-BAND: ALL");
            log.AppendLine("CATEGORY-MODE: " + (phone ? "SSB" : "CW"));
            log.AppendLine("CATEGORY-POWER: " + Box("cboPower"));
            log.AppendLine("CATEGORY-STATION: " + Box("cboStation"));
            log.AppendLine("CATEGORY-TRANSMITTER: " + Box("cboTransmitter"));
            log.AppendLine("CLAIMED-SCORE: " + Box("txtScore"));
            log.AppendLine("CLUB: " + Box("txtClub"));
            log.AppendLine("NAME: " + Box("txtName"));
            foreach (string line in Lines(Controls["txtAddress"].Text))
                log.AppendLine("ADDRESS: " + line);
            log.AppendLine("EMAIL: " + Box("txtEmail"));
            log.AppendLine("OPERATORS: " + Box("txtOperators").ToUpper());
            foreach (string line in Lines(Controls["txtSoapbox"].Text))
                log.AppendLine("SOAPBOX: " + line);
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldDateStr, fldTimeOnStr, fldPrimaryKey");
            foreach (VariablesQSORecord r in QSOListTemp.QSOlistTemp)
                log.AppendLine(QSOLine(r, Box("txtCall").ToUpper()));
            log.AppendLine("END-OF-LOG:");
            try
            {
                File.WriteAllText(Box("txtFile"), log.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n"), Encoding.ASCII);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n\r\nThe Cabrillo file could not be written.", "Write Cabrillo File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Address = Controls["txtAddress"].Text;
            Club = Box("txtClub");
            Email = Box("txtEmail");
            MainWorker.SaveSettings();
            MessageBox.Show("The Cabrillo file was written to:\r\n\r\n" + Box("txtFile") + "\r\n\r\n" + QSOListTemp.QSOlistTemp.Count + " contacts.", "Cabrillo File Written", MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
        }
    }
}
