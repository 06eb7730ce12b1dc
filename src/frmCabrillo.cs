/*
 * Builds a Cabrillo 3.0 entry for Sweepstakes from a dialog of header boxes and the log's
 * contacts. The constructor fills each box from the user's settings and precedence through Add,
 * which stacks the boxes down the form by advancing row. Write_Click writes a header line for each
 * box with an all-capitals name, then one QSO line per contact from QSOLine. It saves the name,
 * address, club and email back to the settings only after the file is written.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Asks the header of a Sweepstakes entry and writes the log as a Cabrillo 3.0 file. Each
    /// header box is named after its Cabrillo tag; a box of several lines gives several lines.
    /// </summary>
    public class frmCabrillo : Form
    {
        // Kept between runs (MainWorker.SavedSettings).
        public static string Address = "", Club = "", Email = "";
        /// <summary>
        /// The top of the next box. Add moves it down, and the buttons and the form height are
        /// placed from its final value.
        /// </summary>
        private int row = 12;

        public frmCabrillo()
        {
            Text = "Write Cabrillo File";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            // The precedence sent gives the categories: Q QRP, A low power, B high power,
            // U unlimited (assisted), M multi-operator, S school.
            string p = Variables.userClass.ToUpper();
            bool phone = RigInterface.PH_CWorDig(Variables.ModeForThisContest) == "PH";
            // Disabled, so the contest name shown cannot be edited; it is still written to the
            // header.
            Add("CONTEST", phone ? "ARRL-SS-SSB" : "ARRL-SS-CW", 1).Enabled = false;
            Add("CALLSIGN", Variables.userCall, 1);
            Add("LOCATION", Variables.userSection, 1);
            Add("CATEGORY-OPERATOR", p == "M" ? "MULTI-OP" : "SINGLE-OP", 1, "SINGLE-OP", "MULTI-OP", "CHECKLOG");
            Add("CATEGORY-ASSISTED", p == "U" || p == "M" ? "ASSISTED" : "NON-ASSISTED", 1, "NON-ASSISTED", "ASSISTED");
            Add("CATEGORY-BAND", "ALL", 1, "ALL");
            Add("CATEGORY-MODE", phone ? "SSB" : "CW", 1, "CW", "SSB");
            Add("CATEGORY-POWER", p == "Q" ? "QRP" : p == "A" ? "LOW" : "HIGH", 1, "HIGH", "LOW", "QRP");
            Add("CATEGORY-STATION", p == "S" ? "SCHOOL" : "FIXED", 1, "FIXED", "PORTABLE", "SCHOOL");
            Add("CATEGORY-TRANSMITTER", "ONE", 1, "ONE", "TWO", "UNLIMITED");
            Add("CLAIMED-SCORE", MainWorker.TotalQSOPoints.ToString("0", CultureInfo.InvariantCulture), 1);
            Add("CLUB", Club, 1);
            Add("NAME", Variables.userName, 1);
            Add("ADDRESS", Address, 3);
            Add("EMAIL", Email, 1);
            Add("OPERATORS", Variables.userOperator.Length > 0 ? Variables.userOperator : Variables.userCall, 1);
            Add("SOAPBOX", "", 3);
            // The file is named after the call with '/' turned into '-', so W1AW/4 gives
            // W1AW-4.log; with no call it is Cabrillo.log. Renaming the box txtFile lets
            // Write_Click find it, and its mixed-case name keeps it out of the header.
            Add("File", MainWorker.userPathSettings + @"\" + (Variables.userCall.Length > 0 ? Variables.userCall.Replace('/', '-') : "Cabrillo") + ".log", 1).Name = "txtFile";
            ClientSize = new Size(520, row + 45);
            Button write = new Button { Name = "btnWrite", Text = "&Write", Location = new Point(320, row + 8) };
            Button cancel = new Button { Name = "btnCancel", Text = "&Cancel", Location = new Point(410, row + 8), DialogResult = DialogResult.Cancel };
            write.Click += Write_Click;
            Controls.AddRange(new Control[] { write, cancel });
            CancelButton = cancel;
        }

        /// <summary>
        /// A box for one header tag: a text box, or a list when choices are given.
        /// </summary>
        private Control Add(string tag, string text, int lines, params string[] choices)
        {
            // A list with choices uses DropDownList, so only the given choices can be picked; a
            // text box of more than one line gets a vertical scroll bar.
            Control box = choices.Length > 0 ? (Control)new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }
                : new TextBox { Multiline = lines > 1, Height = 22 * lines, ScrollBars = lines > 1 ? ScrollBars.Vertical : ScrollBars.None };
            box.Name = tag;
            box.Location = new Point(180, row);
            box.Width = 325;
            if (box is ComboBox)
                ((ComboBox)box).Items.AddRange(choices);
            box.Text = text;
            Controls.Add(new Label { Text = tag, Location = new Point(12, row + 3), AutoSize = true });
            Controls.Add(box);
            // A one-line box takes 28 pixels of the form and a three-line box takes 72.
            row += 22 * lines + 6;
            return box;
        }

        /// <summary>
        /// A QSO: line after the Sweepstakes template: frequency in kHz (the band's edge when none
        /// was logged), mode, date, time, then the exchange sent and the one received.
        /// </summary>
        private static string QSOLine(VariablesQSORecord r, string call)
        {
            double mhz;
            string[] bands = { "160", "80", "40", "20", "15", "10" };
            // A frequency of 14.035 MHz gives 14035. With no frequency, band 40 gives its edge,
            // 7000, and a band outside the list is written as it stands.
            string khz = double.TryParse(r.fldFrequency, NumberStyles.Float, CultureInfo.CurrentCulture, out mhz) && mhz > 0 ? Math.Round(mhz * 1000).ToString(CultureInfo.InvariantCulture)
                : bands.Contains(r.fldBand) ? new[] { "1800", "3500", "7000", "14000", "21000", "28000" }[Array.IndexOf(bands, r.fldBand)] : r.fldBand;
            string mode = RigInterface.PH_CWorDig(r.fldMode);
            // The fixed widths line up the columns; TrimEnd drops the padding left when the last
            // fields are empty.
            return string.Format(CultureInfo.InvariantCulture, "QSO: {0,5} {1,-2} {2} {3} {4,-10} {5,4} {6,-1} {7,-2} {8,-3} {9,-10} {10,4} {11,-1} {12,-2} {13}",
                khz, mode == "DIG" ? "DG" : mode.Length > 0 ? mode : r.fldMode, r.fldDateStr.Replace('/', '-'), r.fldTimeOnStr.Replace(":", ""),
                call, r.fldSerialNoS, Variables.userClass, Variables.userCheck, Variables.userSection,
                r.fldCall, r.fldSerialNoR, r.fldPrecedence, r.fldCheck, r.fldSection).TrimEnd();
        }

        private void Write_Click(object sender, EventArgs e)
        {
            StringBuilder log = new StringBuilder("START-OF-LOG: 3.0\r\nCREATED-BY: " + Constants.FullTitle + "\r\n");
            // Labels have no name, and the buttons and txtFile are mixed case, so only the header
            // boxes pass this filter, in the order they were added.
            foreach (Control box in Controls.OfType<Control>().Where(c => c.Name.Length > 0 && c.Name.ToUpper() == c.Name))
            {
                // Each non-empty line of a box becomes its own tag line, so two address lines give
                // two ADDRESS lines; an empty box still writes its tag with nothing after it.
                foreach (string line in box.Text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).DefaultIfEmpty(""))
                    log.Append(box.Name + ": " + (box.Name == "CALLSIGN" || box.Name == "LOCATION" || box.Name == "OPERATORS" ? line.ToUpper() : line) + "\r\n");
            }
            // The call sent in every QSO line comes from the edited CALLSIGN box, upper-cased.
            string call = Controls["CALLSIGN"].Text.Trim().ToUpper();
            // Contacts are read in date, time and key order, so the QSO lines follow that order.
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldDateStr, fldTimeOnStr, fldPrimaryKey");
            foreach (VariablesQSORecord r in QSOListTemp.QSOlistTemp)
                log.Append(QSOLine(r, call) + "\r\n");
            log.Append("END-OF-LOG:\r\n");
            string path = Controls["txtFile"].Text.Trim();
            try
            {
                // ASCII encoding writes any character outside ASCII as a question mark.
                File.WriteAllText(path, log.ToString(), Encoding.ASCII);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n\r\nThe Cabrillo file could not be written.", "Write Cabrillo File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The dialog stays open, so the path can be changed and Write pressed again;
                // nothing is saved.
                return;
            }
            // The settings keep these values only after a successful write.
            Variables.userName = Controls["NAME"].Text.Trim();
            Address = Controls["ADDRESS"].Text;
            Club = Controls["CLUB"].Text.Trim();
            Email = Controls["EMAIL"].Text.Trim();
            MainWorker.SaveSettings();
            MessageBox.Show("The Cabrillo file of " + QSOListTemp.QSOlistTemp.Count + " contacts was written to:\r\n\r\n" + path, "Cabrillo File Written", MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
        }
    }
}
