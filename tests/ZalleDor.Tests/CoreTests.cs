/*
 * Drives the main logging form end to end through its controls and menus, then checks what it
 * shows, the shared static state in Variables, MainWorker and QSOList, and the log file counted by
 * MainWorker.CheckQSOCount. Each test runs inside Run and opens the form with StartForm. Contacts
 * go in through LogContact, typing through Type and Leave, and menu picks through Menu. Replies to
 * dialogs are set up with Answer, AnswerButton, AnswerInput or AnswerFile before the step that
 * opens the dialog, in the order the dialogs come. Settings are static and saved, so several tests
 * pick a toggle menu a second time before they end, turning it back.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    public class CoreTests
    {
        // Runs one of the form's event handlers, as its control's event does.
        public static void Handler(Form1 form, string name, object e = null)
        {
            // GetMethod searches public and non-public instance methods by name, and the handler
            // gets a null sender and the given arguments, or EventArgs.Empty when none are given.
            // An unknown name makes GetMethod return null, so Invoke throws. An exception thrown
            // by the handler itself reaches the test wrapped in a TargetInvocationException.
            typeof(Form1).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { null, e ?? System.EventArgs.Empty });
            Pump();
        }

        /// <summary>
        /// Returns the text of the form's lblDialogue label, where the tests read validation,
        /// duplicate and start-up messages; an empty string means nothing is shown.
        /// </summary>
        private static string Dialogue(Form1 form)
        {
            return Find<Label>(form, "lblDialogue").Text;
        }

        /// <summary>
        /// Starts the form and changes a column's width and place, the window position and the
        /// allow-duplicates setting. It then closes the form, reloads settings and reopens it to
        /// check that each change came back, along with the same font sizes.
        /// </summary>
        [Fact]
        public void StartCreatesTheLogAndCloseKeepsSettingsColumnsAndPlace()
        {
            Run(() =>
            {
                // Set before StartForm so the label-fit check and the font sizes kept for
                // comparison are both taken under this setting.
                Variables.userFormSize = 0.7;
                Form1 form = StartForm();
                Assert.True(File.Exists(MainWorker.userPathFile));
                // Each label with text must be at least as tall as its font; passing the label's
                // name as the message makes a failure name the clipped label.
                Assert.All(All(form).OfType<Label>().Where(l => l.Text != ""), l => Assert.True(l.Font.Height <= l.Height, l.Name));
                // On an empty log there is one label per section, 85 in all, and the
                // remaining-sections counter shows the same 85.
                Assert.Equal(85, All(form).Count(c => c is Label && c.Name.StartsWith("lblSec")));
                Assert.Equal("85", Find<Label>(form, "lblQSO3").Text);
                // The start-up message clears some time after the form opens, so this polls with
                // WaitFor instead of checking once.
                Assert.True(WaitFor(() => Dialogue(form) == ""));
                ListView list = Find<ListView>(form, "listView1");
                Assert.True(System.Math.Max(list.Bottom, form.lvDXSpot.Bottom) <= form.ClientSize.Height);
                list.Columns[4].Width = 222;
                list.Columns[4].DisplayIndex = 0;
                // ColumnReordered is raised only when the user drags a column, not when
                // DisplayIndex is set from code, so the handler is called by hand. Its arguments
                // say column 4 moved to position 0, and the reopened form must show this order and
                // the width of 222.
                Handler(form, "listView1_ColumnReordered", new ColumnReorderedEventArgs(4, 0, list.Columns[4]));
                form.Location = new System.Drawing.Point(40, 30);
                Menu(form, "allowDuplicatesToolStripMenuItem");
                // Font sizes are rounded to three places so the two sessions compare equal even if
                // the float values differ in their last digits.
                System.Func<Form1, double[]> fonts = f => new[] { "lblBand", "capClass", "txtEntryCall" }.Select(n => System.Math.Round(Find<Control>(f, n).Font.Size, 3)).ToArray();
                double[] first = fonts(form);
                // Settings, column layout and position are read back in the second half after this
                // close.
                form.Close();
                Pump();

                // The flag is cleared by hand first, so only a value read back by LoadSettings can
                // make the next check pass.
                MainWorker.AllowDuplicates = false;
                MainWorker.LoadSettings();
                Assert.True(MainWorker.AllowDuplicates);
                form = StartForm();
                list = Find<ListView>(form, "listView1");
                // Display index and width are joined into one string so a single assert reports
                // both: 0 for the first place and 222 for the width set above.
                Assert.Equal("0 222", list.Columns[4].DisplayIndex + " " + list.Columns[4].Width);
                Assert.True(Field<ToolStripMenuItem>(form, "allowDuplicatesToolStripMenuItem").Checked);
                Assert.Equal(new System.Drawing.Point(40, 30), form.Location);
                Assert.Equal(first, fonts(form));
                // Allow duplicates goes off again. The Yes and OK replies after it are for the
                // column-order menu, after which the saved order file must be gone.
                Menu(form, "allowDuplicatesToolStripMenuItem");
                AnswerButton("Yes");
                AnswerButton("OK");
                Menu(form, "orderToolStripMenuItem");
                Assert.False(File.Exists(MainWorker.userPathSettings + "/MainListColumnOrder.xml"));
            });
        }

        [Fact]
        public void LogAContactStoresListsAndScoresIt()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // The two contacts are in different sections, so the counters below move by two
                // and two sections count as worked.
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "K6XX 3B 88 SCV");
                Assert.Equal(2, MainWorker.CheckQSOCount(MainWorker.userPathFile));
                ListView list = Find<ListView>(form, "listView1");
                // The list shows the newest contact first, and subitem 4 is the call column, as
                // the header copied in the recent-contacts test also shows.
                Assert.Equal("K6XX", list.Items[0].SubItems[4].Text);
                // With two contacts logged, the remaining-sections counter reads 85 - 2 = 83 and
                // the next serial is 3.
                Assert.Equal(new[] { "2", "2", "83", "8", "3" }, new[] { "lblQSO1", "lblQSO2", "lblQSO3", "lblQSOPoints", "lblSerialNext" }.Select(n => Find<Label>(form, n).Text));
                Assert.Equal("6", Find<Label>(form, "lblQSO20").Text);
                // A worked section changes colour on the section board, while one not yet worked
                // keeps the remaining colour.
                Assert.Equal(Variables.MultiplierColorWorked, Find<Label>(form, "lblSecCT").ForeColor);
                Assert.Equal(Variables.MultiplierColorRemaining, Find<Label>(form, "lblSecEMA").ForeColor);

                // A contact the file refuses is told; after a reload that fails, logging and polling go on.
                AccessDatabaseManager.SendSQLCommandResetCounter(MainWorker.userPathFile, "insert into tblcontacts (fldPrimaryKey) values (3000000000); create trigger a before insert on tblcontacts begin select raise(abort, 'locked'); end");
                // The trigger makes every insert into the contacts table fail with the message
                // locked, so the next contact cannot be stored. The reply reads the message box
                // text and closes it with OK.
                string told = "";
                Answer(f => { told = Field<string>(f, "msgbox_text"); return Click(f, "OK"); });
                LogContact(form, "N1X 4A 70 CT");
                Assert.Contains("locked", told);
                // One direct tick stands for a poll of the changed file. The timer being enabled
                // and the access flag being clear are both asserted, so the failed reload cannot
                // leave polling stopped.
                form.fileTimer_Tick(null, null);
                Assert.True(Field<System.Timers.Timer>(form, "fileTimer").Enabled && !form.accessingDatabase);
            });
        }

        /// <summary>
        /// Each key string ends in Enter, with the fields filled only up to the one that is missing
        /// or wrong, in the order serial, precedence, check, section, and last a bad call with all
        /// fields present. The message names that field, and nothing may be logged.
        /// </summary>
        [Theory]
        [InlineData("W1AW\r", "valid serial number")]
        [InlineData("W1AW 12\r", "valid precedence")]
        [InlineData("W1AW 12A\r", "valid check")]
        [InlineData("W1AW 12A 67 XX\r", "invalid section")]
        [InlineData("W1A#W 12A 67 CT\r", "not a valid call")]
        public void EachMissingOrWrongFieldSaysWhy(string keys, string message)
        {
            Run(() =>
            {
                Form1 form = StartForm();
                Ui.Type(form, "txtEntryCall", keys);
                Assert.Contains(message, Dialogue(form));
                Assert.Empty(QSOList.QSOlist);
            });
        }

        [Fact]
        public void ADuplicateIsRefusedUnlessDuplicatesAreAllowed()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                // Typing the repeated call followed by a space is enough to bring up the duplicate
                // warning and clear the call box, before any other field is filled.
                Ui.Type(form, "txtEntryCall", "W1AW ");
                Assert.Contains("duplicate", Dialogue(form));
                Assert.Equal("", Find<TextBox>(form, "txtEntryCall").Text);
                Assert.Single(QSOList.QSOlist);
                Menu(form, "allowDuplicatesToolStripMenuItem");
                // With duplicates allowed, the same call is logged again with a different serial,
                // and the toggle is set back right after.
                LogContact(form, "W1AW 13A 67 CT");
                Menu(form, "allowDuplicatesToolStripMenuItem");
                Assert.Equal(2, QSOList.QSOlist.Count);
            });
        }

        /// <summary>
        /// Each value breaks a different rule of the class field, and Leave runs the same check
        /// that leaving the box does.
        /// </summary>
        [Theory]
        [InlineData("2", "valid class")]
        [InlineData("A2", "number followed by a letter")]
        [InlineData("22", "letter after the number")]
        [InlineData("AA", "number before the letter")]
        public void LeavingTheClassBoxChecksIt(string value, string message)
        {
            Run(() =>
            {
                Form1 form = StartForm();
                TextBox box = Find<TextBox>(form, "txtEntryClass");
                box.Text = value;
                Leave(box);
                Assert.Contains(message, Dialogue(form));
            });
        }

        [Fact]
        public void PostContestModeTakesTheTypedDateAndTime()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                Menu(form, "postContestModeToolStripMenuItem");
                // The date box shows only in post-contest mode, where the date and time of a
                // contact are typed in.
                Assert.True(Find<TextBox>(form, "txtEntryDate").Visible);
                Find<TextBox>(form, "txtEntryDate").Text = "2026/11/07";
                // 99:99 is not a valid time, so logging is refused and the OK reply dismisses the
                // error it raises; nothing reaches the list.
                Find<TextBox>(form, "txtEntryTimeOn").Text = "99:99";
                AnswerButton("OK");
                LogContact(form, "W1AW 12A 67 CT");
                Assert.Empty(QSOList.QSOlist);
                // After Clear the date and time are typed again, and 2130 typed without a colon is
                // stored as 21:30.
                Find<Button>(form, "btnClear").PerformClick();
                Find<TextBox>(form, "txtEntryDate").Text = "2026/11/07";
                Find<TextBox>(form, "txtEntryTimeOn").Text = "2130";
                LogContact(form, "W1AW 12A 67 CT");
                Assert.Equal("2026/11/07 21:30", QSOList.QSOlist[0].fldDateStr + " " + QSOList.QSOlist[0].fldTimeOnStr);
                Menu(form, "postContestModeToolStripMenuItem");
            });
        }

        [Fact]
        public void FastEntryJumpsBetweenFields()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // Typed in lower case with no separators, the text after the call is split into
                // serial, precedence, check and section at each change between digits and letters,
                // and all of it comes out in upper case.
                Ui.Type(form, "txtEntryCall", "w1aw12a67ct");
                Assert.Equal(new[] { "W1AW", "12", "A", "67", "CT" }, new[] { "txtEntryCall", "txtEntrySerialNoR", "txtEntryPrecedence", "txtEntryCheck", "txtEntrySection" }.Select(n => Find<TextBox>(form, n).Text));
                Find<Button>(form, "btnClear").PerformClick();
                // Both the first and last entry boxes are joined so one assert shows that Clear
                // emptied them.
                Assert.Equal("", Find<TextBox>(form, "txtEntryCall").Text + Find<TextBox>(form, "txtEntrySection").Text);
            });
        }

        [Fact]
        public void CallTabFillsTheExchangeFromAnEarlierContactAndListsIt()
        {
            Run(() =>
            {
                // Duplicates are allowed so the second entry is not refused. Listing earlier
                // contacts and filling on tab are turned on here and off again at the end of the
                // test.
                Form1 form = StartForm();
                Menu(form, "allowDuplicatesToolStripMenuItem");
                LogContact(form, "W1AW 12A 67 CT");
                Menu(form, "listPreviousContactsToolStripMenuItem");
                Menu(form, "fillFieldsWhenTabbingFromCallToolStripMenuItem");
                Find<TextBox>(form, "txtEntryCall").Text = "W1AW";
                // Focus moves to the serial box before Leave fires, the same state a Tab out of
                // the call box leaves.
                Find<TextBox>(form, "txtEntrySerialNoR").Focus();
                Leave(Find<TextBox>(form, "txtEntryCall"));
                // The section, precedence and check come from the earlier contact with this call,
                // and the band and report boxes are filled as well.
                Assert.Equal(new[] { "CT", "A", "67", "20", "599" }, new[] { "txtEntrySection", "txtEntryPrecedence", "txtEntryCheck", "txtEntryBand", "txtEntryRSTR" }.Select(n => Find<TextBox>(form, n).Text));
                // Even with duplicates allowed, the repeat is still flagged with a red background,
                // and the list holds just the one earlier contact.
                Assert.Contains("duplicate", Dialogue(form));
                Assert.Equal(System.Drawing.Color.Red, Find<Label>(form, "lblDialogue").BackColor);
                Assert.Single(Find<ListView>(form, "listView1").Items);
                Menu(form, "allowDuplicatesToolStripMenuItem");
                Menu(form, "listPreviousContactsToolStripMenuItem");
                Menu(form, "fillFieldsWhenTabbingFromCallToolStripMenuItem");
            });
        }

        [Fact]
        public void DeleteRemovesTheRecordsAndResequences()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "K6XX 3B 88 SCV");
                LogContact(form, "N5KO 7U 70 STX");
                ListView list = Find<ListView>(form, "listView1");
                // Row 1 of the newest-first list is the second contact logged. The click selects
                // it, and the two Yes replies are for the confirmations that Delete asks.
                list.Items[1].Selected = true;
                Handler(form, "listView1_Click");
                AnswerButton("Yes");
                AnswerButton("Yes");
                Find<Button>(form, "btnDelete").PerformClick();
                // Keys are renumbered after the delete: of keys 1, 2 and 3, removing 2 leaves the
                // third contact with key 2, and the next contact gets 3.
                Assert.Equal(new[] { "W1AW 1", "N5KO 2" }, QSOList.QSOlist.Select(r => r.fldCall + " " + r.fldPrimaryKey));
                Assert.Equal(2, MainWorker.CheckQSOCount(MainWorker.userPathFile));
                LogContact(form, "K1ZZ 8A 90 ME");
                Assert.Equal(3, QSOList.QSOlist.Last().fldPrimaryKey);
            });
        }

        [Fact]
        public void RecentContactsListSortsFiltersAndCopies()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // For i = 1 the contact is W1AB 1A 67 CT, and for i = 22 it is W2AW 22A 67 CT.
                // That makes 22 contacts, two more than the recent view shows.
                for (int i = 1; i <= 22; i++)
                    LogContact(form, "W" + (i % 10) + "A" + (char)('A' + i) + " " + i + "A 67 CT");
                ListView list = Find<ListView>(form, "listView1");
                Assert.Equal(20, list.Items.Count);
                Find<RadioButton>(form, "radioButtonAl").Checked = true;
                Assert.Equal(22, list.Items.Count);
                // The first click on column 0 sorts record numbers up, and the second sorts them
                // down, putting 22 first.
                Handler(form, "listView1_ColumnClick", new ColumnClickEventArgs(0));
                Assert.Equal(new[] { "1", "2", "3" }, list.Items.Cast<ListViewItem>().Take(3).Select(i => i.Text));
                Handler(form, "listView1_ColumnClick", new ColumnClickEventArgs(0));
                Assert.Equal("22", list.Items[0].Text);
                // With the band filter on and the current band set to 40, none of the contacts
                // shows; both are set back before going on.
                Variables.currentBand = "40";
                Find<CheckBox>(form, "checkBox1").Checked = true;
                Assert.Empty(list.Items);
                Find<CheckBox>(form, "checkBox1").Checked = false;
                Variables.currentBand = "20";
                Find<RadioButton>(form, "radioButtonLast20").Checked = true;
                // With listAll off, a click on the remaining counter copies the sections still
                // needed, and a click on the recent-contacts label copies the newest contact, the
                // i = 22 one.
                MainWorker.listAll = false;
                Handler(form, "lblQSO3_Click");
                Assert.StartsWith("I need: AB AK AL", Clipboard.GetText());
                Handler(form, "lblRecentContacts_Click");
                Assert.StartsWith("W2AW 22 A 67 CT", Clipboard.GetText());
                // The OK reply is for the message the copy menu shows. The copy holds a
                // tab-separated header followed by the listed rows.
                AnswerButton("OK");
                Menu(form, "copyListedItemsToClipboardToolStripMenuItem");
                Assert.StartsWith("Rec\t# S\t# R\tPrec\tCall", Clipboard.GetText());
                Assert.Contains("\tW2AW\t", Clipboard.GetText());
            });
        }

        [Fact]
        public void TheFileTimerLoadsWhatAnotherStationLogged()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                // AddRecord writes straight to the log file, as another station sharing it would,
                // so the form learns of the contact only when a timer tick reads the file.
                VariablesQSORecord other = new VariablesQSORecord { fldCall = "K6XX", fldSection = "SCV", fldMode = "CW", fldBand = "20" };
                MainWorker.AddRecord(other, 0);
                form.fileTimer_Tick(null, null);
                Assert.Equal(new[] { "W1AW", "K6XX" }, QSOList.QSOlist.Select(r => r.fldCall));
                Assert.Equal("K6XX", Find<ListView>(form, "listView1").Items[0].SubItems[4].Text);

                AccessDatabaseManager.SendSQLCommandResetCounter(MainWorker.userPathFile, "delete from tblcontacts where fldCall = 'W1AW'");
                // After a row is deleted by SQL, the test waits just over a second before writing
                // the edit-delete mark. The next tick must then drop the deleted contact from the
                // list instead of only adding new ones.
                System.Threading.Thread.Sleep(1100);
                MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, true);
                form.fileTimer_Tick(null, null);
                Assert.Equal(new[] { "K6XX" }, QSOList.QSOlist.Select(r => r.fldCall));
            });
        }

        [Fact]
        public void NewContestOnTheCurrentFileNeedsYes()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                // Any answer but yes leaves the log as it is; yes empties both the list and the
                // file.
                AnswerInput("no");
                Menu(form, "mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem");
                Assert.Single(QSOList.QSOlist);
                AnswerInput("yes");
                Menu(form, "mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem");
                Assert.Empty(QSOList.QSOlist);
                Assert.Equal(0, MainWorker.CheckQSOCount(MainWorker.userPathFile));
            });
        }

        // Answers the program's Open or Save file dialog with the path.
        public static void AnswerFile(string path)
        {
            Answer(f =>
            {
                // The file name box is found as a ComboBox of exactly that type with DropDown
                // style, and a form without one gets false back.
                ComboBox name = All(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox));
                if (name == null)
                    return false;
                name.Text = path;
                // Save is tried before Open, so the same helper answers both kinds of file dialog.
                return Click(f, "Save") || Click(f, "Open");
            });
        }

        [Fact]
        public void NewOpenAndArchiveMoveTheLogToTheChosenFile()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // The first file's path is kept so it can be opened again and counted after the
                // log has moved.
                string first = MainWorker.userPathFile;
                LogContact(form, "W1AW 12A 67 CT");
                AnswerFile(MainWorker.userPathSettings + "/Second.mdb");
                // A new contest with a new file switches to Second.mdb with an empty list, and
                // opening the first file brings back its one contact. Archiving copies to
                // Copy.mdb, switches to it and leaves one contact in each file.
                Menu(form, "mnuStartANewContestWithANewDatabaseFileToolStripMenuItem");
                Assert.EndsWith("Second.mdb", MainWorker.userPathFile);
                Assert.Empty(QSOList.QSOlist);
                AnswerFile(first);
                Menu(form, "openToolStripMenuItem");
                Assert.Equal(first, MainWorker.userPathFile);
                Assert.Single(QSOList.QSOlist);
                AnswerFile(MainWorker.userPathSettings + "/Copy.mdb");
                Menu(form, "archiveLogToolStripMenuItem");
                Assert.EndsWith("Copy.mdb", MainWorker.userPathFile);
                Assert.Equal(1, MainWorker.CheckQSOCount(MainWorker.userPathFile));
                Assert.Equal(1, MainWorker.CheckQSOCount(first));
            });
        }

        [Fact]
        public void SortLogOnDateRewritesTheLogInTimeOrder()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // Records are added out of time order, LATE before EARLY, and the file is reopened
                // so the list loads them in that order before sorting.
                MainWorker.AddRecord(new VariablesQSORecord { fldCall = "LATE", fldDateStr = "2026/11/08", fldTimeOnStr = "01:00", fldMode = "CW" }, 0);
                MainWorker.AddRecord(new VariablesQSORecord { fldCall = "EARLY", fldDateStr = "2026/11/07", fldTimeOnStr = "21:00", fldMode = "CW" }, 0);
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                AnswerButton("OK");
                Menu(form, "sortLogOnDateToolStripMenuItem");
                // Sorting puts the earlier date first and renumbers the keys to match.
                Assert.Equal(new[] { "EARLY 1", "LATE 2" }, QSOList.QSOlist.Select(r => r.fldCall + " " + r.fldPrimaryKey));
            });
        }

        [Fact]
        public void SettingsMenusChangeAndSaveTheirSetting()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // Mode and band picks show on their labels; the band item is clicked through its
                // field with PerformClick.
                Menu(form, "mnuModePH");
                Assert.Equal("PH", Find<Label>(form, "lblMode").Text);
                Field<ToolStripMenuItem>(form, "mnuBand40").PerformClick();
                Assert.Equal("40", Find<Label>(form, "lblBand").Text);
                Assert.True(Field<ToolStripMenuItem>(form, "mnuBand40").Checked);
                // 55 answers the phone report prompt. The four answers after it fill the setup
                // prompts in the order call, class, section, check, and the labels show them in
                // upper case in the order call, class, check, section.
                AnswerInput("55");
                Menu(form, "phoneToolStripMenuItem");
                foreach (string answer in new[] { "w9xyz", "a", "wi", "71" })
                    AnswerInput(answer);
                Menu(form, "setupToolStripMenuItem");
                // The second Setup run, with the status field set, takes the four Cancel replies,
                // and the labels must still hold what the first run entered.
                for (int i = 0; i < 4; i++)
                    AnswerButton("Cancel");
                Variables.userPasswordStatus = "3.3";
                Menu(form, "setupToolStripMenuItem");
                Assert.Equal("W9XYZ A 71 WI", string.Join(" ", new[] { "lblUrCall", "lblUrClass", "lblUrCk", "lblUrSec" }.Select(n => Find<Label>(form, n).Text)));
                // Clearing the statics and reloading shows that each value was saved. The status
                // comes back empty, which is why the expected string ends in a space.
                Variables.currentBand = Variables.currentMode = Variables.RSTDefaultPH = Variables.userCall = Variables.userPasswordStatus = "";
                MainWorker.LoadSettings();
                Assert.Equal("40 PH 55 W9XYZ ", string.Join(" ", Variables.currentBand, Variables.currentMode, Variables.RSTDefaultPH, Variables.userCall, Variables.userPasswordStatus));
                // Mode and band go back to CW and 20, and serial-first tab order is turned on. The
                // setting is saved by the close, cleared by hand and loaded again, so the reopened
                // form must show it checked with the serial box first in tab order.
                Menu(form, "mnuModeCW");
                Field<ToolStripMenuItem>(form, "mnuBand20").PerformClick();
                Menu(form, "serialFirstTabOrderToolStripMenuItem");
                form.Close();
                Variables.SerialFirstTabOrder = false;
                MainWorker.LoadSettings();
                form = StartForm();
                Assert.True(Field<ToolStripMenuItem>(form, "serialFirstTabOrderToolStripMenuItem").Checked);
                Assert.Equal(0, Find<TextBox>(form, "txtEntrySerialNoR").TabIndex);
                Menu(form, "serialFirstTabOrderToolStripMenuItem");
            });
        }

        [Fact]
        public void AnUnregisteredLogEndsPastThirtyContacts()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // Thirty contacts are written to the file and loaded, so the one logged through
                // the form is the 31st, one past the unregistered limit of 30.
                for (int i = 0; i < 30; i++)
                    MainWorker.AddRecord(new VariablesQSORecord { fldCall = "K" + i + "AA", fldMode = "CW" }, 0);
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                bool splash = false;
                // The reply records and closes the splash form that appears; after that the main
                // form must be closed or hidden.
                Answer(f => { splash = true; f.Close(); return true; });
                LogContact(form, "W1AW 12A 67 CT");
                Assert.True(splash);
                Assert.True(form.IsDisposed || !form.Visible);
                // LogTheContact turns the file timer on again after the close; only the program's end stops it.
                Field<System.Timers.Timer>(form, "fileTimer").Enabled = false;
            });
        }

        [Fact]
        public void OperatingTimeCountsWhileTracking()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // The second timer is stopped so only the tick called by hand adds time: 3599
                // seconds plus one gives 3600, shown as 01:00:00.
                Field<Timer>(form, "tmrSecond").Enabled = false;
                MainWorker.ContestSecondsElapsed = 3599;
                Find<Button>(form, "btnOpTime").PerformClick();
                Handler(form, "tmrSecond_Tick");
                Assert.Equal("01:00:00", Find<Label>(form, "lblOperatingTime").Text);
                // A second click stops tracking, and the button caption goes back to its start
                // text.
                Find<Button>(form, "btnOpTime").PerformClick();
                Assert.Equal("Start tracking op time", Find<Button>(form, "btnOpTime").Text);
            });
        }
    }
}
