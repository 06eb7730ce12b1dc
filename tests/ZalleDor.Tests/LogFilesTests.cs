using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class LogFilesTests
    {
        private static void LogContact(Form1 form, string keys)
        {
            Ui.Type(form, "txtEntryCall", keys + "\r");
            Ui.WaitFor(() => !Ui.Field<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy && !form.accessingDatabase);
        }

        // Mono shows the file dialogs as a modal form: the file name goes in its editable box.
        private static void AnswerFileDialog(string path, string button)
        {
            Ui.Answer(f =>
            {
                ComboBox name = Ui.All(f).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null)
                    return false;
                name.Text = path;
                return Ui.Click(f, button);
            });
        }

        private static string[] Contacts()
        {
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldPrimaryKey");
            return QSOListTemp.QSOlistTemp.Select(r => string.Join("|", typeof(VariablesQSORecord).GetFields().Where(f => f.Name != "fldPrimaryKey").Select(f => f.GetValue(r)))).ToArray();
        }

        private static void EditFirstRow(Form1 form, Func<Form, bool> answer)
        {
            ListView list = Ui.Find<ListView>(form, "listView1");
            list.Items[0].Selected = true;
            // The click on the row shows the Edit button.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });
            Ui.Answer(answer);
            Ui.Find<Button>(form, "btnEdit").PerformClick();
            Ui.Pump();
        }

        [Fact]
        public void EditSavesTheContactAndTheSectionsFollow()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                EditFirstRow(form, f =>
                {
                    Assert.Equal("CT", Ui.Find<TextBox>(f, "fldSection").Text);
                    Ui.Find<TextBox>(f, "fldSection").Text = "NH";
                    Ui.Find<TextBox>(f, "fldSerialNoR").Text = "13";
                    return Ui.Click(f, "Save");
                });
                Assert.Equal("NH", Ui.Find<ListView>(form, "listView1").Items[0].SubItems[Array.IndexOf(MainWorker.ListColumns, "fldSection")].Text);
                Assert.Equal(Variables.MultiplierColorWorked, Ui.Find<Label>(form, "lblSecNH").ForeColor);
                Assert.NotEqual(Variables.MultiplierColorWorked, Ui.Find<Label>(form, "lblSecCT").ForeColor);
                Assert.Equal("13", QSOList.QSOlist[0].fldSerialNoR);
                Assert.True(File.Exists(MainWorker.userPathFile + ".edit"));
            });
        }

        [Fact]
        public void CancelledEditChangesNothing()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                string[] before = Contacts();
                EditFirstRow(form, f =>
                {
                    Ui.Find<TextBox>(f, "fldCall").Text = "K9XX";
                    return Ui.Click(f, "Cancel");
                });
                Assert.Equal(before, Contacts());
                Assert.False(File.Exists(MainWorker.userPathFile + ".edit"));
            });
        }

        [Fact]
        public void ExportedLogImportsAsTheSameContacts()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "K6XX 3Q 99 SCV");
                string[] exported = Contacts();
                string adi = MainWorker.userPathSettings + "/out.adi";
                AnswerFileDialog(adi, "Save");
                Ui.AnswerButton("OK");
                Ui.Menu(form, "mnuExportADIF");
                string text = File.ReadAllText(adi);
                Assert.Contains("<EOH>", text);
                Assert.Contains("<CALL:4>K6XX", text);
                Assert.Contains("<ARRL_SECT:3>SCV", text);

                // A fresh, empty log takes the file back.
                MainWorker.userPathFile = MainWorker.userPathSettings + "/Second.mdb";
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                Ui.AnswerButton("OK");
                AnswerFileDialog(adi, "Open");
                Ui.Menu(form, "mnuImportAdif");
                Assert.Equal(exported, Contacts());
                Assert.Equal(2, QSOList.QSOlist.Count);
            });
        }

        [Theory]
        [InlineData("<call:4>w1aw <Freq:6>14.025 <QSO_DATE:8:d>20261107 <time_on:4>2102 <srx:2>12 <eor>", "W1AW", "20", "2026/11/07", "21:02")]
        [InlineData("header\n<eoh>\n<TIME_ON:6>090500<CALL:4>K6XX<BAND:3>40M<QSO_DATE:10>2026-11-08<EOR>", "K6XX", "40", "2026/11/08", "09:05")]
        public void ImportReadsAnyOrderCaseAndForm(string adif, string call, string band, string date, string time)
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                string adi = MainWorker.userPathSettings + "/in.adi";
                File.WriteAllText(adi, adif);
                Ui.AnswerButton("OK");
                AnswerFileDialog(adi, "Open");
                Ui.Menu(form, "mnuImportAdif");
                VariablesQSORecord r = QSOList.QSOlist.Single();
                Assert.Equal(new[] { call, band, date, time, "" }, new[] { r.fldCall, r.fldBand, r.fldDateStr, r.fldTimeOnStr, r.fldComments });
            });
        }

        [Fact]
        public void CabrilloHoldsTheHeaderAndOneLineAContact()
        {
            Ui.Run(() =>
            {
                Variables.userCall = "N1XYZ"; Variables.userClass = "A"; Variables.userCheck = "85"; Variables.userSection = "EMA";
                try
                {
                    Form1 form = Ui.StartForm();
                    LogContact(form, "W1AW 12B 67 CT");
                    string path = MainWorker.userPathSettings + "/ss.log", power = null;
                    Ui.Answer(f =>
                    {
                        power = Ui.Find<ComboBox>(f, "CATEGORY-POWER").Text;
                        Ui.Find<TextBox>(f, "txtFile").Text = path;
                        // Clicked after this answer returns, so the answer to the message it shows can run.
                        f.BeginInvoke(new Action(() => Ui.Click(f, "Write")));
                        return true;
                    });
                    Ui.AnswerButton("OK");
                    Ui.Menu(form, "writeCabrilloFileToolStripMenuItem");
                    string[] lines = File.ReadAllLines(path);
                    VariablesQSORecord r = QSOList.QSOlist[0];
                    Assert.Equal("LOW", power);
                    Assert.Equal("START-OF-LOG: 3.0", lines[0]);
                    Assert.Contains("CONTEST: ARRL-SS-CW", lines);
                    Assert.Contains("LOCATION: EMA", lines);
                    Assert.Contains("CLAIMED-SCORE: 2", lines);
                    Assert.Equal("QSO: 14000 CW " + r.fldDateStr.Replace('/', '-') + " " + r.fldTimeOnStr.Replace(":", "") + " N1XYZ         1 A 85 EMA W1AW         12 B 67 CT", lines.Single(l => l.StartsWith("QSO:")));
                    Assert.Equal("END-OF-LOG:", lines.Last());
                }
                finally
                {
                    Variables.userCall = Variables.userClass = Variables.userCheck = Variables.userSection = "";
                }
            });
        }

        [Fact]
        public void RemoveDuplicatesKeepsTheFirstAndBacksUpFirst()
        {
            Ui.Run(() =>
            {
                MainWorker.AllowDuplicates = true;
                try
                {
                    Form1 form = Ui.StartForm();
                    LogContact(form, "W1AW 12A 67 CT");
                    LogContact(form, "K6XX 3Q 99 SCV");
                    LogContact(form, "W1AW 40A 67 CT");
                    Ui.AnswerButton("Yes");
                    Ui.Menu(form, "mnuRemoveDuplicates");
                    Assert.Equal(new[] { "W1AW 12", "K6XX 3" }, QSOList.QSOlist.Select(r => r.fldCall + " " + r.fldSerialNoR));
                    string backup = Directory.GetFiles(Backup.Folder().Replace('\\', '/')).Single();
                    Assert.Contains("LogData_", backup);
                }
                finally
                {
                    MainWorker.AllowDuplicates = false;
                }
            });
        }

        [Fact]
        public void BackupOptionsAreSavedAndTheTimerCopiesAChangedLog()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                string folder = MainWorker.userPathSettings + "/copies";
                try
                {
                    Ui.Answer(f =>
                    {
                        Ui.Find<TextBox>(f, "txtBackupFolder").Text = folder;
                        Ui.Find<NumericUpDown>(f, "numBackupMinutes").Value = 5;
                        Ui.Find<CheckBox>(f, "chkBackupOnClose").Checked = false;
                        return Ui.Click(f, "Save");
                    });
                    Ui.Menu(form, "mnuBackupOptionsToolStripMenuItem");
                    string settings = File.ReadAllText(MainWorker.userPathSettings + "/Settings.xml");
                    Assert.Contains(folder, settings);
                    Assert.Contains("<Item Name=\"Backup.BackupMinutes\">5</Item>", settings);

                    // A shorter interval than the form offers, so the test need not wait minutes.
                    Backup.BackupMinutes = 0.02;
                    Backup.IntervalChanged();
                    LogContact(form, "W1AW 12A 67 CT");
                    Assert.True(Ui.WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length == 1));
                    Assert.False(Backup.needToBackup);
                }
                finally
                {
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
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                string shown = null;
                Ui.Answer(f =>
                {
                    shown = string.Join(";", new[] { "txtSettingsFolder", "txtLogFile", "txtSharedFolder", "txtBackupFolder" }.Select(n => Ui.Find<TextBox>(f, n).Text));
                    return Ui.Click(f, "OK");
                });
                Ui.Menu(form, "showFileLocationsToolStripMenuItem");
                string s = MainWorker.userPathSettings;
                Assert.Equal(s + ";" + MainWorker.userPathFile + ";" + s + ";" + s + @"\Backup", shown);
            });
        }
    }
}
