/*
 * Tests of editing logged contacts, ADIF export and import, the Cabrillo file, duplicate removal,
 * backups and the file locations window, all driven through the main form's menus and dialogs.
 * Contacts reads the log back through MainWorker.RetrieveTempRecordsQuery into QSOListTemp and
 * flattens every record, so logs can be compared before and after a change. Each dialog is
 * answered by a handler set up before the menu or button that opens it, with AnswerFileDialog used
 * for file dialogs. The tests that change static user or backup settings set them back themselves.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    public class LogFilesTests
    {
        // Mono shows a file dialog as a modal form; the file name goes in its editable box.
        private static void AnswerFileDialog(string path, string button)
        {
            Answer(f =>
            {
                // Only an editable ComboBox of that exact type, not a subclass, counts as the name
                // box; a form without one is left untouched and false is returned.
                ComboBox name = All(f).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null)
                    return false;
                name.Text = path;
                return Click(f, button);
            });
        }

        private static string[] Contacts()
        {
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldPrimaryKey");
            // Joins each record's public field values with "|", leaving out fldPrimaryKey, so
            // contacts in two logs compare equal even when their keys differ.
            return QSOListTemp.QSOlistTemp.Select(r => string.Join("|", typeof(VariablesQSORecord).GetFields().Where(f => f.Name != "fldPrimaryKey").Select(f => f.GetValue(r)))).ToArray();
        }

        [Fact]
        public void EditCancelsOrSavesAndTheSectionsFollow()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                string[] before = Contacts();
                ListView list = Find<ListView>(form, "listView1");
                list.Items[0].Selected = true;
                // This click only selects the row; btnEdit opens the dialog, and Cancel leaves the
                // record unchanged and creates no ".edit" file.
                Raise(list, "OnClick", EventArgs.Empty);
                Answer(f =>
                {
                    Find<TextBox>(f, "fldCall").Text = "K9XX";
                    return Click(f, "Cancel");
                });
                Find<Button>(form, "btnEdit").PerformClick();
                Assert.Equal(before, Contacts());
                Assert.False(File.Exists(MainWorker.userPathFile + ".edit"));

                // A right-click goes straight to Edit.
                string shown = null;
                Answer(f =>
                {
                    shown = Find<TextBox>(f, "fldSection").Text;
                    Find<TextBox>(f, "fldSection").Text = "NH";
                    Find<TextBox>(f, "fldSerialNoR").Text = "13";
                    return Click(f, "Save");
                });
                list.Items[0].Selected = true;
                Raise(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
                Raise(list, "OnClick", EventArgs.Empty);
                Assert.Equal("CT", shown);
                // The section column is located by the position of fldSection in
                // MainWorker.ListColumns.
                Assert.Equal("NH", list.Items[0].SubItems[Array.IndexOf(MainWorker.ListColumns, "fldSection")].Text);
                Assert.Equal(Variables.MultiplierColorWorked, Find<Label>(form, "lblSecNH").ForeColor);
                // The section labels follow the edit: NH becomes worked, and CT no longer is.
                Assert.NotEqual(Variables.MultiplierColorWorked, Find<Label>(form, "lblSecCT").ForeColor);
                Assert.Equal("13", QSOList.QSOlist[0].fldSerialNoR);
                // The ".edit" file appears only after a save.
                Assert.True(File.Exists(MainWorker.userPathFile + ".edit"));
            });
        }

        [Fact]
        public void ExportedLogImportsAsTheSameContacts()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "K6XX 3Q 99 SCV");
                string[] exported = Contacts();
                string adi = MainWorker.userPathSettings + "/out.adi";
                AnswerFileDialog(adi, "Save");
                // After the save dialog, the message that the export shows is answered with OK.
                AnswerButton("OK");
                Menu(form, "mnuExportADIF");
                Assert.Contains("<CALL:4>K6XX", File.ReadAllText(adi));

                // A fresh, empty log takes the file back.
                MainWorker.userPathFile = MainWorker.userPathSettings + "/Second.mdb";
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                AnswerButton("OK");
                AnswerFileDialog(adi, "Open");
                Menu(form, "mnuImportAdif");
                // The fresh log holds the same flattened fields as the exported one, so the ADIF
                // round trip keeps every compared field.
                Assert.Equal(exported, Contacts());
            });
        }

        [Theory]
        [InlineData("<call:4>w1aw <Freq:6>14.025 <QSO_DATE:8:d>20261107 <time_on:4>2102 <srx:2>12 <mode:2>cw <eor>", "W1AW", "20", "2026/11/07", "21:02", "CW")]
        [InlineData("header\n<eoh>\n<TIME_ON:6>090500<CALL:4>K6XX<BAND:3>40M<QSO_DATE:10>2026-11-08<MODE:3>SSB<EOR>", "K6XX", "40", "2026/11/08", "09:05", "PH")]
        public void ImportReadsAnyOrderCaseAndForm(string adif, string call, string band, string date, string time, string mode)
        {
            Run(() =>
            {
                Form1 form = StartForm();
                string adi = MainWorker.userPathSettings + "/in.adi";
                File.WriteAllText(adi, adif);
                AnswerButton("OK");
                AnswerFileDialog(adi, "Open");
                Menu(form, "mnuImportAdif");
                VariablesQSORecord r = QSOList.QSOlist.Single();
                // Six-digit times are cut to hours and minutes, and the comment field stays empty.
                Assert.Equal(new[] { call, band, date, time, "", mode }, new[] { r.fldCall, r.fldBand, r.fldDateStr, r.fldTimeOnStr, r.fldComments, r.fldModeContest });
            });
        }

        [Fact]
        public void CabrilloHoldsTheHeaderAndOneLineAContact()
        {
            Run(() =>
            {
                // The station details are set before StartForm because the Cabrillo header and QSO
                // line are built from them.
                Variables.userCall = "N1XYZ"; Variables.userClass = "A"; Variables.userCheck = "85"; Variables.userSection = "EMA";
                Form1 form = StartForm();
                LogContact(form, "W1AW 12B 67 CT");
                string path = MainWorker.userPathSettings + "/ss.log", power = null;
                Answer(f =>
                {
                    power = Find<ComboBox>(f, "CATEGORY-POWER").Text;
                    Find<TextBox>(f, "NAME").Text = "Hiram";
                    Find<TextBox>(f, "txtFile").Text = path;
                    // Clicked once this answer returns, so the next answer can take its message.
                    f.BeginInvoke(new Action(() => Click(f, "Write")));
                    return true;
                });
                AnswerButton("OK");
                Menu(form, "writeCabrilloFileToolStripMenuItem");
                string[] lines = File.ReadAllLines(path);
                // They are cleared before the asserts, so a failed assert cannot leave them set
                // for later tests.
                Variables.userCall = Variables.userClass = Variables.userCheck = Variables.userSection = "";
                VariablesQSORecord r = QSOList.QSOlist[0];
                // Power is LOW as the form offers it, and the NAME typed in the form ends up in
                // Variables.userName.
                Assert.Equal("LOW Hiram", power + " " + Variables.userName);
                Assert.Equal("START-OF-LOG: 3.0", lines[0]);
                Assert.Contains("CONTEST: ARRL-SS-CW", lines);
                Assert.Contains("CLAIMED-SCORE: 2", lines);
                // The date takes "-" in place of "/", the time drops its ":", and the 1 after the
                // station call is the first serial sent.
                Assert.Equal("QSO: 14000 CW " + r.fldDateStr.Replace('/', '-') + " " + r.fldTimeOnStr.Replace(":", "") + " N1XYZ         1 A 85 EMA W1AW         12 B 67 CT", lines.Single(l => l.StartsWith("QSO:")));
                Assert.Equal("END-OF-LOG:", lines.Last());
            });
        }

        [Fact]
        public void RemoveDuplicatesKeepsTheFirstAndBacksUpFirst()
        {
            Run(() =>
            {
                MainWorker.AllowDuplicates = true;
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "K6XX 3Q 99 SCV");
                LogContact(form, "W1AW 40A 67 CT");
                // Duplicates are allowed only while logging, then switched off, so the removal
                // treats the second contact with the same call as a duplicate.
                MainWorker.AllowDuplicates = false;
                AnswerButton("Yes");
                Menu(form, "mnuRemoveDuplicates");
                // The first contact with that call (serial 12) is kept, and the later one (serial
                // 40) is removed.
                Assert.Equal(new[] { "W1AW 12", "K6XX 3" }, QSOList.QSOlist.Select(r => r.fldCall + " " + r.fldSerialNoR));
                // Backup.Folder joins the path with a backslash, as the file locations test shows,
                // so it is changed to "/" before listing; the removal left exactly one LogData_
                // file.
                Assert.StartsWith("LogData_", Path.GetFileName(Directory.GetFiles(Backup.Folder().Replace('\\', '/')).Single()));
            });
        }

        [Fact]
        public void BackupOptionsAreSavedAndTheTimerCopiesAChangedLog()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                string folder = MainWorker.userPathSettings + "/copies";
                try
                {
                    Answer(f =>
                    {
                        Find<TextBox>(f, "txtBackupFolder").Text = folder;
                        Find<NumericUpDown>(f, "numBackupMinutes").Value = 5;
                        Find<CheckBox>(f, "chkBackupOnClose").Checked = false;
                        return Click(f, "Save");
                    });
                    Menu(form, "mnuBackupOptionsToolStripMenuItem");
                    // The new interval is saved under Backup.BackupMinutes.
                    Assert.Contains("<Item Name=\"Backup.BackupMinutes\">5</Item>", File.ReadAllText(MainWorker.userPathSettings + "/Settings.xml"));
                    Assert.Equal(folder, Backup.BackupFolder);

                    // Shorter than the form offers, not to wait minutes.
                    Backup.BackupMinutes = 0.02;
                    Backup.IntervalChanged();
                    LogContact(form, "W1AW 12A 67 CT");
                    // Logging a contact changes the log, and within the short interval exactly one
                    // copy appears in the chosen folder.
                    Assert.True(WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length == 1));
                    // needToBackup is cleared once the copy is made.
                    Assert.False(Backup.needToBackup);
                }
                finally
                {
                    // The timer is stopped and the static options are put back even when an assert
                    // fails, so later tests see the usual settings.
                    Backup.StopBackupTimer();
                    Backup.BackupFolder = "";
                    Backup.BackupMinutes = 10;
                    Backup.BackupOnCloseEnabled = true;
                }
            });
        }

        [Fact]
        public void FileLocationsShowsWhereTheFilesAre()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                string shown = null;
                Answer(f =>
                {
                    // The text of every TextBox on the form, in control order, joined with ";".
                    shown = string.Join(";", All(f).OfType<TextBox>().Select(t => t.Text));
                    return Click(f, "OK");
                });
                Menu(form, "showFileLocationsToolStripMenuItem");
                string s = MainWorker.userPathSettings;
                // In order: the settings folder, the log file, the settings folder again, and the
                // settings folder with "\Backup" added.
                Assert.Equal(s + ";" + MainWorker.userPathFile + ";" + s + ";" + s + @"\Backup", shown);
            });
        }
    }
}
