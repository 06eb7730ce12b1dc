/*
 * Drives the entry side of the main logging form. When the operator leaves the call field, the
 * code fills section, precedence, check and name from the loaded log and the lookup helpers.
 * Before a contact is logged, each required field is validated in turn. The one-second and
 * one-minute timers refresh the clocks, rig frequency, rates, operating time and the network-entry
 * timeout. At load, form labels named lblSec* are collected into MainWorker's parallel
 * abbreviation/control arrays and SectionCounter. Coloring, tooltips, section validation and
 * full-name lookup all loop over that shared count, so they depend on AssignLabelsAndEventsOnLoad
 * having run first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;
using System.Net;
using System.Net.Sockets;
using System.Media;
using System.Timers;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NAudio.Dsp;
using System.IO;
using System.Speech.Synthesis;

namespace ZalleDor
{    
    public partial class Form1 : Form
    {
        /// <summary>
        /// Runs when focus leaves the call field and fills the rest of the exchange. The order
        /// matters: PreviousContactInfo fills from this log first, and the history lookup and
        /// Canadian prefix lookup then fill fields that are still empty. An empty call skips
        /// everything.
        /// </summary>
        public void txtEntryCall_Leave(object sender, EventArgs e)
        {
            // these checks are to make sure that paint color for all the controls isn't triggered when clicking in the 
            // list of previous contacts or spotting information.
            if (this.ActiveControl.Name == "listView1" || this.ActiveControl.Name == "btnLogContact" 
                || this.ActiveControl.Name == "menuStrip1" || this.ActiveControl.Name == "lvDXSpot" || this.ActiveControl.Name == "btnFind" 
                || this.ActiveControl.Name == "btnClear" || this.ActiveControl.Name == "btnSpotLast")
            {
                return;
            }

            // All the lookups below need a call; leaving an empty call field does nothing beyond
            // the focus check above.
            if (txtEntryCall.TextLength > 0)
            {		
                // Copies section, precedence and check from the newest matching contact already
                // logged, but only into fields that are still blank.
                PreviousContactInfo(txtEntryCall.Text);

                // populate the previous possible matches on the left
                if (Variables.ListPreviousMatchesOnCallTab)
                {
                    // Optional list of earlier contacts that might match the typed call, shown in
                    // listView1.
                    DupeCheck.ListPrevousContacts(txtEntryCall.Text, listView1);
                }
                
                if (Variables.FillFieldsWhenTabbingFromCall)
                {
                    FillFieldsWhenTabbingFromCallField();
                }
                                	
                // The duplicate count is not used here; the call only runs the same check that
                // PreLogCheck uses when logging.
                DupeCheckForm1TabFromCall();

                // A throwaway box is passed for every lookup slot this form has no field for, so
                // anything the lookup writes to those slots is discarded. Only the check, name,
                // precedence and section fields receive real data.
                TextBox temp = new TextBox();

                // Params)	strCall, lblDialogueCtl, txtEntryComputerIDCtl, txtEntryCheckCtl, txtEntryOperatorNameCtl, 
                //	txtEntryExchangeRSTCtl, txtEntryNameCtl, txtEntryNoteCtl
                HistoryFile.LookupCall(txtEntryCall.Text, lblDialogue, temp, txtEntryCheck, temp, 
                    temp, temp, txtEntryNameR, txtEntryPrecedence, 
                    txtEntrySection, temp, temp, temp, temp, temp, temp, 
                    temp, temp, temp, 0); 

                // Builds the dialogue greeting from the name the history lookup may just have
                // placed in txtEntryNameR, so it must follow LookupCall.
                HistoryFile.NameForDialogue(txtEntryNameR, lblDialogue, txtEntryCall.Text);

                // if the section hasn't been found by the spotfile check, then try by prefix (for canadian, GM)
                if (txtEntrySection.TextLength == 0 && txtEntryCall.TextLength > 0 && txtEntryCountryWorked.Text == "Canada")
                {
                    // Only for calls whose country resolved to Canada: the section is derived from
                    // the prefix field when neither the log nor the history supplied one.
                    txtEntrySection.Text = BandSectionStateLookup.CanadianSectionFromCall(txtEntryPrefix.Text, 0);
                }
                N3FJPAPIClient.CheckMasterFileForEntity(txtEntryCountryWorked.Text, lblDialogue, "COUNTRYWORKED");
                // Hands the call to the shared call-tab processing, which writes to the dialogue,
                // duplicate and small dialogue labels.
                MainWorker.CallTab(txtEntryCall, lblDialogue, lblPossibleDuplicates, lblSmallDialogue);

                // A fixed call sign that beeps and replaces the dialogue text with a tinted
                // message.
                if (txtEntryCall.Text == "FENVIDEX")
                {
                    SystemSounds.Beep.Play();
                    lblDialogue.BackColor = Color.LightCyan;
                    lblDialogue.Text = "FENVIDEX, Pat, wrote this software!  Please say hi!";
                }


                // The Canadian prefix fallback repeats after the other lookups, so the section is
                // still filled if it is empty at this point.
                if (txtEntrySection.TextLength == 0 && txtEntryCall.TextLength > 0 && txtEntryCountryWorked.Text == "Canada")
                {
                    txtEntrySection.Text = BandSectionStateLookup.CanadianSectionFromCall(txtEntryPrefix.Text, 0);
                }
                // Puts the caret after the two letters rather than selecting them, so the operator
                // can keep typing a longer section that starts with ON (the table has ONN, ONS and
                // ONE).
                if (txtEntrySection.Text == "ON")
                {
                    txtEntrySection.SelectionStart = 2;
                    txtEntrySection.SelectionLength = 0;
                }
            }
        }

        private void txtDXSpotting_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Tab stops on the list filter controls immediately pass focus back to the entry field
        /// that starts the tab order. That is the serial field when the serial-first option is
        /// checked, otherwise the call field.
        /// </summary>
        private void radioButtonLast20_Enter(object sender, EventArgs e)
        {
            if (!serialFirstTabOrderToolStripMenuItem.Checked)
            {
                txtEntryCall.Focus();
            }
            else
            {
                txtEntrySerialNoR.Focus();
            }
        }

        private void radioButtonAl_Enter(object sender, EventArgs e)
        {
            if (!serialFirstTabOrderToolStripMenuItem.Checked)
            {
                txtEntryCall.Focus();
            }
            else
            {
                txtEntrySerialNoR.Focus();
            }
        }

        private void chkAnyPortionOfCall_Enter(object sender, EventArgs e)
        {
            if (!serialFirstTabOrderToolStripMenuItem.Checked)
            {
                txtEntryCall.Focus();
            }
            else
            {
                txtEntrySerialNoR.Focus();
            }
        }

        /// <summary>
        /// Per-tick housekeeping. Any exception is swallowed, so a failure in one step skips the
        /// remaining steps for that tick only, and the timer keeps running.
        /// </summary>
        private void tmrSecond_Tick(object sender, EventArgs e)
        {
            try 
            {
                UpdateClocks();
                DisplayFrequencyIfPolling();

                // Rebuilds the recent contacts list for TCP networking only when a refresh is
                // pending, nothing is typed in the call field, no listing is in progress and the
                // delete button is hidden, so the list never changes under an edit.
                if (NetworkLogging.TCPNetworkLogging && MainWorker.NeedToList && txtEntryCall.TextLength == 0 && !MainWorker.ListingNow && !btnDelete.Visible)
                {
                    // fileTimer is paused while the list is rebuilt and enabled again afterwards.
                    fileTimer.Enabled = false;
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    fileTimer.Enabled = true;
                }

                if (TrackOperatingTime)
                {	
                    // Operating time advances by one second per tick, and only while tracking is
                    // on.
                    MainWorker.ContestSecondsElapsed ++;
                    UpdateTotalOperatingTime();
                }

                // Keyboard CW status handling, limited to keying option 3 in CW mode.
                if (CW.KeyingOption == 3 && Variables.currentMode == "CW")
                {
                    // When the status is 0 and keyboard sending has stopped, the small dialogue is
                    // hidden. Its text is then reset either way.
                    if (lblSmallDialogue.Visible &&(Winkey.WKStatus == 0))
                    {
                        if (!CW.keyboardSending)
                        {
                            FormFunctions.SetControlVisibility(this, lblSmallDialogue, false);
                        }
                        FormFunctions.SetTextToControl(this, lblSmallDialogue, "Press F12 to exit keyboard CW.", 0, true);
                    }
                }

                CheckTCPEntryVerification();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Passes the regular time, AM/PM, UTC and label5 controls to the shared clock updater.
        /// </summary>
        private void UpdateClocks()
        {
            MainWorker.UpdateClocks(lblTimeRegular, lblAMPM, lblTimeUTC, label5);
        }

        /// <summary>
        /// Converts the elapsed-second counter into a formatted duration. For example, 3725 seconds
        /// becomes a TimeSpan of 1 hour, 2 minutes and 5 seconds.
        /// </summary>
        private void UpdateTotalOperatingTime()
        {
            TimeSpan time = new TimeSpan(0, 0, MainWorker.ContestSecondsElapsed);
            lblOperatingTime.Text = StringFunctions.FormatElapsedTime(time);
        }

        /// <summary>
        /// Shows the rig frequency label only while the rig is being polled. Its text is rewritten
        /// only when the polled frequency string differs from what is displayed.
        /// </summary>
        private void DisplayFrequencyIfPolling()
        {
            if (lblUserFrequency.Visible && !RigInterface.PollingRig)
            {
                lblUserFrequency.Visible = false;
            }
            if (RigInterface.PollingRig)
            {
                if (!lblUserFrequency.Visible)
                {
                    lblUserFrequency.Visible = true;
                }
                if (RigInterface.strFrequency != lblUserFrequency.Text)
                {
                    FormFunctions.SetTextToControl(this, lblUserFrequency, RigInterface.strFrequency, 0, true);
                }
            }
        }
        /// <summary>
        /// Counts timer ticks while a TCP entry is still unverified. On the fifth tick (counter 5
        /// &gt; 4) the counter resets and the entry is marked verified, so the warning fires once
        /// per entry. The last call is put back into the call field so it can be re-entered.
        /// </summary>
        private void CheckTCPEntryVerification()
        {
            if (NetworkLogging.TCPNetworkLogging && !TCPEntryVerified)
            {
                TCPSecondsElapsedForVerification++;
                if (TCPSecondsElapsedForVerification > 4)
                {
                    TCPSecondsElapsedForVerification = 0;
                    TCPEntryVerified = true;
                    SystemSounds.Beep.Play();

                    txtEntryCall.Text = LastEnteredCall;

                    FormFunctions.SetTextToControl(this, lblDialogue, "The server is taking an unexpectedly long time to process your last entry." +
                        "  If the contact does not appear in your Recent Contacts list above, please check the server and then try entering the contact again.", 0, true);
                    MessageBox.Show("The server is taking an unexpectedly long time to process your last entry." +
                        "  If the contact does not appear in your Recent Contacts list above, please check the server and then try entering the contact again.\r\n\r\n" +
                        "If you continue to have trouble with the server, try using a PC with a faster processor for your server and make sure that there aren't" +
                        " any programs such as virus protection software blocking the TCP ports or adding unnecessary encryption overhead.  Also, for faster" +
                        " performance, make sure that your server is hosting your log file on its local hard drive, not over the network.\r\n\r\n" + 
                        "If that doesn't correct the problem, switch to the File Share networking option by clicking Settings > Network from the menu options and following" +
                        " the directions on the form that appears.", 
                        "Server Failed to Respond.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Copies the operator's own call, class, section and check into the exchange labels.
        /// </summary>
        private void PopulateExchangeLabels()
        {
            lblUrCall.Text = Variables.userCall;
            lblUrClass.Text = Variables.userClass;
            lblUrSec.Text = Variables.userSection;
            lblUrCk.Text = Variables.userCheck;
        }

        /// <summary>
        /// Walks only the form's direct child controls, not controls nested in containers. The
        /// position of each lblSec label in that enumeration becomes its index in lblSecAbbr and
        /// lblSecCtl. Its text is stored uppercased, and that uppercase form is what section
        /// comparisons elsewhere match against.
        /// </summary>
        private void AssignLabelsAndEventsOnLoad()
        {
            System.Collections.IEnumerator menum = this.Controls.GetEnumerator();
            int counter = 0;
            while (menum.MoveNext())
            {
                if (menum.Current is Label)
                {
                    Label _ctl = (Label)menum.Current;
                    if (_ctl.Name.StartsWith("lblSec"))
                    {
                        MainWorker.lblSecAbbr[counter] = _ctl.Text.ToUpper();
                        MainWorker.lblSecCtl[counter] = _ctl;
                        _ctl.MouseMove += new System.Windows.Forms.MouseEventHandler(SectionMouseHover);
                        _ctl.MouseClick += new System.Windows.Forms.MouseEventHandler(SectionMouseClick);
                        counter++;
                    }
                }
                if (menum.Current is TextBox)
                {
                    TextBox _ctl = (TextBox)menum.Current;
                    if (_ctl.Name.StartsWith("txtEntry"))
                    {
                        // Every txtEntry box shares one generic enter/leave handler pair; boxes
                        // with other names get none.
                        _ctl.Enter += new EventHandler(TextEntryGenericEnterEvent);
                        _ctl.Leave += new EventHandler(TextEntryGenericLeaveEvent);
                    }
                }
            }
            // Publishes how many section labels were found. Every section loop in this class uses
            // this count as its bound.
            MainWorker.SectionCounter = counter;
        }

        private void AssignColors(bool adjustfonts = true)
        {
            DarkMode.ColorContestConfigurable(this, listView1, lvDXSpot, adjustfonts); 
        }
        /// <summary>
        /// Resets every collected section label to the remaining-multiplier color.
        /// </summary>
        private void ResetSectionColors()
        {
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                MainWorker.lblSecCtl[i].ForeColor = Variables.MultiplierColorRemaining;
            }
        }
        private void lblRecentContacts_Click(object sender, EventArgs e)
        {
            MainWorker.CopyLastContactToClipboard();
        }
        /// <summary>
        /// Colors the label whose stored abbreviation exactly equals the given section. The match
        /// is case-sensitive and stops at the first hit. Assignment is skipped when the color is
        /// already set, so no needless repaint happens.
        /// </summary>
        private void ColorSectionsWorkedSingle(string section)
        {
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                if (section == MainWorker.lblSecAbbr[i])
                {
                    if (MainWorker.lblSecCtl[i].ForeColor != Variables.MultiplierColorWorked)
                    {
                        MainWorker.lblSecCtl[i].ForeColor = Variables.MultiplierColorWorked;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Reset first, then recolor from every contact in the loaded log. Sections that no longer
        /// appear in the log therefore return to the remaining color.
        /// </summary>
        private void ColorSectionsWorkedOnLoad()
        {
            ResetSectionColors();
            foreach (VariablesQSORecord tempQSO in QSOList.QSOlist) // QSOList is a list of type VariablesQSORecord 
            {
                ColorSectionsWorkedSingle(tempQSO.fldSection);
            }
        }
        /// <summary>
        /// Accepts four digits without a colon and inserts one: "0915" becomes "09:15". An empty
        /// field is allowed. Any other invalid text returns focus to the field and shows a message.
        /// </summary>
        private void txtEntryTimeOn_Leave(object sender, EventArgs e)
        {
            if (txtEntryTimeOn.TextLength == 4 && txtEntryTimeOn.Text.IndexOf(":") == -1)
            {
                txtEntryTimeOn.Text = txtEntryTimeOn.Text.Substring(0, 2) + ":" + txtEntryTimeOn.Text.Substring(2, 2);
            }
            if (txtEntryTimeOn.TextLength > 0 && !StringFunctions.CheckValidDateTime(txtEntryTimeOn.Text))
            {
                txtEntryTimeOn.Focus();
                MessageBox.Show(txtEntryTimeOn.Text + " is an invalid time format.", "Invalid Time Format.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Score: total contacts across CW, phone and digital, each worth 2 points, multiplied by
        /// the multiplier count. For example, 100 contacts and 40 multipliers give 200 × 40 =
        /// 8,000. The remaining label shows 85 minus the count, so 40 worked shows 45.
        /// </summary>
        private void UpdateScoreLabels()
        {
            int qsos = MainWorker.CWContactCount + MainWorker.PHContactCount + MainWorker.DIGContactCount;
            FormFunctions.SetTextToControl(this, lblQSO1, qsos.ToString("N0"), 0, true);

            FormFunctions.SetTextToControl(this, lblQSO2, OtherMultiplierLists.OtherMultipliers160.Count.ToString("N0"), 0, true);
            FormFunctions.SetTextToControl(this, lblQSO3, ((85 - OtherMultiplierLists.OtherMultipliers160.Count)).ToString("N0"), 0, true);

            double qsopoints = (MainWorker.CWContactCount * 2d + MainWorker.DIGContactCount * 2d + MainWorker.PHContactCount * 2d) * OtherMultiplierLists.OtherMultipliers160.Count;

            FormFunctions.SetTextToControl(this, lblQSOPoints, qsopoints.ToString("N0"), 0, true);

            UpdateTimeLabels();

            // Reads the total back from the label text, which carries the N0 group separators,
            // rather than using the qsopoints variable.
            MainWorker.TotalQSOPoints = Convert.ToDouble(lblQSOPoints.Text);

            // The all-bands increment flag is set just before the next serial number is computed
            // for display.
            Variables.IncrementByAllBands = true;
            FormFunctions.SetTextToControl(this, lblSerialNext, MainWorker.DetermineSerialNumberSent(true), 0, true);
            // Mirrors the score and rate labels into the web status uploader. The rate labels were
            // just refreshed by UpdateTimeLabels.
            WebContestStatusUploader.ValueScore1 = lblQSO1.Text;
            WebContestStatusUploader.ValueScore2 = lblQSO2.Text;
            WebContestStatusUploader.ValueScore3 = lblQSO3.Text;
            WebContestStatusUploader.ValueScore4 = lblQSOPoints.Text;
            WebContestStatusUploader.Q20 = lblQSO20.Text;
            WebContestStatusUploader.Q60 = lblQSO60.Text;
		}
        /// <summary>
        /// Rates, scanning the log newest to oldest. The last-20 count is multiplied by 3 to give
        /// an hourly figure: 7 contacts in the last 20 minutes show 21. The 60-minute label shows
        /// the raw count.
        /// </summary>
        private void UpdateTimeLabels()
        {
            int last60 = 0;
            int last20 = 0;
            // Placeholder only; TryParse overwrites it for each record.
            DateTime t = Convert.ToDateTime("1900/01/01");
            // This machine's host name, compared against each record's computer name when the
            // this-PC-only rate option is checked.
            string cn = System.Net.Dns.GetHostName();
            for (int i = QSOList.QSOlist.Count - 1; i > -1; i--)//starting at the bottom of the list and working backwards counting back 20 and 60 mins worth of QSOs
            {
                // Records whose date and time strings don't parse are skipped without ending the
                // scan.
                if (DateTime.TryParse(QSOList.QSOlist[i].fldDateStr + " " + QSOList.QSOlist[i].fldTimeOnStr, out t))//response from TryParse determines if the date stored in the database can be converted to a date.  It could be false if person editing logs in FENVIDEX manually leaves the date format wrong, or if wanting to log a TimeOff but not adding date off, or if originally logging in another program and importing to FENVIDEX's software
                {
                    //consider whether unique computers in multi-multi
                    if (!qSOsHrRateThisPCOnlyToolStripMenuItem.Checked || (qSOsHrRateThisPCOnlyToolStripMenuItem.Checked && QSOList.QSOlist[i].fldComputerName == cn))//if taking into consideration unique computer
                    {
                        TimeSpan span = GetAndSetSystemTime.GetCurrentSystemDateAndTimeFormatted() - t;
                        // Whole minutes since the contact; seconds are dropped. For example, 1
                        // day, 2 hours and 5 minutes gives 1440 + 120 + 5 = 1565. A contact timed
                        // after now gives a negative value and counts in both windows.
                        int mins = span.Minutes + (span.Hours * 60) + (span.Days * 1440);
                        // Under 21 whole minutes covers contacts up to 20 minutes and 59 seconds
                        // old.
                        if (mins < 21)
                        {
                            last20++;
                        }
                        // Stops at the first counted record 61 or more minutes old. This assumes
                        // older records lie further up the list.
                        if (mins >= 61)
                        {
                            break;
                        }
                        last60++;
                    }
                }
            }
            FormFunctions.SetTextToControl(this, lblQSO20, (last20 * 3).ToString(), 0, true);
            FormFunctions.SetTextToControl(this, lblQSO60, last60.ToString(), 0, true);
            WebContestStatusUploader.Q20 = lblQSO20.Text;
            WebContestStatusUploader.Q60 = lblQSO60.Text;
        }

        /// <summary>
        /// Per-minute work: refresh rates, advance the telnet keep-alive counter when that source
        /// and option apply, and tick the web uploader. Exceptions are swallowed just as in the
        /// second timer.
        /// </summary>
        private void tmrMinute_Tick(object sender, EventArgs e)
        {
            try 
            {
                UpdateTimeLabels();

                if (MainWorker.telnetWorker.TelnetEnabled() && MainWorker.telnetWorker.TelnetDXDataSource() == 0 && MainWorker.telnetWorker.TelnetKeepAliveEnabled())
                {
                    MainWorker.telnetWorker.IncrementKeepAliveCounter();
                }
                WebContestStatusUploader.MinuteTick();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Validates the entry before logging and stops at the first failure. Each failing check
        /// beeps or shows a message, focuses the offending field where it does so, and returns
        /// false. The order is: shared call check, required call/serial/precedence/check fields,
        /// mode, section, post-contest time and date, duplicate, then TCP connection. CheckClass is
        /// not part of this chain.
        /// </summary>
        private bool PreLogCheck()
        {
            // The call is uppercased before any check sees it.
            txtEntryCall.Text = txtEntryCall.Text.ToUpper();
            if (!MainWorker.PreLogCheck(txtEntryCall, lblDialogue, lblPossibleDuplicates))
            {
                return false;
            }

            if (txtEntryCall.TextLength == 0)
            {
				SystemSounds.Beep.Play();
                txtEntryCall.Focus();
                lblDialogue.Text = "Please type a call sign before pressing enter.\r\n\r\nYou can use the space bar or tab key to tab between fields.";
                return false;
            }
            if (txtEntrySerialNoR.TextLength == 0)
            {
				SystemSounds.Beep.Play();
                txtEntrySerialNoR.Focus();
                lblDialogue.Text = "Please type a valid serial number before pressing enter.\r\n\r\nYou can use the space bar or tab key to tab between fields.";
                return false;

            }
            if (txtEntryPrecedence.TextLength == 0)
            {
				SystemSounds.Beep.Play();
                txtEntryPrecedence.Focus();
                lblDialogue.Text = "Please type a valid precedence (Q, A, B, U, M or S) before pressing enter.\r\n\r\nYou can use the space bar or tab key to tab between fields.";
                return false;
            }
            if (txtEntryCheck.TextLength == 0)
            {
				SystemSounds.Beep.Play();
                txtEntryCheck.Focus();
                lblDialogue.Text = "Please type a valid check (last two digits of year first licensed) before pressing enter.\r\n\r\nYou can use the space bar or tab key to tab between fields.";
                return false;
            }
            if (MainWorker.CheckCorrectModeSingleModeContest(txtEntryMode) == false)
            {
                    return false;
            }

            // The section must be DX or exactly match one of the collected label abbreviations. A
            // section without a label on the form is rejected even if it appears in the master
            // section table.
            bool foundFlag = false;
            if (txtEntrySection.Text == "DX")
            {
                foundFlag = true;
            }
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {	
                if (txtEntrySection.Text == MainWorker.lblSecAbbr[i])
                {
                    foundFlag = true;
                    break;
                }				
            }
            if (!foundFlag)
            {
				SystemSounds.Beep.Play();
                txtEntrySection.Focus();
                lblDialogue.Text = txtEntrySection.Text + " is an invalid section abbreviation.";
                return false;
            }
            // Time and date are validated only in post-contest mode. The same four-digit to HH:MM
            // normalization as the time field's leave handler is applied first.
            if (PostContestMode)
            {
                if (txtEntryTimeOn.TextLength == 4 && txtEntryTimeOn.Text.IndexOf(":") == -1)
                {
                    txtEntryTimeOn.Text = txtEntryTimeOn.Text.Substring(0, 2) + ":" + txtEntryTimeOn.Text.Substring(2, 2);
                }
                if (!StringFunctions.CheckValidDateTime(txtEntryTimeOn.Text))
                {
                    txtEntryTimeOn.Focus();
                    MessageBox.Show(txtEntryTimeOn.Text + " is an invalid time format.", "Invalid Time Format.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                if (!StringFunctions.CheckValidDateTime(txtEntryDate.Text))
                {
                    txtEntryDate.Focus();
                    MessageBox.Show(txtEntryDate.Text + " is an invalid date format.", "Invalid Date Format", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
                                		
            // A duplicate blocks logging unless duplicates are allowed.
            if (DupeCheckForm1TabFromCall() > 0)
            {
                if(!MainWorker.AllowDuplicates)
                {
                    return false;
                }
            }

            // With TCP networking, a lost server connection blocks logging so the contact isn't
            // sent to a disconnected server.
            if (NetworkLogging.TCPNetworkLogging && !NBaC.ClientConnectionStatus())
            {
                MessageBox.Show("You are networking via TCP, however, you have lost connection to the server.  Please wait until you reestablish TCP connection to the server and try again." +
                    "\r\n\r\nAlternatively, switch to file share networking.  Click File > Open, navigate to the shared log file and select it." +
                    "\r\n\r\nFor best results, All PCs on your network should either all be using file share networking or TCP networking.\r\n\r\n" +
                    "Please try again.", "TCP Server Connection Lost", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Class must be at least two characters, start with a digit and end with a character that
        /// sorts at or after "A" under the culture comparison. "2A" passes. "22" fails because
        /// digits sort before "A", which gives the "letter after the number" message. "AA" fails
        /// the leading-digit test.
        /// </summary>
        private bool CheckClass()
        {
            if (txtEntryClass.TextLength < 2)
            {
                SystemSounds.Beep.Play();
                txtEntryClass.Focus();
                lblDialogue.Text = "Please type a valid class before pressing enter, such as 2A.\r\n\r\nYou can use the space bar or tab key to tab between fields.";
                return false;
            }
            int test = 0;
            bool flag1 = int.TryParse(txtEntryClass.Text.Substring(0, 1), out test);
            // The parsed digit value is discarded; only flag1 and this comparison result decide
            // the outcome.
            test = txtEntryClass.Text.Substring(txtEntryClass.Text.Length - 1).CompareTo("A");
            if (test > -1)
            {
                if (!flag1)
                {
                    SystemSounds.Beep.Play();
                    lblDialogue.Text = "Invalid class.  Please type a number before the letter, such as 2A.";
                    return false;
                }
                return true;
            }
            SystemSounds.Beep.Play();
            if (test < 0 && !flag1)
            {
                lblDialogue.Text = "Invalid class.  Please type a number followed by a letter, such as 2A.";
                return false;
            }
            if (test < 0)
            {
                if (flag1)
                {
                    lblDialogue.Text = "Invalid class.  Please type a letter after the number, such as 2A.";
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Gives each collected section label its own tooltip holding the full section name looked
        /// up by its abbreviation.
        /// </summary>
        private void SetToolTips()
        {
            ToolTip[] t = new ToolTip[MainWorker.SectionCounter];
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                t[i] = new ToolTip();
                t[i].SetToolTip(MainWorker.lblSecCtl[i], LookupFullSectionName(MainWorker.lblSecAbbr[i]));
            }
        }
        /// <summary>
        /// On mouse movement over a section label, shows the full name and contact totals. If the
        /// label is colored as a needed spot, the matching spot is shown as well.
        /// </summary>
        private void SectionMouseHover(object sender, EventArgs e)
        {
            Label _sendingLabel = (Label)sender;
            lblPossibleDuplicates.Text = LookupFullSectionName(_sendingLabel.Text) + "   " + MainWorker.SectionContactTotals(_sendingLabel.Text);
            if (_sendingLabel.ForeColor == Variables.MultiplierColorNeededSpot)
            {
                DisplaySpotOnMouseHover(_sendingLabel.Text);
            }
        }
        /// <summary>
        /// Clicking a section label puts its text in the section field and tries to tune to the
        /// last spot for that section.
        /// </summary>
        private void SectionMouseClick(object sender, EventArgs e)
        {
            Label _sendingLabel = (Label)sender;
            txtEntrySection.Text = _sendingLabel.Text;
            txtEntrySection.Focus();
            TuneToLastSpotAfterLblSectionClick(_sendingLabel.Text);
        }

        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Fills the parallel abbreviation and name tables. The same index pairs an abbreviation
        /// with its name. Index 0 is assigned near the end, but only the index matters, not the
        /// order of the statements.
        /// </summary>
        private void PopulaterMasterSectionList()
        {
            LookupSectionAbbreviation[1] = "CT"; LookupSectionName[1] = "Connecticut";
            LookupSectionAbbreviation[2] = "EMA"; LookupSectionName[2] = "East Massachusetts";
            LookupSectionAbbreviation[3] = "ME"; LookupSectionName[3] = "Maine";
            LookupSectionAbbreviation[4] = "NH"; LookupSectionName[4] = "New Hampshire";
            LookupSectionAbbreviation[5] = "RI"; LookupSectionName[5] = "Rhode Island";
            LookupSectionAbbreviation[6] = "VT"; LookupSectionName[6] = "Vermont";
            LookupSectionAbbreviation[7] = "WMA"; LookupSectionName[7] = "West Massachusetts";
            LookupSectionAbbreviation[8] = "NNY"; LookupSectionName[8] = "North New York";
            LookupSectionAbbreviation[9] = "ENY"; LookupSectionName[9] = "East New York";
            LookupSectionAbbreviation[10] = "NLI"; LookupSectionName[10] = "NY Long Island";
            LookupSectionAbbreviation[11] = "NNJ"; LookupSectionName[11] = "North New Jersey";
            LookupSectionAbbreviation[12] = "SNJ"; LookupSectionName[12] = "South New Jersey";
            LookupSectionAbbreviation[13] = "WNY"; LookupSectionName[13] = "West New York";
            LookupSectionAbbreviation[14] = "DE"; LookupSectionName[14] = "Delaware";
            LookupSectionAbbreviation[15] = "EPA"; LookupSectionName[15] = "East Pennsylvania";
            LookupSectionAbbreviation[16] = "MDC"; LookupSectionName[16] = "Maryland-DC";
            LookupSectionAbbreviation[17] = "WPA"; LookupSectionName[17] = "West Pennsylvania";
            LookupSectionAbbreviation[18] = "AL"; LookupSectionName[18] = "Alabama";
            LookupSectionAbbreviation[19] = "GA"; LookupSectionName[19] = "Georgia";
            LookupSectionAbbreviation[20] = "KY"; LookupSectionName[20] = "Kentucky";
            LookupSectionAbbreviation[21] = "NC"; LookupSectionName[21] = "North Carolina";
            LookupSectionAbbreviation[22] = "NFL"; LookupSectionName[22] = "North Florida";
            LookupSectionAbbreviation[23] = "SC"; LookupSectionName[23] = "South Carolina";
            LookupSectionAbbreviation[24] = "SFL"; LookupSectionName[24] = "South Florida";
            LookupSectionAbbreviation[25] = "TN"; LookupSectionName[25] = "Tennessee";
            LookupSectionAbbreviation[26] = "VA"; LookupSectionName[26] = "Virginia";
            LookupSectionAbbreviation[27] = "PR"; LookupSectionName[27] = "Puerto Rico";
            LookupSectionAbbreviation[28] = "VI"; LookupSectionName[28] = "Virgin Islands";
            LookupSectionAbbreviation[29] = "AR"; LookupSectionName[29] = "Arkansas";
            LookupSectionAbbreviation[30] = "LA"; LookupSectionName[30] = "Louisiana";
            LookupSectionAbbreviation[31] = "MS"; LookupSectionName[31] = "Mississippi";
            LookupSectionAbbreviation[32] = "NM"; LookupSectionName[32] = "New Mexico";
            LookupSectionAbbreviation[33] = "NTX"; LookupSectionName[33] = "North Texas";
            LookupSectionAbbreviation[34] = "OK"; LookupSectionName[34] = "Oklahoma";
            LookupSectionAbbreviation[35] = "STX"; LookupSectionName[35] = "South Texas";
            LookupSectionAbbreviation[36] = "WTX"; LookupSectionName[36] = "West Texas";
            LookupSectionAbbreviation[37] = "EB"; LookupSectionName[37] = "East Bay";
            LookupSectionAbbreviation[38] = "LAX"; LookupSectionName[38] = "Los Angeles";
            LookupSectionAbbreviation[39] = "ORG"; LookupSectionName[39] = "Orange";
            LookupSectionAbbreviation[40] = "SB"; LookupSectionName[40] = "Santa Barbara";
            LookupSectionAbbreviation[41] = "SCV"; LookupSectionName[41] = "Santa Clara Valley";
            LookupSectionAbbreviation[42] = "SDG"; LookupSectionName[42] = "San Diego";
            LookupSectionAbbreviation[43] = "SF"; LookupSectionName[43] = "San Francisco";
            LookupSectionAbbreviation[44] = "SJV"; LookupSectionName[44] = "San Joaquin Valley";
            LookupSectionAbbreviation[45] = "SV"; LookupSectionName[45] = "Sacramento Valley";
            LookupSectionAbbreviation[46] = "PAC"; LookupSectionName[46] = "Pacific";
            LookupSectionAbbreviation[47] = "AZ"; LookupSectionName[47] = "Arizona";
            LookupSectionAbbreviation[48] = "EWA"; LookupSectionName[48] = "East Washington";
            LookupSectionAbbreviation[49] = "ID"; LookupSectionName[49] = "Idaho";
            LookupSectionAbbreviation[50] = "MT"; LookupSectionName[50] = "Montana";
            LookupSectionAbbreviation[51] = "NV"; LookupSectionName[51] = "Nevada";
            LookupSectionAbbreviation[52] = "OR"; LookupSectionName[52] = "Oregon";
            LookupSectionAbbreviation[53] = "UT"; LookupSectionName[53] = "Utah";
            LookupSectionAbbreviation[54] = "WWA"; LookupSectionName[54] = "West Washington";
            LookupSectionAbbreviation[55] = "WY"; LookupSectionName[55] = "Wyoming";
            LookupSectionAbbreviation[56] = "AK"; LookupSectionName[56] = "Alaska";
            LookupSectionAbbreviation[57] = "MI"; LookupSectionName[57] = "Michigan";
            LookupSectionAbbreviation[58] = "OH"; LookupSectionName[58] = "Ohio";
            LookupSectionAbbreviation[59] = "WV"; LookupSectionName[59] = "West Virginia";
            LookupSectionAbbreviation[60] = "IL"; LookupSectionName[60] = "Illinois";
            LookupSectionAbbreviation[61] = "IN"; LookupSectionName[61] = "Indiana";
            LookupSectionAbbreviation[62] = "WI"; LookupSectionName[62] = "Wisconsin";
            LookupSectionAbbreviation[63] = "CO"; LookupSectionName[63] = "Colorado";
            LookupSectionAbbreviation[64] = "IA"; LookupSectionName[64] = "Iowa";
            LookupSectionAbbreviation[65] = "KS"; LookupSectionName[65] = "Kansas";
            LookupSectionAbbreviation[66] = "MN"; LookupSectionName[66] = "Minnesota";
            LookupSectionAbbreviation[67] = "MO"; LookupSectionName[67] = "Missouri";
            LookupSectionAbbreviation[68] = "NE"; LookupSectionName[68] = "Nebraska";
            LookupSectionAbbreviation[69] = "ND"; LookupSectionName[69] = "North Dakota";
            LookupSectionAbbreviation[70] = "SD"; LookupSectionName[70] = "South Dakota";
            LookupSectionAbbreviation[71] = "NL"; LookupSectionName[71] = "Newfoundland-Labrador";
            LookupSectionAbbreviation[72] = "NS"; LookupSectionName[72] = "Nova Scotia";
            LookupSectionAbbreviation[73] = "QC"; LookupSectionName[73] = "Quebec";
            LookupSectionAbbreviation[74] = "ONN"; LookupSectionName[74] = "Ontario North";
            LookupSectionAbbreviation[75] = "MB"; LookupSectionName[75] = "Manitoba";
            LookupSectionAbbreviation[76] = "SK"; LookupSectionName[76] = "Saskatchewan";
            LookupSectionAbbreviation[77] = "AB"; LookupSectionName[77] = "Alberta";
            LookupSectionAbbreviation[78] = "BC"; LookupSectionName[78] = "British Columbia";
            LookupSectionAbbreviation[79] = "TER"; LookupSectionName[79] = "Territories";
            LookupSectionAbbreviation[80] = "WCF"; LookupSectionName[80] = "West Central Florida";
            LookupSectionAbbreviation[81] = "ONS"; LookupSectionName[81] = "Ontario South";
            LookupSectionAbbreviation[82] = "ONE"; LookupSectionName[82] = "Ontario East";
            LookupSectionAbbreviation[0] = "GH"; LookupSectionName[0] = "Golden Horseshoe";
            LookupSectionAbbreviation[83] = "PE"; LookupSectionName[83] = "Prince Edward Island";
            LookupSectionAbbreviation[84] = "NB"; LookupSectionName[84] = "New Brunswick";
        }
        /// <summary>
        /// Linear search of the abbreviation table, bounded by the number of section labels found
        /// at load rather than by the table size. Entries beyond that count are never found.
        /// Returns an empty string when no entry matches.
        /// </summary>
        private string LookupFullSectionName(string q)
        {
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                if (LookupSectionAbbreviation[i] == q)
                {
                    return LookupSectionName[i];
                }
            }
            return "";
        }
        /// <summary>
        /// Walks the log newest first and uses only the most recent exact call match. That record
        /// fills section, precedence and check only where the operator has left the field empty,
        /// and the scan stops there.
        /// </summary>
        private void PreviousContactInfo(string call)
        {
            for (int i = QSOList.QSOlist.Count - 1; i > -1; i--)
            {
                if (QSOList.QSOlist[i].fldCall == call)
                {
                    if (txtEntrySection.TextLength == 0)
                    {
                        txtEntrySection.Text = QSOList.QSOlist[i].fldSection;
                    }
                    if (txtEntryPrecedence.TextLength == 0)
                    {
                        txtEntryPrecedence.Text = QSOList.QSOlist[i].fldPrecedence;
                    }
                    if (txtEntryCheck.TextLength == 0)
                    {
                        txtEntryCheck.Text = QSOList.QSOlist[i].fldCheck;
                    }
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Loads a clicked spot into the entry fields. Sub-item 1 is the call, 2 the frequency and
        /// 3 the text shown in the dialogue. The other fields are cleared first, so no earlier
        /// entry leaks into the new contact. Exceptions are swallowed.
        /// </summary>
        private void lvDXSpot_Click(object sender, EventArgs e)
        {
            try
            {
                ClearLocalAllEntryTextBoxes();
                txtEntryCall.Focus();
                lblDialogue.BackColor = Color.FromArgb(0, 192, 192);
                if (lvDXSpot.SelectedItems.Count > 0)
                {
                    txtEntryCall.Text = lvDXSpot.SelectedItems[0].SubItems[1].Text;

                    // Puts the caret at the end of the call with nothing selected, so typing
                    // extends the call instead of replacing it.
                    txtEntryCall.SelectionLength = 0;
                    txtEntryCall.SelectionStart = txtEntryCall.TextLength;
                    lblDialogue.Text = lvDXSpot.SelectedItems[0].SubItems[1].Text + ": " + lvDXSpot.SelectedItems[0].SubItems[3].Text + " on " + lvDXSpot.SelectedItems[0].SubItems[2].Text + "!";
                    double freq = 0;
                    // A frequency that doesn't parse leaves 0. The rig is then not retuned and the
                    // frequency field is not written, though band and mode are still derived from
                    // 0.
                    double.TryParse(lvDXSpot.SelectedItems[0].SubItems[2].Text, out freq);

                    if (RigInterface.PollingRig && freq > 0)
                    {
                        RigInterface.ChangeFrequency(freq, true, false);
                    }

                    // Any mode other than CW collapses to SSB. On the 160 band the current mode is
                    // kept instead of the derived one.
                    string newmode = "SSB";

                    newmode = RigInterface.DetermineMode(freq, newmode, false);
                    if (newmode != "CW")
                    {
                        newmode = "SSB";
                    }
                    Variables.currentBand = BandSectionStateLookup.BandFromFrequency(freq.ToString());

                    if (Variables.currentBand == "160")
                    {
                        newmode = Variables.currentMode;
                    }

                    Variables.currentMode = newmode;

                    FormFunctions.SetTextToControl(this, this.txtEntryMode, newmode, 0, true);
                    FormFunctions.SetTextToControl(this, this.txtEntryBand, Variables.currentBand, 0, true);
                    CompletedBandMapClicking();

                    if (freq > 0)
                    {
                        // Frequency is written with five decimal places.
                        FormFunctions.SetTextToControl(this, this.txtEntryFrequency, freq.ToString("N5"), 0, true);
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Toggles the current-band-only filter, rebuilds the list, then returns focus to the first
        /// entry field as the filter controls do.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            MainWorker.ListCurrentBandOnly = checkBox1.Checked;
            MainWorker.ListCallsInMainList(this, listView1, -1);
            if (!serialFirstTabOrderToolStripMenuItem.Checked)
            {
                txtEntryCall.Focus();
            }
            else
            {
                txtEntrySerialNoR.Focus();
            }
        }
    }
}
