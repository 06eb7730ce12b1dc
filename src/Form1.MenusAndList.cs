/*
 * Handles the main form's mode menu, file menu, list view and entry-box events, including
 * switching the log between database files, importing and exporting ADIF, and editing, deleting or
 * de-duplicating records. Most file-changing handlers follow one pattern: turn off fileTimer,
 * change or reload the database through AccessDatabaseManager and MainWorker.OpenLogFile, then
 * redraw the multiplier lists, section colors, score labels and listView1, and turn fileTimer back
 * on. With TCP network logging on, a client instance refuses whole-file operations, and edits and
 * deletes are sent as tagged strings through NBaC rather than written to the file. fileTimer_Tick
 * polls the shared log file between these operations and reloads when another client has changed
 * it. State is shared through the static MainWorker, Variables, QSOList and NetworkLogging classes
 * rather than passed between methods.
 */
using System;
using System.IO.Ports;
using System.Media;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

using System.IO;
using System.Net.Http;

namespace ZalleDor
{
    public partial class Form1 : System.Windows.Forms.Form
    {

        #region _Mode_Menu_Items_

        /// <summary>
        /// Sets the mode string before calling mnuModeChangeActions, because that routine reads
        /// Variables.currentMode for the mode label. This item is checked only afterwards, since
        /// that routine unchecks all three mode items.
        /// </summary>
        private void mnuModeDIG_Click(object sender, System.EventArgs e)
        {
            Variables.currentMode = "DIG";
            mnuModeChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuModeDIG, true);
        }

        /// <summary>
        /// Shared by the mode menu handlers after they set Variables.currentMode. It clears the
        /// menu checks, refreshes the band and mode display, and stops any CW output or keyboard
        /// sending left over from the previous mode. The caller is responsible for re-checking its
        /// own menu item.
        /// </summary>
        public void mnuModeChangeActions()
        {
            mnuModeChecksClear();
            UpdateBandAndModeStatus();
            // The label shows the PH, CW or DIG category that RigInterface.PH_CWorDig derives from
            // the mode, not the raw mode string.
            FormFunctions.SetTextToControl(this, lblMode, RigInterface.PH_CWorDig(Variables.currentMode), 0, true);
            // When CW keying and the phone voice keyer are set to the same COM port name, the CW
            // port, the Winkey and the phone port are all closed on every mode change.
            if (CW.comPortName == PhoneWaves.comPortName)
            {
                CW.ClosePort();
                Winkey.CloseWinkey();
                PhoneWaves.ClosePort();
            }
            // Keyboard sending is cancelled and its small dialogue label hidden, so the label does
            // not stay on screen after the mode changes.
            if (CW.keyboardSending == true)
            { 
                CW.keyboardSending = false;
                lblSmallDialogue.Visible = false;
            }
            // The loop delay timer and message repeat are turned off before StopSendingNow, so no
            // repeated message starts again after the current send is stopped.
            LooptimerDelay.Enabled = false;
            CW.RepeatOn = false;
            CW.StopSendingNow();

        }

        private void mnuModeChecksClear()
        {
            FormFunctions.SetMenuItemSafe(this, mnuModeCW, false);
            FormFunctions.SetMenuItemSafe(this, mnuModePH, false);
            FormFunctions.SetMenuItemSafe(this, mnuModeDIG, false);
        }

        /// <summary>
        /// Used at startup to check the menu item that matches the saved mode. Unlike
        /// mnuModeChangeActions, it clears no checks and closes no ports. If the derived category
        /// is none of PH, CW or DIG, no item is checked.
        /// </summary>
        public void mnuModeCheckOnStartup()
        {
            FormFunctions.SetTextToControl(this, lblMode, RigInterface.PH_CWorDig(Variables.currentMode), 0, true);
            if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
            {
                FormFunctions.SetMenuItemSafe(this, mnuModePH, true);
            }
            if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW")
            {
                FormFunctions.SetMenuItemSafe(this, mnuModeCW, true);
            }
            if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
            {
                FormFunctions.SetMenuItemSafe(this, mnuModeDIG, true);
            }
        }
        #endregion


        #region _File_Menu_Items_

