/*
 * Handles the contact-entry form's option menus, entry-field focus behaviour, network check
 * messages and window resizing. Menu toggles flip shared flags in Variables along with their check
 * marks, and the Enter handlers of the entry boxes read those flags to decide whether to prefill a
 * field or skip past it with a simulated Tab key. The tab-order menu items renumber the same five
 * entry boxes and move focus to the first of them. Resize-end, maximize and title-bar double-click
 * events all go through FormResize and then ResizeCleanup, which realigns controls that scaling
 * moves. Other items open dialogs, pausing fileTimer around the uploader.
 */
using System;
using System.Diagnostics;
using System.Media;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        #region CWTabCode

        /// <summary>
        /// Decides what happens when focus lands on the sent-report box. There are three exits: the
        /// field is skipped when reports are not recorded, it is skipped when it already holds text
        /// and leap-over is on, and otherwise an empty field is filled with the default for the
        /// current mode.
        /// </summary>
        private void txtEntryRSTS_Enter(object sender, EventArgs e)
        {
            if (Variables.RecordRST == false)
            {
                // SendKeys queues a Tab key press, so focus moves on to the next control in tab
                // order once this handler returns.
                SendKeys.Send("{tab}");
                return;
            }
            // The field is only skipped when it is already filled, so a report the operator has
            // typed is kept and is not overwritten by the default.
            if ((txtEntryRSTS.Text.Length > 0) && (Variables.LeapOverRSTFields == true))
            {
                SendKeys.Send("{tab}");
                return;
            }
            if (txtEntryRSTS.Text.Length == 0)
            {
                // PH_CWorDig is called once for each mode class. If it returns none of "CW", "PH"
                // or "DIG", the field stays empty, but it can still be skipped below.
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW")
                    txtEntryRSTS.Text = Variables.RSTDefaultCW;
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                    txtEntryRSTS.Text = Variables.RSTDefaultPH;
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
                    txtEntryRSTS.Text = Variables.RSTDefaultDIG;

                // With leap-over off, focus stays in the field with the default value filled in,
                // so the operator can edit it before moving on.
                if (Variables.LeapOverRSTFields == true)
                    SendKeys.Send("{tab}");
            }
        }

        /// <summary>
        /// Toggles leap-over and keeps the menu check mark and the shared flag in step, because
        /// txtEntryRSTS_Enter reads only the flag.
        /// </summary>
        private void leapOverRSTFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Variables.LeapOverRSTFields == true)
            {
                leapOverRSTFieldToolStripMenuItem.Checked = false;
                Variables.LeapOverRSTFields = false;
            }
            else
            {
                leapOverRSTFieldToolStripMenuItem.Checked = true;
                Variables.LeapOverRSTFields = true;
            }
        }

        /// <summary>
        /// Turning report recording off also clears and disables leap-over, so leap-over can never
        /// be on while recording is off. Turning recording back on enables the leap-over item but
        /// leaves it unchecked, so the operator has to opt in again.
        /// </summary>
        private void recordRSTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Variables.RecordRST == true)
            {
                Variables.RecordRST = false;
                recordRSTToolStripMenuItem.Checked = false;
                leapOverRSTFieldToolStripMenuItem.Checked = false;
                Variables.LeapOverRSTFields = false;
                leapOverRSTFieldToolStripMenuItem.Enabled = false;
            }
            else
            {
                Variables.RecordRST = true;
                recordRSTToolStripMenuItem.Checked = true;
                leapOverRSTFieldToolStripMenuItem.Enabled = true;
            }
        }

        #endregion

        /// <summary>
        /// Shows lblNew only when the typed section matches a known section label whose colour is
        /// not the worked-multiplier colour. Sections of one character or less never match, because
        /// the label is hidden first and the search runs only for two or more characters.
        /// </summary>
        private void CheckForNewLabelDisplay()
        {
            lblNew.Visible = false;

            if (txtEntrySection.TextLength > 1)
            {
                bool SectionFound = false;
                for (int i = 0; i < MainWorker.SectionCounter; i++)
                {
                    if (txtEntrySection.Text == MainWorker.lblSecCtl[i].Text)
                    {
                        SectionFound = true;
                        // An unworked match breaks out with SectionFound set, which leads to
                        // lblNew being shown. A match already drawn in the worked colour returns
                        // at once and leaves the label hidden.
                        if (MainWorker.lblSecCtl[i].ForeColor != Variables.MultiplierColorWorked)
                        {
                            break;
                        }
                        {
                            return;
                        }
                    }
                }
                if (SectionFound == true)
                {
                    lblNew.Visible = true;
                }
            }

        }

        private void txtEntrySpcNum_TextChanged(object sender, EventArgs e)
        {
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            EscReset();
        }

        /// <summary>
        /// Polls the keyer every 50 ms while repeat is active. When the keyer reports status 0,
        /// polling stops and the repeat delay timer is started. For example, a RepeatDelay of 2.5
        /// seconds becomes an interval of 2500 ms.
        /// </summary>
        private void tmrWinkeyStatus_Tick(object sender, EventArgs e)
        {
            try
            {
                // The interval is forced to 50 ms on every tick, so whatever interval the timer
                // was started with only governs the first tick.
                if (tmrWinkeyStatus.Interval != 50)
                {
                    tmrWinkeyStatus.Interval = 50;
                }
                // If repeat was switched off in the meantime, the timer disables itself so it
                // stops polling.
                if (CW.RepeatOn == false)
                {
                    tmrWinkeyStatus.Enabled = false;
                    return;
                }
                if (Winkey.WKStatus == 0)
                {
                    tmrWinkeyStatus.Enabled = false;
                    // Convert.ToInt32 rounds the millisecond value to the nearest integer. Any
                    // exception here, such as an interval of zero or less being rejected, is
                    // discarded by the empty catch and leaves the timer state as it was.
                    LooptimerDelay.Interval = Convert.ToInt32(CW.RepeatDelay * 1000.0);
                    LooptimerDelay.Enabled = true;
                }
            }
            catch
            {
            }
        }

        private void lblBand_Click(object sender, EventArgs e)
        {

        }

        #region beginInTabMenuStuff

        private void txtEntrySection_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Puts the call field first in tab order, followed by serial, precedence, check and
        /// section, and then focuses the call field so typing can start at once.
        /// </summary>
        private void beginInCallFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            beginInCallFieldToolStripMenuItem.Checked = true;
            beginInNumberFieldToolStripMenuItem.Checked = false;

            txtEntryCall.TabIndex = 0;
            txtEntrySerialNoR.TabIndex = 1;
            txtEntryPrecedence.TabIndex = 2;
            txtEntryCheck.TabIndex = 3;
            txtEntrySection.TabIndex = 4;

            txtEntryCall.Focus();
        }

        /// <summary>
        /// Puts serial first, followed by precedence, call, check and section. The check marks of
        /// the two begin-in items are set as a pair, so exactly one of them shows as checked after
        /// either click.
        /// </summary>
        private void beginInNumberFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            beginInCallFieldToolStripMenuItem.Checked = false;
            beginInNumberFieldToolStripMenuItem.Checked = true;

            txtEntrySection.TabIndex = 4;
            txtEntryCheck.TabIndex = 3;
            txtEntryCall.TabIndex = 2;
            txtEntryPrecedence.TabIndex = 1;
            txtEntrySerialNoR.TabIndex = 0;

            txtEntrySerialNoR.Focus();
        }

        #endregion

        private void txtEntrySection_Leave(object sender, EventArgs e)
        {

        }

        #region TCP
        /// <summary>
        /// Periodic check request that a networked client sends to the server. It is sent only when
        /// TCP network logging is on and this instance is a client. The record is framed by BOR and
        /// EOR markers.
        /// </summary>
        private void tmrTCPCheckRequest_Tick(object sender, EventArgs e)
        {
            if ((NetworkLogging.TCPNetworkLogging == true) && (NetworkLogging.TCPNetworkClient == true))
            {
                NBaC.SendFromClientToServer("<BOR><NTWK><CHECK><EOR>");
            }
        }


        /// <summary>
        /// Server-side broadcast sent after a file change. It reports this instance's name, the
        /// contact count and the last loaded primary key increment so that clients can compare
        /// these against their own state. It is sent only when this instance is the server.
        /// </summary>
        private void TellTCPClientsAboutFileChange()
        {
            if ((NetworkLogging.TCPNetworkLogging == true) && (NetworkLogging.TCPNetworkClient == false))
            {
                string Data = "<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>CHECK</TRANSACTION>" +
                    "<XMLDATA><COUNT>" + MainWorker.CCounter.ToString() + "</COUNT><LAST>" + MainWorker.LastLoadedPrimaryKeyNumberIncrement.ToString() + "</LAST></XMLDATA><EOR>";
                NBaC.SendFromServerToClients(Data);
            }
        }
        #endregion

        /// <summary>
        /// Plays a beep and shows a Yes/No dialog. Only Yes opens the donation web page in the
        /// default browser through Process.Start.
        /// </summary>
        private void donateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SystemSounds.Beep.Play();
            if (MessageBox.Show("In response to the often asked question, for which Jane and I are extremely grateful...\r\n\r\n" +
                "'I know your upgrades are free, but I also realize how much time and effort coding enhancements and new programs takes and that your pricing policy doesn't fully reflect that. Can I send you something to show my appreciation for your continued efforts?'\r\n\r\nYes, thanks so much, your continued support in any amount is very welcome and deeply appreciated!\r\n\r\nPlease click Yes to easily donate on line, or send cash, a check or money order, payable to Example Software Inc. to:\r\n\r\nJohn Sample\r\n100 Main St\r\nSpringfield, ST, 00000-0000\r\n\r\nThanks so much for your continued support!",
                "Thanks so much for your continued support!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ProcessStartInfo sInfo = new ProcessStartInfo("http://www.logsoftware.example/donations.html");
                Process.Start(sInfo);
            }
        }
        /// <summary>
        /// Treats the Enter key in the spot list as a click on the selected spot. Setting Handled
        /// stops the list from also processing the carriage return itself.
        /// </summary>
        private void lvDXSpot_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                lvDXSpot_Click(sender, e);
            }
        }

        /// <summary>
        /// Toggles between serial-first and call-first tab order based on this item's own check
        /// mark, and focuses whichever field becomes first. It does not update the begin-in-call or
        /// begin-in-number check marks, even though it sets the same tab indexes they do.
        /// </summary>
        private void serialFirstTabOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (serialFirstTabOrderToolStripMenuItem.Checked == false)
            {
                txtEntrySerialNoR.TabIndex = 0;
                txtEntryPrecedence.TabIndex = 1;
                txtEntryCall.TabIndex = 2;
                txtEntryCheck.TabIndex = 3;
                txtEntrySection.TabIndex = 4;
                serialFirstTabOrderToolStripMenuItem.Checked = true;
                txtEntrySerialNoR.Focus();
            }
            else
            {
                txtEntryCall.TabIndex = 0;
                txtEntrySerialNoR.TabIndex = 1;
                txtEntryPrecedence.TabIndex = 2;
                txtEntryCheck.TabIndex = 3;
                txtEntrySection.TabIndex = 4;
                serialFirstTabOrderToolStripMenuItem.Checked = false;
                txtEntryCall.Focus();
            }
        }

        /// <summary>
        /// Leaving the call field for the serial field runs the second-field processing on the
        /// entered call. The delete and edit buttons are hidden because the form is now in entry
        /// mode rather than editing a selected record.
        /// </summary>
        private void txtEntrySerialNoR_Enter(object sender, EventArgs e)
        {
            MainWorker.SecondFieldEntry(this, txtEntryCall, lblDialogue, lblPossibleDuplicates, lblSmallDialogue);
            btnDelete.Visible = false;
            btnEdit.Visible = false;
        }

        private void webUploadContestStatusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // fileTimer is paused while the modal uploader runs and is re-enabled afterwards
            // whether or not it was running before.
            fileTimer.Enabled = false;
            new frmWebContestUploaderOther().ShowDialog();
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Flips the rate option's check mark and refreshes the time labels straight away, so the
        /// rate display changes without waiting for the next timer update.
        /// </summary>
        private void qSOsHrRateThisPCOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (qSOsHrRateThisPCOnlyToolStripMenuItem.Checked == false)
            {
                qSOsHrRateThisPCOnlyToolStripMenuItem.Checked = true;
            }
            else
            {
                qSOsHrRateThisPCOnlyToolStripMenuItem.Checked = false;
            }
            UpdateTimeLabels();
        }

        /// <summary>
        /// Rewrites a numeric bearing as compass letters when that option is on. The text is
        /// expected to start with the 9-character "Bearing: " prefix, so the number begins at index
        /// 9. For example, "Bearing: 45" yields "45". Setting the label's text raises this event
        /// again, but that inner pass stops once the part after the prefix no longer parses as a
        /// number.
        /// </summary>
        private void lblFormBearing_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if ((Variables.BearingAsCompassPoint == true) && (lblFormBearing.Text.Length > 8))
                {
                    double Bearing;
                    // When the length is exactly 9, the substring is empty and TryParse fails, so
                    // Substring is never given a negative length.
                    if (Double.TryParse(lblFormBearing.Text.Substring(9, lblFormBearing.Text.Length - 9), out Bearing))
                    {
                        FormFunctions.SetTextToControl(this, lblFormBearing, "Bearing: " + MiscellaneousFunctions.ConvertBearingToLetters(Bearing), 0, true);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Opens the settings dialog modally, then opens the results form if partial check is
        /// enabled, set to use a separate form and not already showing. The owner link keeps that
        /// form above this one, and focus goes back to the call field.
        /// </summary>
        private void superCheckPartialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new frmSuperCPSettings().ShowDialog();
            if ((SuperCheckPartial.currentlyShowingForm == false) && (SuperCheckPartial.SCPEnabled == true) && (SuperCheckPartial.showResultsOnSeperateForm == true))
            {
                frmSCP SCPF = new frmSCP(txtEntryCall);
                SCPF.Owner = this;
                SCPF.Show();
                txtEntryCall.Focus();
            }
        }

        private void Form1_ResizeBegin(object sender, EventArgs e)
        {
            FormResize.UserManualResizeBegin(this);
        }

        /// <summary>
        /// Completes a manual resize through FormResize. The third flag is true only when the user
        /// form size is exactly 1.0. Afterwards the controls are realigned and the pending
        /// column-width save flag is cleared.
        /// </summary>
        private void Form1_ResizeEnd(object sender, EventArgs e)
        {
            if (Variables.userFormSize == 1.0)
            {
                FormResize.UserManualResizeEnd(this, true, true, true, true);
            }
            else
            {
                FormResize.UserManualResizeEnd(this, true, true, false, true);
            }
            ResizeCleanup();
            NeedToSaveColumnWidth = false;
        }

        /// <summary>
        /// Resets column widths by deleting the saved widths file after a confirmation that
        /// defaults to No. The save flag is cleared first. When no file exists, nothing is deleted
        /// and no restart prompt is shown.
        /// </summary>
        private void widthsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure that you want to reset your column widths to default?", "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                NeedToSaveColumnWidth = false;
                if (ApplicationPath.FileExists(MainWorker.userPathSettings + "\\MainListColumnWidth.xml") == true)
                {
                    ApplicationPath.DeleteFile(MainWorker.userPathSettings + "\\MainListColumnWidth.xml");
                    MessageBox.Show("Please close and restart this program to complete the default reset.", "Please Close and Restart", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Same flow as the width reset, but for the saved column order file. The width save flag
        /// is not touched here.
        /// </summary>
        private void orderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure that you want to reset your column order to default?", "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (ApplicationPath.FileExists(MainWorker.userPathSettings + "\\MainListColumnOrder.xml") == true)
                {
                    ApplicationPath.DeleteFile(MainWorker.userPathSettings + "\\MainListColumnOrder.xml");
                    MessageBox.Show("Please close and restart this program to complete the default reset.", "Please Close and Restart", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Passes the last contact to MainWorker.SpotLast with the dialogue label, then returns
        /// focus to the call field.
        /// </summary>
        private void btnSpotLast_Click(object sender, EventArgs e)
        {
            MainWorker.SpotLast(lblDialogue);
            txtEntryCall.Focus();
        }

        private void preContestChecklistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ProcessStartInfo sInfo = new ProcessStartInfo("http://www.logsoftware.example/help/contestchecklist.html");
                Process.Start(sInfo);
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Unable to Retrieve Web Page", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void lblQSO3_Click(object sender, EventArgs e)
        {
            Clipboard.SetText("I need: " + MainWorker.GetSectionsRemainingList());
        }

        private void applicationProgramInterfaceAPIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new frmN3FJPTCP().ShowDialog();
        }

        private void historyFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new frmHistoryFile().ShowDialog();
        }

        private void transferViaAPIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            N3FJPAPIClient.AddDirect("TRUE");
        }
        private void dXSpotsSummaryGraphToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmDXSpottingGraph2 DXSG = new frmDXSpottingGraph2();
            DXSG.Show();
        }

        private void btnLog_Click(object sender, EventArgs e)
        {
            LogTheContact();
        }

        /// <summary>
        /// Clicking the dialogue label logs the contact only when a call has been entered.
        /// btnLog_Click logs unconditionally.
        /// </summary>
        private void lblDialogue_Click(object sender, EventArgs e)
        {
            if (txtEntryCall.TextLength > 0)
            {
                LogTheContact();
            }
        }

        private void lblFormBearing_Click(object sender, EventArgs e)
        {
            MainWorker.LabelBearingLongPath(lblFormBearing);
        }

        private void lblEntryCall_Click(object sender, EventArgs e)
        {
            // Builds a "Trying:" line from the call, country, frequency, band and mode fields for
            // pasting elsewhere. Any clipboard exception is discarded.
            try
            {
                Clipboard.SetText("Trying: " + txtEntryCall.Text + ", " + txtEntryCountryWorked.Text + ", " + txtEntryFrequency.Text + ", " + txtEntryBand.Text + " " + txtEntryMode.Text + "!");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the operating-time clock through MainWorker, redisplays the total operating
        /// time, then returns focus to the call field.
        /// </summary>
        private void lblOperatingTime_Click(object sender, EventArgs e)
        {
            MainWorker.UpdateOpTimeClockToRobotQuestion();
            UpdateTotalOperatingTime();
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Runs the same handler as the web upload item, so both items open the same uploader
        /// dialog with fileTimer paused.
        /// </summary>
        private void n3FJPHTMLFormattedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            webUploadContestStatusToolStripMenuItem_Click(sender, e);
        }

        private void otherOnlineScoreSitesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            new frmWebContestUploaderOther().ShowDialog();
            fileTimer.Enabled = true;
        }

        private void spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.ToggleSpotStationsOnEntry(this, lblDialogue, spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem);
        }

        private void jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.ToggleJumpToNextDXSpotOnEntry(this, lblDialogue, jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem);
        }

        /// <summary>
        /// The band map gets the entry boxes it reads from and writes to. Its owner is set before
        /// Show, and focus returns to the call field so the operator can keep typing.
        /// </summary>
        private void bandMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new frmBandMap(txtEntryCall, txtEntryFrequency, txtEntryDate, txtEntryTimeOn, txtEntryBand, txtEntryMode, txtEntryNameR, txtEntryComments, txtEntryState, txtEntryCountyR)
            {
                Owner = this
            }.Show();
            txtEntryCall.Focus();
        }

        private void largeDXSpotsFormToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSeparateDXForm();
        }

        private void label12_Click(object sender, EventArgs e)
        {
            Clipboard.SetText("I need: " + MainWorker.GetSectionsRemainingList());
        }

        private void shortcutListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.DisplayShortcutListForm(this);
        }

        /// <summary>
        /// Ignored while LoadingForm1 is set, so resizes made during startup do not trigger
        /// rescaling. Control.MouseButtons passes the current mouse button state to FormResize. The
        /// last two flags are true only at size 1.0.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            if (LoadingForm1 == false)
            {
                if (Variables.userFormSize == 1.0)
                {
                    FormResize.FormMaximizeButtonEvent(this, MouseButtons, true, true, true);
                }
                else
                {
                    FormResize.FormMaximizeButtonEvent(this, MouseButtons, true, false, false);
                }
                ResizeCleanup();
            }
        }

        /// <summary>
        /// Intercepts double-clicks on the window's non-client area, such as the title bar. The
        /// message is handled here with a zero result and is not passed to base.WndProc, so Windows
        /// does not apply its own maximize or restore. All other messages go through unchanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCLBUTTONDBLCLK)
            {
                if (Variables.userFormSize == 1.0)
                {
                    FormResize.FormDoubleClickEvent(this, true);
                }
                else
                {
                    FormResize.FormDoubleClickEvent(this, false);
                }
                ResizeCleanup();
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Returns true when the form already matches the primary screen's working area. Otherwise
        /// it offers to resize the form and returns true only if the user accepts both the resize
        /// and the confirmation that follows, in which case the settings are saved first. Any No
        /// answer returns false.
        /// </summary>
        private bool CheckFormWidthAndHeight()
        {
            if ((this.Width != Screen.PrimaryScreen.WorkingArea.Width) || (this.Height != Screen.PrimaryScreen.WorkingArea.Height))
            {
                if (MessageBox.Show("The height and width of the form must match the height and width of your primary screen's working area.\r\n\r\nForm Height = " +
                this.Height.ToString() + "\r\n" + "Screen Height = " + Screen.PrimaryScreen.WorkingArea.Height.ToString() + "\r\n\r\nForm Width = " + this.Width.ToString() + "\r\nScreen Width = " +
                Screen.PrimaryScreen.WorkingArea.Width.ToString() + "\r\n\r\nDo you wish to set AC Log to your screen dimensions now?", "Correct Dimensions", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                == DialogResult.Yes)
                {
                    object obj = new object();
                    EventArgs evnt = new EventArgs();
                    // The form is moved to the working area's origin before resizing, and the
                    // resize is wrapped in the begin and end handlers so FormResize processes it
                    // just as it would a drag by the user.
                    this.Left = Screen.PrimaryScreen.WorkingArea.Left;
                    this.Top = Screen.PrimaryScreen.WorkingArea.Top;
                    Form1_ResizeBegin(obj, evnt);
                    this.Width = Screen.PrimaryScreen.WorkingArea.Width;
                    this.Height = Screen.PrimaryScreen.WorkingArea.Height;
                    Form1_ResizeEnd(obj, evnt);
                    // DoEvents lets the resized form repaint before the confirmation dialog
                    // appears, so the user can judge whether the form fills the screen.
                    System.Windows.Forms.Application.DoEvents();
                    if (MessageBox.Show("Form size updated.  Do you wish to proceed?\r\n\r\nIf the form is accurately filling your monitor, please click Yes to continue.  Otherwise, your customizations may not display properly after you close and restart AC Log.", "Proceed?", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                    == DialogResult.Yes)
                    {
                        MainWorker.SaveSettings();
                        return true;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Realigns controls after any resize. The menu strip is pinned to the top, and the radio
        /// buttons, check boxes and Find button are aligned vertically to their labels, with the
        /// Find button offset by 2. The menu font is scaled to fit only when the size is 1.0.
        /// </summary>
        private void ResizeCleanup()
        {
            menuStrip1.Top = 0;

            FormResize.PositionControlOnControlVerticalOffset(radioButtonLast20, lblRecentContacts, 0, true);
            FormResize.PositionControlOnControlVerticalOffset(radioButtonAl, lblRecentContacts, 0, true);
            FormResize.PositionControlOnControlVerticalOffset(checkBox1, lblRecentContacts, 0, true);
            FormResize.PositionControlOnControlVerticalOffset(btnFind, lblRecentContacts, 2, false);

            FormResize.PositionControlOnControlVerticalOffset(chkAnyPortionOfCall, label4, 0, true);

            if (Variables.userFormSize == 1.0)
            {
                FormResize.ScaleDownFontToContrlSize(menuStrip1);
            }
        }


        /// <summary>
        /// After confirmation, restores the light theme colours, reapplies colours to the form and
        /// recolours the worked sections. AssignColors alone would not update the section labels.
        /// </summary>
        private void resetColorsToLightThemeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DarkMode.VerifyResetMessage(lblDialogue) == true)
            {
                DarkMode.ResetLightThemeColors();
                AssignColors(false);
                ColorSectionsWorkedOnLoad();
            }
        }

        private void resetColorsToDarkThemeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DarkMode.VerifyResetMessage(lblDialogue) == true)
            {
                DarkMode.ResetDarkThemeColors();
                AssignColors(false);
                ColorSectionsWorkedOnLoad();
            }
        }

        private void grayLineMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new SolarTerminatorForm(this);
        }

        private void askJulietChatbotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new Juliet(this);
        }

        private void thirdPartyAcknowledgementsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new ThirdPartyAcknowledgementsForm(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is created only when the designer adds non-control components, so it can
            // be null here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
