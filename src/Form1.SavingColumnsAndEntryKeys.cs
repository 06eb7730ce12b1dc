/*
 * Implements the Form1 handlers for the main QSO entry screen: a menu command that rebuilds the
 * log database in date and time order, a background add-record path, saving and restoring the main
 * list's column order and widths, and key handling that moves the caret between entry fields. A
 * record entered by the operator is passed to backgroundWorker1 as its argument. DoWork stores it
 * and compares its expected primary key with the one the database assigned, and RunWorkerCompleted
 * uses that outcome to choose a full reopen or an update of the in-memory log. Many handlers turn
 * off fileTimer while they touch the log file or show a modal dialog, then turn it back on, so
 * periodic file polling does not run at the same time. Column layout is kept in two XML settings
 * files keyed by column header text. The NeedToSave flags set here are acted on elsewhere.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Net.NetworkInformation;
using System.Speech.Synthesis;
using System.Windows.Forms;
using System.Xml.Serialization;
#pragma warning disable
namespace ZalleDor
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region "Main Menu"

        /// <summary>
        /// Rebuilds the log file with its records inserted in fldDateStr then fldTimeOnStr order.
        /// It makes a primary backup, reads every record sorted into QSOListTemp, recreates an
        /// empty database at the same path, and re-adds each record. It then reloads the log and
        /// refreshes all derived views. TCP network clients are refused because the database file
        /// must be opened directly.
        /// </summary>
        private void sortLogOnDateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The single & evaluates both flags, and the refusal needs both to be true.
            if (NetworkLogging.TCPNetworkLogging == true & NetworkLogging.TCPNetworkClient == true)
            {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // File polling stays off while the database is closed and recreated. It is switched
            // back on below on every path, including Cancel.
            fileTimer.Enabled = false;
            System.Media.SystemSounds.Asterisk.Play();
            // Only an OK click continues. The dialog result is compared through its string name.
            if (MessageBox.Show("Use this function to sort your log by date and time.\r\n\r\nNote that after you execute this function, if you previously deleted QSO records, some of your QSOs may be assigned new, lower record numbers.\r\n\r\nBefore continuing, please close any other clients connected to:\r\n\r\n" + MainWorker.userPathFile + ".\r\n\r\nOnce executed, this function can not be undone.  If you are uncertain, please first create a backup by clicking File > Export ADIF.\r\n\r\nPlease click OK to continue or Cancel to exit.", "Sort Log on Date", MessageBoxButtons.OKCancel, MessageBoxIcon.Question).ToString() == "OK")
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    Backup.PrimaryBackup();
                    // The sort is done by the query, so the order of re-insertion below is the new
                    // physical order of the records.
                    string sql = "select * from tblcontacts order by fldDateStr, fldTimeOnStr";
                    MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, sql);
                    // The file is replaced only when the sorted read returned as many records as
                    // the loaded log holds. When the counts differ, nothing is rewritten and the
                    // method only restores the timer and cursor.
                    if (QSOListTemp.QSOlistTemp.Count == QSOList.QSOlist.Count)
                    {
                        // The connection is closed before CreateNewAccessDatabase replaces the
                        // file at the same path.
                        AccessDatabaseManager.CloseMDBConnection();
                        MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
                        // The maximum is one more than the record count, so the final increment
                        // (Value equal to Count) stays within range.
                        progressBar1.Maximum = QSOListTemp.QSOlistTemp.Count + 1;
                        progressBar1.Value = 0;
                        progressBar1.Visible = true;
                        foreach (VariablesQSORecord qso in QSOListTemp.QSOlistTemp)
                        {
                            VariablesQSORecord newQSO = qso;
                            // FinalCheckBeforeAdding takes the record by ref and may adjust it
                            // before AddRecord writes it. Mode 1 is passed here, while the
                            // background entry path passes 0.
                            ZalleDor.ADIF.FinalCheckBeforeAdding(ref newQSO);
                            MainWorker.AddRecord(newQSO, 1);
                            progressBar1.Value++;
                        }
                        // The connection is closed again before OpenLogFile reopens the rebuilt
                        // file.
                        AccessDatabaseManager.CloseMDBConnection();
                        // Both the in-memory list and the list view are emptied first, so the
                        // reload does not append to stale entries.
                        QSOList.QSOlist.Clear();
                        listView1.Items.Clear();
                        progressBar1.Visible = false;
                        // Reopening repopulates QSOList. The multiplier, colouring, score and list
                        // refreshes that follow all read from it, so they must run after it.
                        MainWorker.OpenLogFile(MainWorker.userPathFile);
                        UpdateMultiplierListsOnLoad();
                        ColorSectionsWorkedOnLoad();
                        UpdateScoreLabels();
                        MainWorker.ListCallsInMainList(this, listView1, -1);
                        // Afterwards the change is recorded in the edit/delete file and announced
                        // to TCP clients, so other stations reload the rewritten file.
                        MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
                        TellTCPClientsAboutFileChange();
                    }
                }
                catch (Exception ex)
                {
                    // On failure the backup taken above is the way back. The timer, progress bar
                    // and cursor are restored here, and the timer and cursor are set again after
                    // the if block.
                    MessageBox.Show(ex.Message + "\r\n\r\nError sorting log file.");
                    fileTimer.Enabled = true;
                    progressBar1.Visible = false;
                    Cursor = Cursors.Default;
                }
            }
            fileTimer.Enabled = true;
            Cursor = Cursors.Default;

        }

        private void tmrTest_Tick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Adds one QSO record passed as e.Argument, then sets e.Result to "None", "Open", "Update"
        /// or the caught exception for RunWorkerCompleted.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The timer stays off and accessingDatabase stays true until RunWorkerCompleted
                // resets them. An exception here is handed to the completion handler, which tells
                // it and then treats that as an update.
                fileTimer.Enabled = false;
                accessingDatabase = true;
                // The argument must be a VariablesQSORecord. Any other type gives null, and the
                // exception that follows is reported through e.Result.
                VariablesQSORecord qso = e.Argument as VariablesQSORecord;

                MainWorker.AddRecord(qso, 0);
                // Both counters are advanced only after AddRecord returns without throwing.
                MainWorker.LastLoadedPrimaryKeyNumberIncrement += 1;
                MainWorker.CCounter += 1;
                e.Result = "None";
                // Looks up the primary key the database actually gave this record, matched by
                // call, date and time on, and compares it with the key the record was expected to
                // receive.
                int tempPK = MainWorker.DetermineLastIndexNumberEntered(MainWorker.userPathFile, qso.fldCall, qso.fldDateStr, qso.fldTimeOnStr);
                // A match leaves "None", so the in-memory log is already correct. For example, an
                // expected key of 120 with a stored key of 118 gives "Open", and a stored key of
                // 123 gives "Update".
                if (tempPK != qso.fldPrimaryKey)
                {
                    if (tempPK < qso.fldPrimaryKey)
                    {
                        e.Result = "Open";
                    }
                    else
                    {
                        e.Result = "Update";
                    }
                }
                // Post-entry work runs only after the result is decided. It receives the call and
                // frequency entry boxes.
                MainWorker.PostEnterProcessing(this, txtEntryCall, txtEntryFrequency);
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Acts on the outcome from DoWork. "None" only releases the timer and the
        /// accessingDatabase flag. "Open" reopens the log file, and any other result, including an
        /// exception, updates it. Both of those branches then rebuild multipliers, section colours,
        /// scores and the main list.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // For an exception result, result is null, so the checks below fall through to the
                // UpdateLogFile branch after the message is shown.
                string result = e.Result as string;
                if (e.Result is Exception)
                    MessageBox.Show(((Exception)e.Result).Message + "\r\n\r\nError adding this contact to the log file.");
                if (result == "None")
                {
                    fileTimer.Enabled = true;
                    accessingDatabase = false;
                    return;
                }
                if (result == "Open")
                {
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                }
                else
                {
                    MainWorker.UpdateLogFile(MainWorker.userPathFile);
                }
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                MainWorker.ListCallsInMainList(this, listView1, -1);
                fileTimer.Enabled = true;
                accessingDatabase = false;
            }
            catch
            {
                // Whatever fails during the refresh, polling is re-enabled and the database flag
                // is cleared, so the form is not left locked.
                fileTimer.Enabled = true;
                accessingDatabase = false;
            }
        }

        /// <summary>
        /// Records whether the latest mouse press on the list was a right-click. The flag is
        /// cleared on every press, so a left-click always resets it. The flag is read elsewhere.
        /// </summary>
        private void listView1_MouseDown(object sender, MouseEventArgs e)
        {
            Listview1RightClickDetect = false;
            // The button is compared by its enum name. Only the single value Right matches.
            if (e.Button.ToString() == "Right")
            {
                Listview1RightClickDetect = true;
            }
        }

        #endregion "Main Menu"


        /// <summary>
        /// Flips the fill-on-tab setting and then copies the new value to the menu check mark, so
        /// the two cannot drift apart.
        /// </summary>
        private void fillFieldsWhenTabbingFromCallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Variables.FillFieldsWhenTabbingFromCall == true)
            {
                Variables.FillFieldsWhenTabbingFromCall = false;
            }
            else
            {
                Variables.FillFieldsWhenTabbingFromCall = true;
            }
            fillFieldsWhenTabbingFromCallToolStripMenuItem.Checked = Variables.FillFieldsWhenTabbingFromCall;

        }
        /// <summary>
        /// Prefills the entry fields after tabbing out of the call field. Band and mode are written
        /// only while the rig is not being polled. Signal reports are 599 for mode "CW" and 59 for
        /// every other mode string. Date and time come from the UTC clock.
        /// </summary>
        private void FillFieldsWhenTabbingFromCallField()
        {
            if (RigInterface.PollingRig == false)
            {
                txtEntryBand.Text = Variables.currentBand;
                txtEntryMode.Text = Variables.currentMode;
            }
            if (Variables.currentMode == "CW")
            {
                txtEntryRSTR.Text = "599";
                txtEntryRSTS.Text = "599";
            }
            else
            {
                txtEntryRSTR.Text = "59";
                txtEntryRSTS.Text = "59";
            }
            DateTime timeNow = DateTime.UtcNow;
            // In a custom format string, "/" is the culture's date separator, so the separator
            // shown follows the current culture.
            txtEntryDate.Text = timeNow.ToString("yyyy/MM/dd");
            // The time is copied from the UTC clock label rather than formatted from timeNow, so
            // it matches what the operator sees on screen.
            txtEntryTimeOn.Text = lblTimeUTC.Text;
        }

        #region "ColumnOrderPreferences"

        /// <summary>
        /// Column events raised while LoadingForm1 is true are ignored, so only changes made after
        /// loading mark the order for saving.
        /// </summary>
        private void listView1_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            if (LoadingForm1 == false)
            {
                NeedToSaveColumnOrder = true;
            }
        }

        /// <summary>
        /// Writes each column's DisplayIndex under its header text to MainListColumnOrder.xml.
        /// Header text is the key, so each column keeps its own entry only while headers differ.
        /// </summary>
        private void SaveColumnOrder()
        {
            UserPreferencesGeneric userPreferences = new UserPreferencesGeneric();
            for (int x = 0; x <= listView1.Columns.Count - 1; x++)
            {
                userPreferences.UpdateUserPreferences(listView1.Columns[x].Text, listView1.Columns[x].DisplayIndex.ToString());
            }
            userPreferences.SaveSettingsFile(MainWorker.userPathSettings + @"\MainListColumnOrder.xml");
        }

        /// <summary>
        /// Restores display positions from MainListColumnOrder.xml when the file exists. A column
        /// with no stored entry (the "" default) or a non-integer value keeps its current position.
        /// </summary>
        private void LoadColumnOrder()
        {
            if (ApplicationPath.FileExists(MainWorker.userPathSettings + @"\MainListColumnOrder.xml") == true)
            {
                UserPreferencesGeneric userPreferences = new UserPreferencesGeneric();
                userPreferences.LoadSettingsFile(MainWorker.userPathSettings + @"\MainListColumnOrder.xml");
                for (int x = 0; x <= listView1.Columns.Count - 1; x++)
                {
                    string userprefdata = userPreferences.GetUserPerferences(listView1.Columns[x].Text, "");
                    if (userprefdata.Length > 0)
                    {
                        int displayorder = 0;
                        if (int.TryParse(userprefdata, out displayorder))
                        {
                            listView1.Columns[x].DisplayIndex = displayorder;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// As with reordering, width changes made while LoadingForm1 is true do not set the save
        /// flag.
        /// </summary>
        private void listView1_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (LoadingForm1 == false)
            {
                NeedToSaveColumnWidth = true;
            }
        }

        /// <summary>
        /// Stores widths normalised to a 1920-pixel-wide form. The value saved is the column width
        /// / (form width / screen width) * (1920 / screen width), which equals column width * 1920
        /// / form width. For example, a 960-wide form on a 1280-wide screen gives widthScale 0.75
        /// and multiplier 1.5, so a 120-pixel column is stored as 240.
        /// </summary>
        private void SaveColumnWidth()
        {
            // Saving is skipped while the form is minimised, because the form's Width then would
            // distort every stored value.
            if (WindowState != FormWindowState.Minimized)
            {
                UserPreferencesGeneric userPreferences = new UserPreferencesGeneric();
                double displayMultiplier = 1920f / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
                double widthScale = (float)Width / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
                for (int x = 0; x <= listView1.Columns.Count - 1; x++)
                {
                    // Math.Round with 0 digits yields a whole number, so the stored text parses
                    // with int.TryParse in LoadColumnWidth.
                    userPreferences.UpdateUserPreferences(listView1.Columns[x].Text, Math.Round(listView1.Columns[x].Width / widthScale * displayMultiplier, 0).ToString());
                }
                userPreferences.SaveSettingsFile(MainWorker.userPathSettings + @"\MainListColumnWidth.xml");
            }
        }

        /// <summary>
        /// Loads the stored widths, reversing the normalisation applied in SaveColumnWidth.
        /// </summary>
        private void LoadColumnWidth()
        {
            if (ApplicationPath.FileExists(MainWorker.userPathSettings + @"\MainListColumnWidth.xml") == true)
            {
                UserPreferencesGeneric userPreferences = new UserPreferencesGeneric();
                userPreferences.LoadSettingsFile(MainWorker.userPathSettings + @"\MainListColumnWidth.xml");
                for (int x = 0; x <= listView1.Columns.Count - 1; x++)
                {
                    string userprefdata = userPreferences.GetUserPerferences(listView1.Columns[x].Text, "");
                    if (userprefdata.Length > 0)
                    {
                        int width = 0;
                        if (int.TryParse(userprefdata, out width))
                        {
                            // Scales the stored value by the current form width. A stored 240
                            // becomes 120 on a 960-wide form and 150 on a 1200-wide form, so
                            // columns keep their share of the window.
                            listView1.Columns[x].Width = (int)Math.Round(width * (double)Width / 1920);
                        }
                    }
                }
            }
        }

        #endregion "ColumnOrderPreferences"


        #region "Text_Entry_Fields"

        /// <summary>
        /// Shared Enter handler for the entry text boxes. It highlights the focused box and, when
        /// voice navigation is on, plays a prompt file from the shared folder. At level 1 only the
        /// call field speaks, playing Call.wav. At level 2 each field plays a .wav named after its
        /// control name.
        /// </summary>
        private void TextEntryGenericEnterEvent(object sender, EventArgs e)
        {
            TextBox sendingTextBox = (TextBox)sender;
            // The colour is assigned only when it differs, which avoids a needless repaint.
            if (sendingTextBox.BackColor != Variables.ActiveTextBoxBackColor)
            {
                sendingTextBox.BackColor = Variables.ActiveTextBoxBackColor;
            }

            if (Variables.VoiceNavigationEnabled > 0)
            {
                SoundPlayer vsp = new SoundPlayer();
                if (Variables.VoiceNavigationEnabled == 1)
                {
                    if (sendingTextBox.Name == "txtEntryCall" & ApplicationPath.FileExists(MainWorker.userPathShared + @"\" + "Call.wav") == true)
                    {
                        vsp.SoundLocation = MainWorker.userPathShared + @"\" + "Call.wav";
                        vsp.Play();
                    }
                }
                // Drops the first eight characters, the length of "txtEntry", so txtEntryGrid
                // yields "Grid" and plays Grid.wav. Every text box wired to this handler needs a
                // name of at least eight characters, because this runs for both levels.
                string prompt = sendingTextBox.Name.Substring(8);
                if (Variables.VoiceNavigationEnabled == 2)
                {
                    // A missing prompt file is skipped silently, so a field can be left without a
                    // recording.
                    if (ApplicationPath.FileExists(MainWorker.userPathShared + @"\" + prompt + ".wav") == true)
                    {
                        vsp.SoundLocation = MainWorker.userPathShared + @"\" + prompt + ".wav";
                        vsp.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Shared Leave handler that restores the normal background colour set on entry.
        /// </summary>
        private void TextEntryGenericLeaveEvent(object sender, EventArgs e)
        {
            TextBox sendingTextBox = (TextBox)sender;
            if (sendingTextBox.BackColor != Variables.TextBoxBackColor)
            {
                sendingTextBox.BackColor = Variables.TextBoxBackColor;
            }
        }

        #endregion

        #region "txtEntry Function Blocks"

        /// <summary>
        /// Most entry fields only forward to the shared key handler. The check, precedence and
        /// serial-number handlers also redirect certain keys to the next field.
        /// </summary>
        private void txtEntryAge_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryARCI_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryBand_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        /// <summary>
        /// In the check field, any key other than backspace (8), Enter (13), an already-cancelled
        /// key (0) or a digit moves to the section field. That key becomes the section's whole
        /// text, and the caret is placed after it. Typing "72" stays here, while typing "E" moves
        /// on with the section set to "E".
        /// </summary>
        private void txtEntryCheck_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            // Runs after the shared handler, so the tests below see the character as CapitalForce
            // leaves it.
            StringFunctions.CapitalForce(e);
            if (!(e.KeyChar == 8))
            {
                if (!(e.KeyChar == Convert.ToChar(13)))
                {
                    if (!(e.KeyChar == 0))
                    {
                        if (e.KeyChar < '0' || e.KeyChar > '9')
                        {
                            txtEntrySection.Text = e.KeyChar.ToString();
                            txtEntrySection.SelectionLength = 0;
                            txtEntrySection.SelectionStart = txtEntrySection.TextLength;
                            // Setting KeyChar to 0 and Handled to true stops the check field from
                            // also receiving the character.
                            e.KeyChar = Convert.ToChar(0);
                            e.Handled = true;
                            txtEntrySection.Focus();
                        }
                    }
                }
            }
        }
        private void txtEntryComments_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryContinent_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryCountyR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryCQZone_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryFists_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryFrequency_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryIARUzone_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryIOTA_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryITUz_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryLightHouse_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryMode_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryNameR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther1_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther2_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther3_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther4_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther5_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther6_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther7_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther8_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryPoints_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryPower_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        /// <summary>
        /// Two modes are handled. With serial-first order off, a digit ('0' to '9', codes 48 to 57)
        /// jumps to the check field as its first character. With serial-first order on, the second
        /// key typed here goes to an empty call field.
        /// </summary>
        private void txtEntryPrecedence_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            StringFunctions.CapitalForce(e);
            if (serialFirstTabOrderToolStripMenuItem.Checked == false)
            {
                if (!(e.KeyChar == 8))
                {
                    if (e.KeyChar != Convert.ToChar(13))
                    {
                        if (e.KeyChar != Convert.ToChar(0))
                        {
                            if (e.KeyChar > Convert.ToChar(47))
                            {
                                if (e.KeyChar < Convert.ToChar(58))
                                {
                                    txtEntryCheck.Text = e.KeyChar.ToString();
                                    txtEntryCheck.SelectionLength = 0;
                                    txtEntryCheck.SelectionStart = txtEntryCheck.TextLength;
                                    e.KeyChar = Convert.ToChar(0);
                                    e.Handled = true;
                                    txtEntryCheck.Focus();
                                }
                            }
                        }
                    }
                }
            }
            // KeyPress fires before the character is inserted, so a length of 1 means this is the
            // second keystroke. For example, with precedence "A" and an empty call field, typing
            // "W" sets the call to "W".
            if (txtEntryPrecedence.TextLength == 1 & serialFirstTabOrderToolStripMenuItem.Checked == true)
            {
                if (!(e.KeyChar == 8))
                {
                    if (e.KeyChar != Convert.ToChar(13))
                    {
                        if (e.KeyChar != Convert.ToChar(0))
                        {
                            if (txtEntryCall.TextLength == 0)
                            {
                                // The two branches above cannot both run, since they require
                                // opposite menu states. This Handled test therefore only reflects
                                // the shared handler and CapitalForce.
                                if (e.Handled == false)
                                {
                                    txtEntryCall.Text = e.KeyChar.ToString();
                                    txtEntryCall.SelectionLength = 0;
                                    txtEntryCall.SelectionStart = txtEntryCall.TextLength;
                                    e.KeyChar = Convert.ToChar(0);
                                    e.Handled = true;
                                    txtEntryCall.Focus();
                                }
                            }
                        }
                    }
                }
            }
        }
        private void txtEntryPrefix_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryPropMode_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQSLConfByR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQSLConfByS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQSLR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQSLS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQTHGroup_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryRSTR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryRSTS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntrySatName_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        /// <summary>
        /// In the received serial field, any non-digit other than backspace, Enter or a cancelled
        /// key starts the precedence field. Serial "123" followed by "A" leaves the serial as "123"
        /// and sets the precedence to "A".
        /// </summary>
        private void txtEntrySerialNoR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            StringFunctions.CapitalForce(e);
            if (!(e.KeyChar == 8))
            {
                if (e.KeyChar != Convert.ToChar(13))
                {
                    if (e.KeyChar != Convert.ToChar(0))
                    {
                        if (e.KeyChar < '0' || e.KeyChar > '9')
                        {
                            txtEntryPrecedence.Text = e.KeyChar.ToString();
                            txtEntryPrecedence.SelectionLength = 0;
                            txtEntryPrecedence.SelectionStart = txtEntryPrecedence.TextLength;
                            e.KeyChar = Convert.ToChar(0);
                            e.Handled = true;
                            txtEntryPrecedence.Focus();
                        }
                    }
                }
            }
        }
        private void txtEntrySPC_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntrySpcNum_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntry1010_TextChanged(object sender, EventArgs e)
        {

        }
        private void txtEntry1010_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryState_TextChanged(object sender, EventArgs e)
        {
        }

        private void txtEntryState_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryTimeOff_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryCategory_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        #endregion "txtEntry Function Blocks"


        /// <summary>
        /// Polling is paused while the modal voice navigation dialog is open and resumed when it
        /// closes. The statistics dialog below does the same.
        /// </summary>
        private void voiceNavigationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false; 
            frmVoiceNavigation FormVoiceNavigation = new frmVoiceNavigation();
            FormVoiceNavigation.ShowDialog();
            fileTimer.Enabled = true;
        }

        private void statisticsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            var FormStatistics = new frmStatistics();
            FormStatistics.ShowDialog();
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// The frequency privileges, country list, graph and section map windows are modeless, so
        /// polling continues while they are open.
        /// </summary>
        private void frequencyPrivilegesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmFrequencyPrivileges FormFrequencyPrivileges = new frmFrequencyPrivileges();
            FormFrequencyPrivileges.Show();
        }
        private void countryListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCountryList FormCountryList = new frmCountryList();
            FormCountryList.Show();
        }
        private void graphToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            frmGraph FormGraph = new frmGraph();
            FormGraph.Show();
        }
        private void mapToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            frmSectionMap FormSectionMap = new frmSectionMap();
            FormSectionMap.Show();
        }

        /// <summary>
        /// Counts registration attempts in a byte counter and shows the splash form for entry. When
        /// userPasswordStatus already equals "3.3", a Yes/No confirmation comes first, with No as
        /// the default button. If a third attempt (counter above 2) ends with the status still
        /// different, the form is closed and the application exits.
        /// </summary>
        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            SoftwareRegisterIterationCounter = (byte)(SoftwareRegisterIterationCounter + 1);
            if (Variables.userPasswordStatus != "3.3")
            {
                frmSplash FormSplash = new frmSplash();
                FormSplash.ShowDialog();
                UpdateTitleBar();
            }
            else
            {
                if (MessageBox.Show("This software is already registered.  If you would like to update the software for a new callsign, please click Yes.  Otherwise, click No.\r\n\r\n" + "Proceeding will temporarily place this program in an unregistered status until you enter your new callsign and a new, valid password for the callsign you wish to register!\r\n\r\nPlease be sure you have already received a NEW password for the callsign you wish to register from us before continuing.  Otherwise, you will revert to the 30 contact limit.\r\n\r\n" + "Only click Yes if you are sure you wish to proceed!", "Software Already Registered!", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    frmSplash FormSplash = new frmSplash();
                    FormSplash.ShowDialog();
                    UpdateTitleBar();
                }
            }
            // The check comes after the splash form, so the attempt just made counts. Clicks one
            // and two are allowed, and the third failure ends the program.
            if (SoftwareRegisterIterationCounter > 2 && Variables.userPasswordStatus != "3.3")
            {
                MessageBox.Show("There were too many invalid attempts.  Please restart this program to try again.", "Please Resart to Try Again", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CloseForm1Routine();
                Dispose();
                Application.Exit();
            }
            if (Variables.userPasswordStatus == "3.3")
            {
                // Any attempt that leaves the status at "3.3" clears the counter, so later
                // attempts start again from zero.
                SoftwareRegisterIterationCounter = 0;
            }
            fileTimer.Enabled = true;
        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }



        private void txtEntryClass_Leave(object sender, EventArgs e)
        {

            // The class is validated only when something was typed, so tabbing through an empty
            // field triggers no check.
            if (txtEntryClass.TextLength > 0)
            {
                CheckClass();
            }
        }



        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Toggles operating-time tracking and the button caption. Stopping appends the date and
        /// time of the last QSO in QSOlist to lblDialogue, if the log has any entries. Starting
        /// clears lblDialogue.
        /// </summary>
        private void btnOpTime_Click(object sender, EventArgs e)
        {
            if (TrackOperatingTime == true)
            {
                TrackOperatingTime = false;
                btnOpTime.Text = "Start tracking op time";
                if (QSOList.QSOlist.Count > 0)
                {
                    lblDialogue.Text = lblDialogue.Text + "Last QSO Logged:\r\n" + QSOList.QSOlist[(QSOList.QSOlist.Count - 1)].fldDateStr + "\r\n" + QSOList.QSOlist[(QSOList.QSOlist.Count - 1)].fldTimeOnStr;
                }
            }
            else
            {
                TrackOperatingTime = true;
                btnOpTime.Text = "Stop tracking op time";
                lblDialogue.Text = "";
            }
            // Focus returns to the first field of the current tab order: the call field normally,
            // or the received serial field when serial-first order is checked.
            if (serialFirstTabOrderToolStripMenuItem.Checked == false)
            {
                txtEntryCall.Focus();
            }
            else
            {
                txtEntrySerialNoR.Focus();
            }
        }
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MiscellaneousFunctions.DisplayHelpAbout();
        }

        /// <summary>
        /// Shows the getting-started text and opens the help page in the default browser only on
        /// Yes.
        /// </summary>
        private void veiwOnlineHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("If you are just getting started with FENVIDEX's ARRL November Sweepstakes Contest Log and you need additional help, you'll find the online help resources useful, but please don’t begin there!\r\n\r\n" + "First, please enter some test contacts, try some of the settings and see what happens.\r\n\r\n" + "After using FENVIDEX's ARRL November Sweepstakes Contest Log for just a few minutes, I hope that you will find the basic features very easy and intuitive.\r\n\r\n" + "The best way to learn is by experience.  Once you get the feel of the software, you'll likely find that you won't need any additional help at all!\r\n\r\n" + "To enter a contact, just type the data in the appropriate fields and press enter.\r\n\r\n" + "You can move from one field to the next by pressing space bar or tab.\r\n\r\n" + "To edit or delete a contact, just click on it and then click the appropriate command button that appears.\r\n\r\n" + "To clear all the fields at once, press Esc.\r\n\r\n" + "After the contest, to submit your entry, just click File > Write Cabrillo (Contest Submittal) from the menu options, complete the form that appears and e-mail the file that is created.\r\n\r\n" + "After experimenting, to clear your test data and start a new contest, click File > New.\r\n\r\n" + "If you would like to proceed to the online help page now for lots more details, please click Yes.", "Proceed To Online Help?  Much of what you need to know is right here!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Process.Start("http://www.fenvidex.example/help");
            }
        }

        /// <summary>
        /// Rebuilds the worked-multiplier list and lstCountryWorked from the whole log. Each
        /// distinct non-null, non-empty section except "DX" is added once, in first-seen order.
        /// Sections CT, CT, DX and "" add only CT.
        /// </summary>
        private void UpdateMultiplierListsOnLoad()
        {
            // Both the list box and OtherMultipliers160 are cleared first, so repeated reloads do
            // not duplicate entries.
            FormFunctions.SetClearAllListboxTextItems(this, lstCountryWorked);
            OtherMultiplierLists.OtherMultipliers160.Clear();
            for (int x = 0; x <= QSOList.QSOlist.Count - 1; x++)
            {
                if (QSOList.QSOlist[x].fldSection != null && QSOList.QSOlist[x].fldSection.Length > 0 && !(OtherMultiplierLists.OtherMultipliers160.Contains(QSOList.QSOlist[x].fldSection)) && QSOList.QSOlist[x].fldSection != "DX")
                {
                    OtherMultiplierLists.OtherMultipliers160.Add(QSOList.QSOlist[x].fldSection);
                    FormFunctions.SetAddTextListboxItem(this, lstCountryWorked, QSOList.QSOlist[x].fldSection);
                }
            }
        }

        /// <summary>
        /// Adds one record's section using the same filter as UpdateMultiplierListsOnLoad, keeping
        /// the list and list box in step after a single entry. The two filters must stay identical.
        /// </summary>
        private void UpdateMultiplierListsSingle(VariablesQSORecord qso)
        {
            if (qso.fldSection != null && qso.fldSection.Length > 0 && !(OtherMultiplierLists.OtherMultipliers160.Contains(qso.fldSection)) && qso.fldSection != "DX")
            {
                OtherMultiplierLists.OtherMultipliers160.Add(qso.fldSection);
                FormFunctions.SetAddTextListboxItem(this, lstCountryWorked, qso.fldSection);
            }
        }
        /// <summary>
        /// Prompts for the CW report default, prefilled with the current value. An empty reply
        /// keeps the old default. The phone and digital handlers below work the same way.
        /// </summary>
        private void cWToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string response = Variables.RSTDefaultCW;
            System.Media.SystemSounds.Beep.Play();
            InputBox.Display("CW RST Default?", "Please enter the RST default you would like to use for CW.", ref response);
            if (response.Length > 0)
            {
                Variables.RSTDefaultCW = response;
            }
            fileTimer.Enabled = true;
        }

        private void phoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string response = Variables.RSTDefaultPH;
            System.Media.SystemSounds.Beep.Play();
            InputBox.Display("Phone RS Default?", "Please enter the RS default you would like to use for Phone.", ref response);
            if (response.Length > 0)
            {
                Variables.RSTDefaultPH = response;
            }
            fileTimer.Enabled = true;
        }

        private void digitalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string response = Variables.RSTDefaultDIG;
            System.Media.SystemSounds.Beep.Play();
            InputBox.Display("Digital RST Default?", "Please enter the RST default you would like to use for Digital.", ref response);
            if (response.Length > 0)
            {
                Variables.RSTDefaultDIG = response;
            }
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// On entering the received report field, this skips it or fills empty report fields with
        /// the default for the current mode's class. RigInterface.PH_CWorDig returns "CW", "PH" or
        /// "DIG", and any other class leaves the field empty.
        /// </summary>
        private void txtEntryRSTR_Enter(object sender, EventArgs e)
        {
            // && binds tighter than ||, so the field is skipped when reports are not recorded at
            // all, or when it already has text and leap-over is on.
            if (Variables.RecordRST == false || txtEntryRSTR.Text.Length > 0 & Variables.LeapOverRSTFields == true)
            {
                SendKeys.Send("{tab}");
                return;
            }
            if (txtEntryRSTR.Text.Length == 0)
            {
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW")
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultCW;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultPH;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultDIG;
                }
                // With leap-over on, the Tab is queued right after filling. The sent-report fill
                // below still runs before the queued key moves focus.
                if (Variables.LeapOverRSTFields == true)
                {
                    SendKeys.Send("{tab}");
                }
            }
            // The sent report is filled independently, so it is set even when the received field
            // already had text.
            if (txtEntryRSTS.TextLength == 0)
            {
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW")
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultCW;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultPH;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultDIG;
                }
            }
        }
    }

}