        /// <summary>
        /// Copies the current .mdb log to a name the user picks and makes that copy the active log.
        /// A TCP network client is refused because it has no direct access to the database file.
        /// </summary>
        private void archiveLogToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (NetworkLogging.TCPNetworkLogging == true && NetworkLogging.TCPNetworkClient == true)
            {
                _ = MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The poll is stopped so it cannot query the database while the connection is closed
            // and the file is being copied.
            fileTimer.Enabled = false;
            SaveFileDialog SaveDialog = new SaveFileDialog();

            SaveDialog.InitialDirectory = MainWorker.userPathSettings;
            SaveDialog.FileName = "LogData";
            SaveDialog.Filter = "MDB files (*.mdb)|*.mdb";
            SaveDialog.FilterIndex = 1;
            SaveDialog.RestoreDirectory = true;
            string myNewlyNamedFile = "";
            #region _Newly_Named_File_
            if (SaveDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The connection is closed before the copy so the source file is not held open
                    // while it is copied.
                    AccessDatabaseManager.CloseMDBConnection();
                    myNewlyNamedFile = SaveDialog.FileName;

                    ApplicationPath.CopyFile(MainWorker.userPathFile, myNewlyNamedFile);

                    // From this point on, the copy is the active log. The old file is not touched
                    // again by this handler.
                    MainWorker.userPathFile = myNewlyNamedFile;
                    // Any connection is closed again before a persistent connection is opened on
                    // the new path, so only one file is held open.
                    AccessDatabaseManager.CloseMDBConnection();
                    AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile);
                    MainWorker.OpenLogFile(MainWorker.userPathFile);

                    // The menu caption shows the path of whichever file is now active; the
                    // new-database and open handlers update it in the same way.
                    this.mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Contest with the &Current Database File: (" + MainWorker.userPathFile + ")";

                    // Settings are saved so the new path is the one used the next time the program
                    // starts.
                    MainWorker.SaveSettings();

                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();

                    // The last edit/delete stamp is set in UTC using the format yyyy/MM/dd
                    // HH:mm:ss.
                    MainWorker.LastEditDeleteWriteDateString = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message + "\r\n\r\nError saving file to a new location.");
                }
            }
            #endregion
            // The timer is turned back on on every path, whether the user cancelled, the copy
            // succeeded or it threw.
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Imports an ADIF file into the current log and redraws everything from the file. A TCP
        /// network client is refused because it needs direct file access.
        /// </summary>
        private void mnuImportAdif_Click(object sender, System.EventArgs e)
        {
            if (NetworkLogging.TCPNetworkLogging == true && NetworkLogging.TCPNetworkClient == true)
            {
                _ = MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // This warning is shown before the file dialog, so it appears even if the user then
            // cancels.
            _ = MessageBox.Show("If you have multiple clients connected to the database, please first close them before continuing.\r\n\r\nSince contest exchange fields are dynamic, reused and named in versatile ways, depending on the contest, ADIF imports may only be fully compatible from the newer C# versions of my software.  Some fields may not import from the older VB6 versions, or programs written by others.", "Please Be Sure Only One Client is Connected During Import", MessageBoxButtons.OK, MessageBoxIcon.Information);

            this.fileTimer.Enabled = false;
            OpenFileDialog OpenDialog = new OpenFileDialog();
            OpenDialog.InitialDirectory = MainWorker.userPathSettings;
            OpenDialog.Filter = "ADIF files (*.adi)|*.adi|All files (*.*)|*.*";
            OpenDialog.FilterIndex = 1;
            OpenDialog.RestoreDirectory = true;

            if (OpenDialog.ShowDialog() == DialogResult.OK)
            {
                // The wait cursor is set and DoEvents lets it repaint before the import blocks the
                // UI thread.
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();

                // progressBar1 is passed to show import progress.
                ADIF.ImportADIFFile(OpenDialog.FileName, progressBar1,null);

                // The whole log is reloaded from the file, so the imported records appear in the
                // lists and the score.
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                MainWorker.ListCallsInMainList(this, this.listView1, -1);
                this.Cursor = Cursors.Default;

                // If we are here, we are working as an independent server with directly connected Network Clients
                TellTCPClientsAboutFileChange();
            }

            this.fileTimer.Enabled = true;
        }

        /// <summary>
        /// Writes the log out as an ADIF file. Unlike import, this handler makes no TCP client
        /// check and does not reload or change the active log.
        /// </summary>
        private void mnuExportADIF_Click(object sender, System.EventArgs e)
        {
            this.fileTimer.Enabled = false;
            SaveFileDialog SaveDialog = new SaveFileDialog();
            SaveDialog.InitialDirectory = MainWorker.userPathSettings;
            SaveDialog.Filter = "ADIF files (*.adi)|*.adi|All files (*.*)|*.*";
            // This is the file name suggested in the save dialog.
            SaveDialog.FileName = "ARRL-SS.adi";
            SaveDialog.FilterIndex = 1;
            SaveDialog.RestoreDirectory = true;

            if (SaveDialog.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();
                string outputFilePath = SaveDialog.FileName;

                // progressBar1 is passed to show progress while the file is written.
                ADIF.ExportADIFFile(outputFilePath, progressBar1, true, false);

                // The completion message repeats the chosen path, including the file name.
                _ = MessageBox.Show("The file was written to the directory" + ":" + "\r\n\r\n" + outputFilePath + ".", "ADIF Export Complete.", MessageBoxButtons.OK, MessageBoxIcon.Information);

                this.Cursor = Cursors.Default;
            }
            this.fileTimer.Enabled = true;
        }

        /// <summary>
        /// Erases the current database file and starts an empty log at the same path. The user must
        /// type YES; the check is made after ToUpper, so "yes" or "Yes" is accepted but "y" is not.
        /// </summary>
        private void mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (NetworkLogging.TCPNetworkLogging == true && NetworkLogging.TCPNetworkClient == true)
            {
                _ = MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            this.fileTimer.Enabled = false;
            string answer = "";
            // An audible beep accompanies the destructive-action prompt.
            SystemSounds.Beep.Play();

            InputBox.Display("Are you sure?", "Warning - this will permanently erase the data that resides in " + MainWorker.userPathFile + ".\r\n\r\nIf you are sure you would like to proceed, please type YES.", ref answer);

            if (answer.ToUpper() == "YES")
            {
                try
                {
                    // Operating-time tracking is stopped and the elapsed contest seconds are
                    // zeroed, and the time display is refreshed, before the data is wiped.
                    TrackOperatingTime = false;
                    MainWorker.ContestSecondsElapsed = 0;
                    UpdateTotalOperatingTime();

                    // The connection is closed before CreateNewAccessDatabase rebuilds the file at
                    // the same path.
                    AccessDatabaseManager.CloseMDBConnection();
                    // The in-memory QSO list and the list view are cleared so no rows from the
                    // erased log remain on screen.
                    QSOList.QSOlist.Clear();
                    listView1.Items.Clear();
                    MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
                    // Both last-loaded primary-key counters go back to 0 together with the emptied
                    // list, before the new file is read.
                    MainWorker.LastLoadedPrimaryKey = 0;
                    MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.ListCallsInMainList(this, listView1, -1);

                    // If we are here, we are working as an independent server with directly connected Network Clients
                    TellTCPClientsAboutFileChange();
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message + "\r\n\r\nError clearing existing data file.");
                    // The timer is enabled here and again at the end of the method, so it is on
                    // whether or not an error occurred.
                    fileTimer.Enabled = true;
                }
            }

            this.fileTimer.Enabled = true;
        }

        /// <summary>
        /// Creates a new database file at a path the user picks and makes it the active log. The
        /// persistent connection to the new path is opened before CreateNewAccessDatabase runs, and
        /// settings are saved only after the file has loaded.
        /// </summary>
        private void mnuStartANewContestWithANewDatabaseFileToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (NetworkLogging.TCPNetworkLogging == true && NetworkLogging.TCPNetworkClient == true)
            {
                _ = MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            fileTimer.Enabled = false;
            SaveFileDialog SaveDialog = new SaveFileDialog();
            SaveDialog.InitialDirectory = MainWorker.userPathSettings;
            SaveDialog.FileName = "LogData";
            SaveDialog.Filter = "MDB files (*.mdb)|*.mdb";
            SaveDialog.FilterIndex = 1;
            SaveDialog.RestoreDirectory = true;

            if (SaveDialog.ShowDialog() == DialogResult.OK)
            {
                // The previous path is kept so a failure can put userPathFile and the saved
                // settings back to the old file.
                string originalPath = MainWorker.userPathFile;
                try
                {
                    TrackOperatingTime = false;
                    MainWorker.ContestSecondsElapsed = 0;
                    UpdateTotalOperatingTime();

                    AccessDatabaseManager.CloseMDBConnection();
                    // userPathFile is changed before any other step, so every later call in this
                    // block works on the new file.
                    MainWorker.userPathFile = SaveDialog.FileName;
                    AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile);
                    QSOList.QSOlist.Clear();
                    listView1.Items.Clear();
                    MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
                    MainWorker.LastLoadedPrimaryKey = 0;
                    MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    // Settings are saved only after the new file loads without an exception.
                    MainWorker.SaveSettings();
                    this.mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Contest with the &Current Database File: (" + MainWorker.userPathFile + ")";

                    // If we are here, we are working as an independent server with directly connected Network Clients
                    TellTCPClientsAboutFileChange();
                }
                catch (Exception x)
                {
                    // The old path is restored and saved, so the next start does not point at the
                    // file that failed.
                    MainWorker.userPathFile = originalPath;
                    MainWorker.SaveSettings();
                    MessageBox.Show(x.Message + "\r\n\r\nError creating new data file.");
                }

            }
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Makes an existing .mdb file the active log. It follows the same steps as creating a new
        /// file, without CreateNewAccessDatabase, and finishes by reading the file's edit/delete
        /// stamp.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            fileTimer.Enabled = false;
            OpenFileDialog OpenDialog = new OpenFileDialog();
            OpenDialog.InitialDirectory = MainWorker.userPathSettings;
            OpenDialog.Filter = "MDB files (*.mdb)|*.mdb";
            OpenDialog.FilterIndex = 1;
            OpenDialog.RestoreDirectory = true;

            if (OpenDialog.ShowDialog() == DialogResult.OK)
            {
                // The old path is kept so it can be put back if opening the chosen file throws.
                string originalPath = MainWorker.userPathFile;
                try
                {
                    TrackOperatingTime = false;
                    MainWorker.ContestSecondsElapsed = 0;
                    UpdateTotalOperatingTime();

                    AccessDatabaseManager.CloseMDBConnection();
                    MainWorker.userPathFile = OpenDialog.FileName;
                    AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile);
                    QSOList.QSOlist.Clear();
                    listView1.Items.Clear();
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    MainWorker.SaveSettings();
                    this.mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Contest with the &Current Database File: (" + MainWorker.userPathFile + ")";

                    // Reads the last edit/delete stamp from the newly opened file's attributes.
                    // This runs only after the log has loaded and the settings have been saved.
                    MainWorker.GetEditDeleteDateFromFileAttibute(MainWorker.userPathFile);

                    // If we are here, we are working as an independent server with directly connected Network Clients
                    TellTCPClientsAboutFileChange();
                }
                catch (Exception x)
                {
                    // Only the path variable is restored here. The settings are not saved again in
                    // this catch block.
                    MainWorker.userPathFile=originalPath;
                    MessageBox.Show(x.Message + "\r\n\r\nError opening file.");
                }

            }
            fileTimer.Enabled = true;
        }

        #region _File_Timer_Tick_
        /// <summary>
        /// Timer handler that keeps this instance's view of a shared log file in step with changes
        /// made by other clients. TCP clients skip it entirely. It first checks for an edit or
        /// delete by another client, which forces a full reload. Otherwise it compares the file's
        /// record count with MainWorker.CCounter and reloads all or part of the log.
        /// </summary>
        public void fileTimer_Tick(object sender, System.EventArgs e)
        {
            #region _tryFileTimer_
            // Any error in a tick is swallowed, and the timer is turned back on.
            try
            {
                if (NetworkLogging.TCPNetworkLogging == true && NetworkLogging.TCPNetworkClient == true)
                {
                    return;
                }
                // Polling runs only when no CW buffer is being processed, the call box is empty
                // and the delete button is hidden, so a reload never clears listView1 while the
                // operator is typing or has records selected.
                if (CW.processingCWBuffer == false && txtEntryCall.TextLength == 0 && btnDelete.Visible == false)
                {
                    if (MainWorker.CheckForEditDeleteUpdate(MainWorker.userPathFile))
                    {
                        // The timer is off while the reload runs, and a backup is flagged because
                        // the file has changed.
                        fileTimer.Enabled = false;
                        Backup.needToBackup = true;
                        lblDialogue.Text = "Refreshing log!\r\n\r\n(Another client edited or deleted a record).";
                        // DoEvents lets the refresh message paint before the blocking reload.
                        Application.DoEvents();

                        MainWorker.OpenLogFile(MainWorker.userPathFile);

                        UpdateMultiplierListsOnLoad();
                        ColorSectionsWorkedOnLoad();
                        UpdateScoreLabels();

                        MainWorker.ListCallsInMainList(this, listView1, -1);

                        fileTimer.Enabled = true;
                        lblDialogue.Text = "";
                    }
                    else
                    {
                        // CheckQSOCount returns -1 to skip this tick and -2 when the file cannot
                        // be reached. Any other value is treated as the record count.
                        int count = MainWorker.CheckQSOCount(MainWorker.userPathFile);
                        if (count == -1)
                        {
                            // When the count is -1, this tick does nothing more.
                            return;
                        }
                        else if (count == -2)
                        {
                            // When the count is -2, the timer stays disabled after this branch,
                            // because the count comparison below needs count > -1 and is skipped.
                            fileTimer.Enabled = false;
                            MessageBox.Show("Unable to connect to your log file.  The most likely causes are that a network error caused this client to become disconnected or the file path is no longer valid.\r\n\r\nIf the server is down but will be up shortly, click OK to close this message box and then press Esc to reconnect to the server after it is back on line.\r\n\r\nIf the file has been moved to a new location, please click File > Open, navigate to your log file and select it.\r\n\r\n" + MainWorker.userPathFile, "Unable To Connect to the Log File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // After the warning, the in-memory log, CCounter and primary-key
                            // counters are zeroed and the form is redrawn empty, rather than
                            // continuing to show the unreachable file's data.
                            QSOList.QSOlist.Clear();
                            MainWorker.CCounter = 0;
                            MainWorker.LastLoadedPrimaryKey = 0;
                            MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                            MainWorker.ListCallsInMainList(this, listView1, -1);
                            UpdateMultiplierListsOnLoad();
                            ColorSectionsWorkedOnLoad();
                            UpdateScoreLabels();
                        }

                        // For example, with CCounter 120 and a file count of 118, the full reload
                        // runs. With CCounter 120 and a count of 123, UpdateLogFile runs. With
                        // CCounter 0, the full reload runs for any count that is different from 0.
                        if (count != MainWorker.CCounter && count > -1)
                        {
                            fileTimer.Enabled = false;
                            // There may be one or more out of sequence numbers
                            if ((count < MainWorker.CCounter) || MainWorker.CCounter == 0)
                            {
                                // Reset the counters and record count then start over,
                                //  rather than try to reconstruct the approximate current tally --
                                //  it's much faster and information is only displayed that is prior to the current file read, anyway
                                // This loads the entire log file, if counts have changed.
                                MainWorker.OpenLogFile(MainWorker.userPathFile);
                            }
                            else
                            {
                                // This resettles counts without reloading the entire log file.  It's faster than OpenLogFile above, which loads the entire log file.
                                MainWorker.UpdateLogFile(MainWorker.userPathFile);
                            }
                            // Either path flags a backup and redraws the lists and score before
                            // the timer is turned back on.
                            Backup.needToBackup = true;
                            UpdateMultiplierListsOnLoad();
                            ColorSectionsWorkedOnLoad();
                            UpdateScoreLabels();
                            MainWorker.ListCallsInMainList(this, listView1, -1);
                            fileTimer.Enabled = true;
                        }
                    }
                }
            }
            catch
            {
                // Ignore errors, but keep polling
                fileTimer.Enabled = true;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Copies the rows currently in listView1 to the clipboard, then shows instructions for
        /// pasting them.
        /// </summary>
        private void copyListedItemsToClipboardToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ListviewManager.CopyListViewToClipboard(listView1);
            _ = MessageBox.Show("The listed items have been copied to your Windows clipboard.  Start your spreadsheet or word processsing program and from the menu items in that program click Edit > Paste.", "Copy Successful.", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Opens the file locations dialog modally.
        /// </summary>
        private void showFileLocationsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            var x = new frmFileLocations();
            x.ShowDialog();
        }

        /// <summary>
        /// Shows the DX spotting form owned by the telnet worker.
        /// </summary>
        private void dXSpottingToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MainWorker.telnetWorker.ShowDXSpottingForm();
        }
        #endregion // File menu items

        #region _Right_Click_Options_

        /// <summary>
        /// Opens the backup options dialog modally.
        /// </summary>
        private void mnuBackupOptionsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            var x = new frmBackupOptions();
            x.ShowDialog();
        }

        /// <summary>
        /// The wait cursor is shown only while the blocking download call runs.
        /// </summary>
        private void mnuDownloadCountryFiles_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            MainWorker.DownloadCountryFilesFromAD1C();
            this.Cursor = Cursors.Default;
        }


        #endregion

        #region _Buttons_And_Textboxes_

        /// <summary>
        /// Any selection shows the delete button, but the edit button only appears when exactly one
        /// row is selected. For example, with three rows selected, Edit is hidden; if the
        /// right-click flag is set, btnEdit_Click still runs and edits the first selected row.
        /// </summary>
        private void listView1_Click(object sender, System.EventArgs e)
        {
            if (this.listView1.SelectedItems.Count > 0)
            {
                this.btnDelete.Visible = true;
                if (this.listView1.SelectedItems.Count == 1)
                {
                    this.btnEdit.Visible = true;
                }
                else
                {
                    this.btnEdit.Visible = false;
                }
                if (this.Listview1RightClickDetect)
                {
                    this.btnEdit_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Entering the call box hides the edit and delete buttons. Because btnDelete.Visible is
        /// one of fileTimer_Tick's conditions, this also lets polling resume. The caret is placed
        /// at the end of the text with nothing selected.
        /// </summary>
        private void txtEntryCall_Enter(object sender, System.EventArgs e)
        {
            this.btnDelete.Visible = false;
            this.btnEdit.Visible = false;
            txtEntryCall.SelectionLength = 0;
            txtEntryCall.SelectionStart = txtEntryCall.Text.Length;
        }

        /// <summary>
        /// Edits the first selected row. Its primary key is read from the text of the first column,
        /// and Convert.ToInt32 throws if that text is not an integer. The timer stays off while the
        /// modal edit dialog is open.
        /// </summary>
        private void btnEdit_Click(object sender, System.EventArgs e)
        {
            this.fileTimer.Enabled = false;
            if (this.listView1.SelectedItems.Count > 0)
            {
                int qRecord = Convert.ToInt32(this.listView1.SelectedItems[0].SubItems[0].Text);
                frmEditContestSpecific x = new frmEditContestSpecific(qRecord);
                x.ShowDialog();

                // With file-based logging, the edit dialog has changed the database, so the log is
                // reloaded and the form redrawn from it.
                if (NetworkLogging.TCPNetworkLogging == false)
                {
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.ListCallsInMainList(this, this.listView1, -1);
                }
                else
                {
                    // update the data in the other network client/servers
                    // The record is looked up in QSOList. If the edit dialog did not leave it
                    // there, nothing is sent.
                    VariablesQSORecord foundRecord = QSOList.QSOlist.Find((VariablesQSORecord r) => { return r.fldPrimaryKey == qRecord; });
                    if (foundRecord != null)
                    {
                        // The server sends the edited record to all of its clients, while a client
                        // sends it to the server. Both use the same message with TRANSACTION set
                        // to EDIT and no reload here.
                        if (NetworkLogging.TCPNetworkClient == false)
                        {
                            // We are on the Network server, so write to all of our Network clients if we get the edit locally
                            NBaC.SendFromServerToClients(@"<BOR><NTWK><FROM>" + Dns.GetHostName() + @"</FROM><TRANSACTION>EDIT</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(foundRecord) + @"</XMLDATA><EOR>");
                        }
                        else
                        {
                            //We are on the Network client, so write to the Network server if we get the edit locally
                            NBaC.SendFromClientToServer(@"<BOR><NTWK><FROM>" + Dns.GetHostName() + @"</FROM><TRANSACTION>EDIT</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(foundRecord) + @"</XMLDATA><EOR>");
                        }
                    }
                }
                // Focus goes back to the received-serial box when serial-first tab order is
                // checked, and to the call box otherwise; several handlers below repeat this
                // choice.
                if (!serialFirstTabOrderToolStripMenuItem.Checked)
                {
                    txtEntryCall.Focus();
                }
                else
                {
                    txtEntrySerialNoR.Focus();
                }
            }
            this.fileTimer.Enabled = true;
        }

        /// <summary>
        /// Deletes every selected row after a single confirmation. In file mode, each key is
        /// deleted with SQL and the log is then reloaded once. In TCP mode, one DELETE message per
        /// key is sent to the server or the clients and no local reload happens here.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            this.fileTimer.Enabled = false;
            if (listView1.SelectedItems.Count > 0)
            {
                // The first selected key is read only for the confirmation text; the loop below
                // reads each selected key again.
                int qRecord = Convert.ToInt32(listView1.SelectedItems[0].SubItems[0].Text);
                if (!serialFirstTabOrderToolStripMenuItem.Checked)
                {
                    txtEntryCall.Focus();
                }
                else
                {
                    txtEntrySerialNoR.Focus();
                }
                string msg = "Are you sure you want to delete record " + Convert.ToString(qRecord);
                // With more than one row selected, the message does not name a record number.
                if (listView1.SelectedItems.Count > 1)
                {
                    msg = "Are you sure you want to delete the selected records";
                }
                if (MessageBox.Show(msg + "?", "Confirm Delete.", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.Cursor = Cursors.WaitCursor;
                    for (int i = 0; i < listView1.SelectedItems.Count; i++)
                    {
                        qRecord = Convert.ToInt32(listView1.SelectedItems[i].SubItems[0].Text);

                        if (NetworkLogging.TCPNetworkLogging == false)
                        {
                            string sql = "delete from tblcontacts where fldPrimaryKey=" + qRecord;
                            // Each deletion is a separate SQL command, so with N rows selected, N
                            // commands are sent.
                            AccessDatabaseManager.SendSQLCommandResetCounter(MainWorker.userPathFile, sql);
                        }// We are not using TCP Network Logging, so use the old file sharing database file and reset counters 
                        else
                        {
                            if (NetworkLogging.TCPNetworkClient == false)
                            {
                                // We are on the Network server, so write the deleted record number to all of our Network clients
                                NBaC.SendFromServerToClients(@"<BOR><NTWK><FROM>" + Dns.GetHostName() + @"</FROM><TRANSACTION>DELETE</TRANSACTION><XMLDATA>" + qRecord.ToString() + @"</XMLDATA><EOR>");
                            }
                            else
                            {
                                //We are on the Network client, so write the deleted record number to the Network Server file
                                NBaC.SendFromClientToServer(@"<BOR><NTWK><FROM>" + Dns.GetHostName() + @"</FROM><TRANSACTION>DELETE</TRANSACTION><XMLDATA>" + qRecord.ToString() + @"</XMLDATA><EOR>");
                            }
                        }

                    }
                    // In file mode, after all deletions, the log is reloaded and the edit/delete
                    // file is written.
                    if (NetworkLogging.TCPNetworkLogging == false)
                    {
                        MainWorker.OpenLogFile(MainWorker.userPathFile);
                        MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);

                        UpdateMultiplierListsOnLoad();
                        ColorSectionsWorkedOnLoad();
                        UpdateScoreLabels();
                        MainWorker.ListCallsInMainList(this, listView1, -1);
                        this.Cursor = Cursors.Default;

                        // The resequence offer defaults to No. Choosing Yes calls the
                        // reset-counter handler directly with null arguments.
                        if (MessageBox.Show("Deletion successful.\r\n\r\nRecord numbers will now be higher than your current contact count.\r\n\r\nThe program will continue to work just fine as is, but if you prefer to resequence your record numbers, you can click Yes to do so now.\r\n\r\nCAUTION - if multiple clients are connected to your database, click NO and wait until they disconnect before performing this function.", "Do You Want to Resequence Your Record Numbers?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            #region _Reset_Counter_
                            resetCounterToolStripMenuItem_Click(null, null);
                            #endregion
                        }

                    }

                }
            }
            // The cursor and timer are restored on every path, including a declined confirmation
            // or an empty selection.
            this.Cursor = Cursors.Default;
            fileTimer.Enabled = true;
        }
        #endregion

        #region _Form_1_Keypress_Events_

        /// <summary>
        /// Non-space keys go to the generic entry handler before the country lookup. A space goes
        /// to it only when the box is empty or fully selected, or when the character at the caret
        /// is not a space. For example, in "United" with the caret at 2 the character is 'i', so
        /// the space is passed on. In "New Zealand" with the caret at 3 it is a space, so it is not
        /// passed on; with the caret at the end, it is not passed on either.
        /// </summary>
        private void txtEntryCountryWorked_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar != ' ')
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }
            // The lookup runs for every key, using the unique country names and their counters.
            StringFunctions.InStringKeyPressLookup(e, this.txtEntryCountryWorked, CountryList.countryNameUnique, CountryList.countryCounterUnique);
            if (e.KeyChar == ' ' && (txtEntryCountryWorked.TextLength == 0 || txtEntryCountryWorked.SelectionLength == txtEntryCountryWorked.TextLength))
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }
            else if (e.KeyChar == ' ' && txtEntryCountryWorked.TextLength > txtEntryCountryWorked.SelectionStart)
            {
                if (txtEntryCountryWorked.Text.Substring(txtEntryCountryWorked.SelectionStart, 1) != " ")
                {
                    ThisFormTxtEntryKeypressGeneric(sender, e);
                }
            }
        }
        #endregion

        #region _Form_Resize_

        /// <summary>
        /// Asks for the form size as a percentage of the screen and stores it as a fraction. The
        /// new size takes effect after a restart.
        /// </summary>
        private void formSizeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The stored fraction is shown as a percentage; 0.85 displays as "85".
            string answer = (Variables.userFormSize * 100).ToString();
            InputBox.Display("Form Size?", "Please enter the percentage of the screen you would like to use.  Below 70 may not display well, depending on your resolution.", ref answer);
            
            // Empty input leaves the stored size unchanged.
            if (answer.Length == 0)
            { 
                return; 
            }
 
            // TryParse writes straight into the stored size. For example, "90" becomes 0.9, while
            // "20" becomes 0.2 and is raised to the 0.3 floor. There is no upper clamp, so "150"
            // stays 1.5.
            if (double.TryParse(answer, out Variables.userFormSize) == true)
            {
                Variables.userFormSize = Variables.userFormSize /100;
                if (Variables.userFormSize < 0.3)
                {
                    Variables.userFormSize = 0.3;
                }
                Variables.ResetFormWidthandHeight = true;
                MainWorker.SaveSettings();
                MessageBox.Show("Please close and restart this program to display the form at your selected size.", "Please restart this program to complete the resize process.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // A failed parse leaves 0 in the variable, so it is overwritten with 1, meaning
                // full size, and saved.
                Variables.userFormSize = 1;
                MainWorker.SaveSettings();
                MessageBox.Show("Please enter a value between 30 and 100.", "Invalid value.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Permanently deletes duplicate records under the contest rules, then reloads and redraws.
        /// A TCP network client is refused because it needs direct file access.
        /// </summary>
        private void mnuRemoveDuplicates_Click(object sender, System.EventArgs e)
        {
            if (NetworkLogging.TCPNetworkLogging == true && NetworkLogging.TCPNetworkClient == true)
            {
                _ = MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            this.fileTimer.Enabled = false;
            FormFunctions.Beep();

            if (System.Windows.Forms.MessageBox.Show("Are you sure?  This action will delete all duplicate records under the rules for this contest.  The deleted records will not be recoverable!" + "\r\n\r\n" + "Please close any other connected clients before continuing." + "\r\n\r\n" + "If you are unsure, first backup your data by clicking File > Export ADIF before executing this function." + "\r\n\r\nPlease click Yes to continue.  Please click No if you have any doubt!", "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.Cursor = Cursors.WaitCursor;
                // A primary backup is taken before any records are removed.
                Backup.PrimaryBackup();
                DupeCheck.RemoveAllDuplicatesFromFile(progressBar1);
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                if (!serialFirstTabOrderToolStripMenuItem.Checked)
                {
                    txtEntryCall.Focus();
                }
                else
                {
                    txtEntrySerialNoR.Focus();
                }
                MainWorker.ListCallsInMainList(this, listView1, -1);
                // The edit/delete file is written after the reload, following the same order as a
                // file-mode delete.
                MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
                this.Cursor = Cursors.Default;

                // If we are here, we are working as an independent server with directly connected Network Clients
                TellTCPClientsAboutFileChange();
            }
            this.fileTimer.Enabled = true;
        }

        /// <summary>
        /// This handler is empty, so clicking the item does nothing.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Toggles whether the main list shows all calls and redraws it at once.
        /// </summary>
        private void radioButtonAl_CheckedChanged(object sender, EventArgs e)
        {
            MainWorker.listAll = radioButtonAl.Checked;
            MainWorker.ListCallsInMainList(this, listView1, -1);
        }

        /// <summary>
        /// The poll is paused while the modal Cabrillo dialog is open, then focus returns to the
        /// entry box chosen by the tab-order option.
        /// </summary>
        private void writeCabrilloFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.fileTimer.Enabled = false;
            frmCabrillo cabrillo = new frmCabrillo();
            cabrillo.ShowDialog();
            if (serialFirstTabOrderToolStripMenuItem.Checked == false)
            {
                txtEntryCall.Focus();
            }
            else
            {
                txtEntrySerialNoR.Focus();
            }

            this.fileTimer.Enabled = true;
        }

        /// <summary>
        /// Sorts listView1 by the clicked column, with column 0 compared as numbers. Clicking the
        /// same column again flips the order using LastSortOrder, while a new column always starts
        /// ascending. For example, clicking column 2 three times gives ascending, then descending,
        /// then ascending.
        /// </summary>
        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            this.listView1.ListViewItemSorter = new Sorter();
            Sorter myListViewItemSorter = (Sorter)this.listView1.ListViewItemSorter;
            myListViewItemSorter.Column = e.Column;
            if (e.Column == 0)
            {
                myListViewItemSorter.NumericSort = true;
            }
            if (e.Column == this.sortColumn)
            {
                if (this.LastSortOrder == 0)
                {
                    myListViewItemSorter.Order = System.Windows.Forms.SortOrder.Descending;
                    this.LastSortOrder = 1;
                }
                else
                {
                    myListViewItemSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                    this.LastSortOrder = 0;
                }
            }
            else
            {
                myListViewItemSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                this.LastSortOrder = 0;
            }
            this.listView1.Sort();
            this.sortColumn = myListViewItemSorter.Column;
            // The sorter is detached after Sort, so the current order stays without the comparer
            // remaining attached to the list.
            this.listView1.ListViewItemSorter = null;
            myListViewItemSorter = null;
            if (!serialFirstTabOrderToolStripMenuItem.Checked)
            {
                txtEntryCall.Focus();
            }
            else
            {
                txtEntrySerialNoR.Focus();
            }
        }
        #endregion

        #region _Functions_On_Form_1_

        // Does a Form 1 txtEntryCall tab check for the given callsign in the callsign field, checks for dupes by call, and displays a duplicate message if needed; it also return a 1 or 0 if an empty tab evaluation is needed.

        public int DupeCheckForm1TabFromCall()
        {
            // When the DX spot list has focus, no duplicate check is made and 0 is returned.
            if (this.ActiveControl.Name == "lvDXSpot")
            {
                return 0;
            }
            lblDialogue.Text = "";
            // DupeCheckFromList returns an empty string when the call is not a duplicate and a
            // message when it is. Any non-empty result is handled as a duplicate.
            lblDialogue.Text = DupeCheck.DupeCheckFromList(txtEntryCall.Text);
            if (lblDialogue.Text.Length > 0)
            {
                lblDialogue.BackColor = Color.Red;
                lblPossibleDuplicates.Text = "";
                lblPossibleDuplicates.BackColor = this.BackColor;
                MainWorker.PlayDuplicateSound();

                // When duplicates are not allowed, the entry boxes are cleared and focus is reset.
                // The method returns 1 for a duplicate whether or not duplicates are allowed.
                if (!MainWorker.AllowDuplicates)
                {
                    ClearLocalAllEntryTextBoxes();
                    if (!serialFirstTabOrderToolStripMenuItem.Checked)
                    {
                        txtEntryCall.Focus();
                    }
                    else
                    {
                        txtEntrySerialNoR.Focus();
                    }
                }
                return 1;
            }
            return 0;
        }
        #endregion
    }
}
