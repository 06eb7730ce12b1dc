/*
 * Tests of the history-file lookup, Super Check Partial and voice navigation, driven through the
 * main form, the option dialogs and the static HistoryFile and SuperCheckPartial. Their settings
 * are static and shared, so the Run here wraps the shared one and resets them before and after
 * each body, even when it throws. Each dialog's answer is set up with Answer before the menu item
 * that opens the dialog is clicked. Saved options are checked in Settings.xml in the settings
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    public class EntryAidsTests
    {
        // The settings of this area are static: each test starts and ends with them off.
        private static void Run(Action body)
        {
            Ui.Run(() =>
            {
                Reset();
                try { body(); }
                finally { Reset(); }
            });
        }

        private static void Reset()
        {
            // A chained assignment sets all three flags to false.
            HistoryFile.HistoryLookupEnabled = SuperCheckPartial.SCPEnabled = SuperCheckPartial.showResultsOnSeperateForm = false;
            HistoryFile.HistoryFilePath = SuperCheckPartial.MasterFilePath = "";
            Variables.VoiceNavigationEnabled = 0;
            // Some tests allow duplicates for a while; this stops that setting from leaking into
            // the next test.
            MainWorker.AllowDuplicates = false;
        }

        private static string InFolder(string name)
        {
            return Path.Combine(MainWorker.userPathSettings, name);
        }

        [Fact]
        public void HistoryLookupFillsTheExchangeAndGreetsByName()
        {
            Run(() =>
            {
                // A header row comes first; the lower-case precedence and section in the file come
                // out as A and CT.
                File.WriteAllLines(InFolder("History.csv"), new[] { "call,check,precedence,section,name", "W1AW,67,a,ct,HIRAM" });
                HistoryFile.HistoryLookupEnabled = true;
                Form1 form = StartForm();
                Ui.Type(form, "txtEntryCall", "W1AW ");
                Assert.Equal(new[] { "67", "A", "CT", "HIRAM" }, new[] { "txtEntryCheck", "txtEntryPrecedence", "txtEntrySection", "txtEntryNameR" }.Select(n => Text(form, n)));
                // The name, stored in capitals, is greeted with only its first letter in capitals.
                Assert.Contains("Hello Hiram (W1AW)!", Text(form, "lblDialogue"));
            });
        }

        [Fact]
        public void HistoryFormTurnsLookupOnAndCreatesTheFileFromTheLog()
        {
            Run(() =>
            {
                // Duplicates are allowed so the same call can be logged twice; the history keeps
                // the later contact's check and precedence, 67 and B.
                MainWorker.AllowDuplicates = true;
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 50 CT");
                LogContact(form, "W1AW 13B 67 CT");
                LogContact(form, "K9XYZ 14Q 99 IL");
                Answer(f =>
                {
                    Find<CheckBox>(f, "chkHistoryLookup").Checked = true;
                    Click(f, "Create From This Log Now");
                    Assert.StartsWith("2 calls written", Text(f, "lblHistoryStatus"));
                    return Click(f, "OK");
                });
                Menu(form, "historyFileToolStripMenuItem");
                // There is one row for each call (three contacts give 2 calls), sorted by call,
                // with the name left empty because the log holds none.
                Assert.Equal(new[] { "K9XYZ,99,Q,IL,", "W1AW,67,B,CT," }, File.ReadAllLines(InFolder("History.csv")));
                Assert.Contains("\"HistoryFile.HistoryLookupEnabled\">True<", File.ReadAllText(InFolder("Settings.xml")));
            });
        }

        [Fact]
        public void CloseMergesTheLogIntoTheHistoryFile()
        {
            Run(() =>
            {
                File.WriteAllLines(InFolder("History.csv"), new[] { "W1AW,50,Q,CT,HIRAM", "K9XYZ,55,B,IL,JOE" });
                HistoryFile.HistoryLookupEnabled = true;
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "N5ABC 3U 88 STX");
                // Closing the form merges the log into the file checked below.
                form.Close();
                // Calls the log lacks stay; a field the log left empty keeps the file's value; HIRAM,
                // filled for W1AW, is not logged with N5ABC.
                Assert.Equal(new[] { "K9XYZ,55,B,IL,JOE", "N5ABC,88,U,STX,", "W1AW,67,A,CT,HIRAM" }, File.ReadAllLines(InFolder("History.csv")));
            });
        }

        [Theory]
        [InlineData(true, "W1AW/3", "", "67|A|CT|HIRAM", "Hello Hiram")]
        [InlineData(true, "W1AW", "MDC", "67|A|MDC|HIRAM", "Hello Hiram")]
        [InlineData(true, "K9ZZZ", "", "|||", "")]
        [InlineData(false, "W1AW", "", "|||", "")]
        public void HistoryLookupRules(bool enabled, string call, string typedSection, string filled, string greeting)
        {
            Run(() =>
            {
                // A "#" line, a blank line and a line holding only a call sit in the file, and
                // loading it must not throw.
                File.WriteAllLines(InFolder("History.csv"), new[] { "# comment", "", "W1AW,67,A,CT,HIRAM", "K9XYZ" });
                HistoryFile.HistoryLookupEnabled = enabled;
                HistoryFile.OpenHistoryFile();
                // In order these are check, precedence, section and name, matching where they are
                // passed to LookupCall below.
                TextBox[] boxes = { new TextBox(), new TextBox(), new TextBox { Text = typedSection }, new TextBox() };
                Label dialogue = new Label();
                TextBox temp = new TextBox();
                // Every other box is the one shared temp box, which must stay empty, so the lookup
                // writes only the four boxes.
                HistoryFile.LookupCall(call, dialogue, temp, boxes[0], temp, temp, temp, boxes[3], boxes[1], boxes[2],
                    temp, temp, temp, temp, temp, temp, temp, temp, temp, 0);
                HistoryFile.NameForDialogue(boxes[3], dialogue, call);
                Assert.Equal(filled, string.Join("|", boxes.Select(b => b.Text)));
                Assert.Equal("", temp.Text);
                Assert.True(greeting.Length > 0 ? dialogue.Text.StartsWith(greeting) : dialogue.Text.Length == 0, dialogue.Text);
            });
        }

        private static void ChooseSCP(Form1 form, bool separate)
        {
            // The file has a "#" line, a lower-case call and a blank line; the status counts 4
            // calls, so the comment and the blank line are not counted.
            File.WriteAllLines(InFolder("calls.scp"), new[] { "# master", "kw1aw", "W1AWX", "W1AW", "K2ABC", "" });
            Answer(f =>
            {
                Find<CheckBox>(f, "chkSCPEnabled").Checked = true;
                Find<RadioButton>(f, separate ? "rbSeparateWindow" : "rbMainForm").Checked = true;
                Find<TextBox>(f, "txtMasterFile").Text = InFolder("calls.scp");
                Assert.Equal("4 calls in the master file.", Text(f, "lblSCPStatus"));
                return Click(f, "OK");
            });
            Menu(form, "superCheckPartialToolStripMenuItem");
        }

        [Fact]
        public void SuperCheckPartialListsMatchesOnTheMainForm()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                ChooseSCP(form, false);
                Assert.False(SuperCheckPartial.currentlyShowingForm);
                Ui.Type(form, "txtEntryCall", "W1A");
                RichTextBox box = Find<RichTextBox>(form, "rtbSuperCP");
                Assert.True(box.Visible);
                // Calls that begin with the typed text come first, then others that contain it;
                // the lower-case kw1aw from the file is shown in capitals.
                Assert.Equal("W1AW  W1AWX  KW1AW", box.Text);
                Assert.Contains("SuperCheckPartial.MasterFilePath", File.ReadAllText(InFolder("Settings.xml")));
            });
        }

        [Fact]
        public void SuperCheckPartialWindowFollowsTheCallBox()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                ChooseSCP(form, true);
                frmSCP window = Application.OpenForms.OfType<frmSCP>().Single();
                Assert.True(SuperCheckPartial.currentlyShowingForm);
                // Lower-case "2ab" still matches, and with the separate window the box on the main
                // form stays hidden.
                Ui.Type(form, "txtEntryCall", "2ab");
                Assert.Equal("K2ABC", Text(window, "rtbSCP"));
                Assert.False(Find<RichTextBox>(form, "rtbSuperCP").Visible);
                window.Close();
                // Closing the window clears currentlyShowingForm.
                Assert.False(SuperCheckPartial.currentlyShowingForm);
            });
        }

        [Theory]
        [InlineData("W", "")]
        [InlineData("AW", "KW1AW  W1AW  W1AWX")]
        [InlineData("W1AW", "W1AW  W1AWX  KW1AW")]
        [InlineData("ZZ", "")]
        public void SuperCheckPartialMatchRules(string typed, string listed)
        {
            Run(() =>
            {
                File.WriteAllLines(InFolder("MASTER.SCP"), new[] { "W1AWX", "KW1AW", "W1AW", "W1AW" });
                SuperCheckPartial.SCPEnabled = true;
                Form1 form = StartForm();
                Ui.Type(form, "txtEntryCall", typed);
                Assert.Equal(listed, Text(form, "rtbSuperCP"));
            });
        }

        [Fact]
        public void VoiceNavigationIsSavedAndShowsThePromptFiles()
        {
            Run(() =>
            {
                // A Call.wav file present in the shared folder is listed as present, while a
                // prompt with no file is listed as missing.
                File.WriteAllBytes(Path.Combine(MainWorker.userPathShared, "Call.wav"), new byte[44]);
                Form1 form = StartForm();
                string[] listed = null;
                Answer(f =>
                {
                    listed = Find<ListBox>(f, "lstPromptFiles").Items.Cast<string>().ToArray();
                    Find<RadioButton>(f, "rbVoiceEveryField").Checked = true;
                    return Click(f, "OK");
                });
                Menu(form, "voiceNavigationToolStripMenuItem");
                Assert.Equal("Call.wav   present", listed[0]);
                Assert.Contains("Check.wav   missing", listed);
                // Choosing rbVoiceEveryField stores 2, and the same value is saved in
                // Settings.xml.
                Assert.Equal(2, Variables.VoiceNavigationEnabled);
                Assert.Contains("\"Variables.VoiceNavigationEnabled\">2<", File.ReadAllText(InFolder("Settings.xml")));
            });
        }
    }
}
