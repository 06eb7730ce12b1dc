using System;
using System.Windows.Forms;
namespace ZalleDor
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region  ==== Variables and Properties and Routines ========================================================
        public frmRigInterface formRigInterface;
        NetworkBandAndChat NBaC;
        frmNetworkDisplay formNetworkDisplay;
        public bool accessingDatabase;
        int LastSortOrder;
        public bool PostContestMode;
        bool Listview1RightClickDetect;
        private const int WM_NCLBUTTONDBLCLK = 0xa3;

        private bool NeedToSaveColumnOrder;
        private bool NeedToSaveColumnWidth;
        private bool LastFKeyPressedWasF1ForLoopTracking;
        private byte SoftwareRegisterIterationCounter;
        private bool PhoneEscCheck;
        private bool TrackOperatingTime;
        private byte TCPSecondsElapsedForVerification;
        #region "Form1 Routines - excludes event routines"
        private void SubscribeCWSendingComplete()
        {
            // traps the completion of various sending tasks.
            CW.CompletedSending += CompletedSendingCW;
            Winkey.CompletedWKSending += CompletedSendingCWWK;
            Winkey.WKEcho += CharacterSentWK;
            Winkey.WKNewSpeedPot += SpeedWK;
            DXFiltering.CompletedClicking += CompletedBandMapClicking;
        }

        private void SubscribeRigInterface(RigInterface RFI)
        {
            RFI.FrequencyData += SetTextRig;
        }

        private void SubscribeNetworkBandAndChat(NetworkBandAndChat NBaC)
        {
            NBaC.NewMessage += DisplayNewMessage;
            NBaC.NewBandOverlap += BandOverlapAlert;
            NBaC.NewDXSpot += DXDataFromServer;
            NBaC.NewNetworkTransaction += NetworkTransactionFromServer;
        }

        private void CompletedSendingCW()
        {
            if (CW.NeedToEnterContact)
            {
                // Clear the flag before logging so one completion event logs the contact only
                // once.
                CW.NeedToEnterContact = false;
                LogTheContact();
            }
            // Repeat restarts only when repeat is on, the delay is positive and the keying option
            // is 1 or 2; a zero delay never arms the timer.
            if (CW.RepeatOn == true & CW.RepeatDelay > 0d & CW.KeyingOption > 0 & CW.KeyingOption < 3)
            {
                // The delay is in seconds and the timer wants milliseconds, so 2.5 becomes 2500.
                LooptimerDelay.Interval = Convert.ToInt32(CW.RepeatDelay * 1000.0d);
                LooptimerDelay.Enabled = true;
            }
        }

        private void CompletedBandMapClicking()
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
            var oldcall = txtEntryCall.Text;
            var oldband = txtEntryBand.Text;
            var oldmode = txtEntryMode.Text;
            var oldfreq = txtEntryFrequency.Text;
            // Clearing wipes every entry box, so call, band, mode and frequency are saved first
            // and put back afterwards.
            ClearLocalAllEntryTextBoxes();
            // With an empty saved call nothing is restored and the fields stay cleared.
            if (oldcall.Length > 0)
            {
                txtEntryCall.Text = oldcall;
                // Put the caret after the call so typing carries on at the end.
                txtEntryCall.SelectionStart = txtEntryCall.TextLength;
                txtEntryFrequency.Text = oldfreq;
                txtEntryBand.Text = oldband;
                txtEntryMode.Text = oldmode;
                // The band and mode actions run only after the text boxes hold the restored
                // values, since they follow those values.
                mnuBandChangeActions();
                mnuBandCheckOnStartup();
                mnuModeChangeActions();
                mnuModeCheckOnStartup();
            }
        }
        // function is accesed through a delegation - in other words it gets called by a different 
        // function in a different class
        private void CharacterSentWK(byte letter)
        {
            CW.DisplayWinkeyText(letter, this, lblSmallDialogue);
        }

        // only update changes
        private void SpeedWK(byte wpm)
        {
            // The label is rewritten only when the speed text changes, so repeated reports of the
            // same speed cause no redraw.
            if (lblSmallDialogue.Text != "WPM = " + wpm.ToString())
            {
                FormFunctions.SetControlVisibility(this, lblSmallDialogue, true);
                FormFunctions.SetTextToControl(this, lblSmallDialogue, "WPM = " + wpm.ToString(), 0, true);
            }
        }

        /// <summary>
        /// Unlike the plain CW handler, Winkey completion never starts the repeat timer.
        /// </summary>
        private void CompletedSendingCWWK()
        {
            if (CW.NeedToEnterContact)
            {
                CW.NeedToEnterContact = false;
                LogTheContact();
            }
        }

        // function run in separate thread to update form
        private void DisplayNewMessage(string message, string messageTo, string messagefrom)
        {
            FormFunctions.SetTextToControl(this, lblDialogue, message, 0, true);
        }

        // function run in separate thread to update form
        private void BandOverlapAlert(string messagefrom)
        {
            string AlertMessage = "Careful, " + messagefrom + " is also on " + Variables.currentBand + "!";
            // The same alert for the same station and band is shown once; a new station or band
            // shows again.
            if (AlertMessage != LastBandOverlapAlert)
            {
                FormFunctions.SetTextToControl(this, lblDialogue, AlertMessage, 0, true);
                LastBandOverlapAlert = AlertMessage;
            }
        }
        #endregion
        #endregion

        #region  ==== Start, fields and menu items ===================================================================
        RigInterface RFI;
        public bool LoadingForm1 = true;
        public string LastEnteredCall = "";
        string LastBandOverlapAlert = "";
        bool TCPEntryVerified = true;
        int sortColumn = -1;
        // Parallel lists filled by PopulaterMasterSectionList: an abbreviation and its full name.
        string[] LookupSectionAbbreviation = new string[85];
        string[] LookupSectionName = new string[85];

        public Form1()
        {
            InitializeComponent();
            SuperCheckPartial.Attach(txtEntryCall);
            RFI = new RigInterface();
            formRigInterface = new frmRigInterface(RFI);
            NBaC = new NetworkBandAndChat();
            formNetworkDisplay = new frmNetworkDisplay(NBaC);
            RestoreMenuOptions();
        }

        /// <summary>
        /// Options that only their menu item holds are kept in Variables, and set again at start
        /// through their own handlers.
        /// </summary>
        private void RestoreMenuOptions()
        {
            if (Variables.SerialFirstTabOrder)
                serialFirstTabOrderToolStripMenuItem_Click(null, null);
            if (Variables.BeginInNumberField)
                beginInNumberFieldToolStripMenuItem_Click(null, null);
            if (Variables.PostContestMode)
                postContestModeToolStripMenuItem_Click(null, null);
            qSOsHrRateThisPCOnlyToolStripMenuItem.Checked = Variables.QSOsHrRateThisPCOnly;
            serialFirstTabOrderToolStripMenuItem.CheckedChanged += (s, e) => Variables.SerialFirstTabOrder = serialFirstTabOrderToolStripMenuItem.Checked;
            beginInNumberFieldToolStripMenuItem.CheckedChanged += (s, e) => Variables.BeginInNumberField = beginInNumberFieldToolStripMenuItem.Checked;
            postContestModeToolStripMenuItem.CheckedChanged += (s, e) => Variables.PostContestMode = postContestModeToolStripMenuItem.Checked;
            qSOsHrRateThisPCOnlyToolStripMenuItem.CheckedChanged += (s, e) => Variables.QSOsHrRateThisPCOnly = qSOsHrRateThisPCOnlyToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Esc or Clear: empties the entry, stops sending and starts again in the first field.
        /// </summary>
        public void EscReset()
        {
            FormFunctions.ClearAllEntryTextBoxes(this);
            CW.StopSendingNow();
            CW.RepeatOn = false;
            LooptimerDelay.Enabled = false;
            lblDialogue.Text = "";
            lblDialogue.BackColor = System.Drawing.Color.FromArgb(0, 192, 192);
            lblPossibleDuplicates.Text = "";
            lblNew.Visible = false;
            btnDelete.Visible = false;
            btnEdit.Visible = false;
            fileTimer.Enabled = true;
            if (!serialFirstTabOrderToolStripMenuItem.Checked)
                txtEntryCall.Focus();
            else
                txtEntrySerialNoR.Focus();
        }

        private void UpdateBandAndModeStatus()
        {
            FormFunctions.SetTextToControl(this, lblBand, Variables.currentBand, 0, true);
            NBaC.SendBandAndMode(Variables.currentBand, Variables.currentMode);
        }

        /// <summary>
        /// Each saved font goes on the controls designed with the font it was taken from.
        /// </summary>
        private void UpdateCustomizedColorsAndFonts()
        {
            System.Drawing.Font textBox = txtEntryCall.Font, label = lblScore.Font, form = lblScorePoints.Font;
            foreach (Control c in Controls)
            {
                if (c.Font.Equals(textBox))
                    c.Font = Variables.TextBoxFont ?? c.Font;
                else if (c.Font.Equals(label))
                    c.Font = Variables.LabelFont ?? c.Font;
                else if (c.Font.Equals(form))
                    c.Font = Variables.FormFont ?? c.Font;
            }
        }

        private void mnuBand_Click(object sender, EventArgs e)
        {
            Variables.currentBand = (string)((ToolStripMenuItem)sender).Tag;
            mnuBandChangeActions();
        }

        public void mnuBandChangeActions()
        {
            mnuBandCheckOnStartup();
            UpdateBandAndModeStatus();
            if (MainWorker.ListCurrentBandOnly)
                MainWorker.ListCallsInMainList(this, listView1, -1);
        }

        /// <summary>
        /// Ticks the band menu item of the current band and no other.
        /// </summary>
        public void mnuBandCheckOnStartup()
        {
            foreach (ToolStripItem item in bandToolStripMenuItem.DropDownItems)
            {
                if (item is ToolStripMenuItem)
                    FormFunctions.SetMenuItemSafe(this, (ToolStripMenuItem)item, (string)item.Tag == Variables.currentBand);
            }
            FormFunctions.SetTextToControl(this, lblBand, Variables.currentBand, 0, true);
        }

        private void mnuModeCW_Click(object sender, EventArgs e)
        {
            Variables.currentMode = "CW";
            mnuModeChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuModeCW, true);
        }

        private void mnuModePH_Click(object sender, EventArgs e)
        {
            Variables.currentMode = "PH";
            mnuModeChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuModePH, true);
        }

        private void endToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void allowDuplicatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.AllowDuplicates = !MainWorker.AllowDuplicates;
            allowDuplicatesToolStripMenuItem.Checked = MainWorker.AllowDuplicates;
        }

        private void listPreviousContactsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.ListPreviousMatchesOnCallTab = !Variables.ListPreviousMatchesOnCallTab;
            listPreviousContactsToolStripMenuItem.Checked = Variables.ListPreviousMatchesOnCallTab;
        }

        /// <summary>
        /// After the contest the date and time of each contact are typed in.
        /// </summary>
        private void postContestModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PostContestMode = !PostContestMode;
            postContestModeToolStripMenuItem.Checked = PostContestMode;
            foreach (Control c in new Control[] { txtEntryDate, txtEntryTimeOn, lblEntryDate, lblEntryTimeOn })
                c.Visible = PostContestMode;
        }

        private void refreshRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string answer = (MainWorker.RefreshRate / 1000.0).ToString();
            InputBox.Display("Refresh Rate?", "Please enter how many seconds apart the log file is checked for contacts made by other stations.", ref answer);
            double seconds;
            if (double.TryParse(answer, out seconds) && seconds >= 0.1)
            {
                MainWorker.RefreshRate = (int)(seconds * 1000);
                fileTimer.Interval = MainWorker.RefreshRate;
                MainWorker.SaveSettings();
            }
        }

        /// <summary>
        /// Asks your call, precedence, section and check, the exchange you send.
        /// </summary>
        private void setupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            void Ask(string title, string prompt, ref string setting)
            {
                string answer = setting;
                if (InputBox.Display(title, prompt, ref answer) == DialogResult.OK)
                    setting = answer.ToUpper();
            }
            Ask("Your Call?", "Please enter your call sign.", ref Variables.userCall);
            Ask("Your Precedence?", "Please enter your precedence (Q, A, B, U, M or S).", ref Variables.userClass);
            Ask("Your Section?", "Please enter your ARRL section abbreviation.", ref Variables.userSection);
            Ask("Your Check?", "Please enter your check (the last two digits of the year you were first licensed).", ref Variables.userCheck);
            PopulateExchangeLabels();
            MainWorker.SaveSettings();
        }

        private void tmrOnStartAfterLoad_Tick(object sender, EventArgs e)
        {
            tmrOnStartAfterLoad.Enabled = false;
            if (lblDialogue.Text == "Loading Log Data!")
                lblDialogue.Text = "";
        }

        private void mnuShowRigInterface_Click(object sender, EventArgs e)
        {
            formRigInterface.Show();
        }

        private void mnuShowFormNetwork_Click(object sender, EventArgs e)
        {
            formNetworkDisplay.Show();
        }

        private void txtEntrySection_TextChanged(object sender, EventArgs e)
        {
            CheckForNewLabelDisplay();
        }

        /// <summary>
        /// Renumbers the contacts 1 to n in their present order.
        /// </summary>
        private void resetCounterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                MessageBox.Show("This is a TCP Network client.  Only the server " + NetworkBandAndChat.ServerName + " can renumber the log file.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            fileTimer.Enabled = false;
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldPrimaryKey");
            AccessDatabaseManager.CloseMDBConnection();
            MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
            foreach (VariablesQSORecord qso in QSOListTemp.QSOlistTemp)
                MainWorker.AddRecord(qso, 1);
            AccessDatabaseManager.CloseMDBConnection();
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            UpdateScoreLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
            TellTCPClientsAboutFileChange();
            fileTimer.Enabled = true;
        }
        #endregion

        #region  ==== Rig interface ====================================================================================
        /// <summary>
        /// The polling thread's answer from the radio: fills the frequency, band and mode boxes
        /// and, when the radio has changed band or mode, switches the log's band or mode too.
        /// </summary>
        private void SetTextRig(string frequency, string band, string mode)
        {
            // The band and mode actions touch menus, lists and timers, so all runs on the form's
            // thread; the polling thread does not wait for it, so a closing form cannot hold it.
            if (InvokeRequired)
            {
                BeginInvoke(new FrequencyDataHandler(SetTextRig), frequency, band, mode);
                return;
            }
            if (txtEntryFrequency.Text != frequency)
                FormFunctions.SetTextToControl(this, txtEntryFrequency, frequency, 0, false);
            if (txtEntryBand.Text != band)
                FormFunctions.SetTextToControl(this, txtEntryBand, band, 0, false);
            if (band != Variables.currentBand)
            {
                Variables.currentBand = band;
                mnuBandChangeActions();
            }
            // A mode the radio names but the log does not know leaves the log's mode alone.
            if (mode.Length == 0)
                return;
            if (txtEntryMode.Text != mode)
                FormFunctions.SetTextToControl(this, txtEntryMode, mode, 0, false);
            if (mode != Variables.currentMode)
            {
                Variables.currentMode = mode;
                mnuModeChangeActions();
                mnuModeCheckOnStartup();
            }
        }
        #endregion

        #region  ==== DX spotting ======================================================================================
        // A spot line another station of the network passes on; it comes on the network's thread.
        private void DXDataFromServer(string spot)
        {
            if (!IsDisposed && IsHandleCreated)
                BeginInvoke(new Action(() => ListSpotLine(spot)));
        }

        /// <summary>
        /// Lists a cluster line that holds a spot; other lines are passed over. A spot from this
        /// station's own cluster link (passOn) goes on to the other stations of the network.
        /// </summary>
        public void ListSpotLine(string line, bool passOn = false)
        {
            DXSpot spot = DXSpot.Parse(line);
            if (spot == null)
                return;
            if (passOn && NetworkBandAndChat.NetworkFunctionsEnabled)
                NBaC.SendDXSpot(line);
            DXFiltering.AddSpot(spot);
            RefreshDXSpotList();
        }

        /// <summary>
        /// Lists the spots newest first, their status worked out afresh, and marks the needed
        /// sections that have a station spotted.
        /// </summary>
        public void RefreshDXSpotList()
        {
            lvDXSpot.BeginUpdate();
            lvDXSpot.Items.Clear();
            lock (DXFiltering.Spots)
            {
                for (int i = 0; i < DXFiltering.Spots.Count; i++)
                {
                    DXSpot s = DXFiltering.Spots[i];
                    ListViewItem item = new ListViewItem(new[] { (i + 1).ToString(), s.Call, s.Frequency.ToString("N4"), s.Comment, DXFiltering.Status(s.Call), s.QTH, s.Prefix, s.Time, s.Continent, s.Bearing, s.Distance });
                    item.Tag = s;
                    if (item.SubItems[4].Text.StartsWith("Worked"))
                        item.ForeColor = System.Drawing.Color.Gray;
                    lvDXSpot.Items.Add(item);
                }
            }
            lvDXSpot.EndUpdate();
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                Label section = MainWorker.lblSecCtl[i];
                if (section.ForeColor != Variables.MultiplierColorWorked)
                    section.ForeColor = DXFiltering.LastSpotForSection(MainWorker.lblSecAbbr[i]) != null ? Variables.MultiplierColorNeededSpot : Variables.MultiplierColorRemaining;
            }
        }

        private void DisplaySpotOnMouseHover(string section)
        {
            DXSpot s = DXFiltering.LastSpotForSection(section);
            if (s != null)
                lblPossibleDuplicates.Text += "   Spotted: " + s.Call + " on " + s.Frequency.ToString("N4") + " at " + s.Time + " by " + s.Spotter + "  " + s.Comment;
        }

        private void TuneToLastSpotAfterLblSectionClick(string section)
        {
            DXSpot s = DXFiltering.LastSpotForSection(section);
            if (s == null)
                return;
            TuneToSpot(s);
            txtEntrySection.Text = section;
        }

        /// <summary>
        /// Picks the spot in the spot list and takes it as a click on it would: call, band, mode
        /// and frequency filled and the rig tuned.
        /// </summary>
        public void TuneToSpot(DXSpot spot)
        {
            lvDXSpot.SelectedItems.Clear();
            foreach (ListViewItem item in lvDXSpot.Items)
            {
                if (item.Tag == spot)
                {
                    item.Selected = true;
                    lvDXSpot_Click(lvDXSpot, EventArgs.Empty);
                    return;
                }
            }
        }

        /// <summary>
        /// After a contact is stored: spots it when spotting on entry is on and a cluster is
        /// connected, and moves to the next spot on the band when jumping is on.
        /// </summary>
        public void AfterEntrySpotAndJump()
        {
            if (Variables.SpotStationsOnEntry && MainWorker.telnetWorker.Connected)
                MainWorker.SpotLast(lblDialogue);
            RefreshDXSpotList();
            if (!DXFiltering.JumpToNextDXSpotOnEntry || QSOList.QSOlist.Count == 0)
                return;
            DXSpot next = DXFiltering.NextSpot(Variables.currentBand, DXSpot.ToMHz(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldFrequency));
            if (next != null)
                TuneToSpot(next);
        }

        private void ShowSeparateDXForm()
        {
            new frmBandMap(TuneToSpot) { Owner = this }.Show();
        }
        #endregion

        #region  ==== Network ==========================================================================================
        /// <summary>
        /// A log transaction. The server (TCP logging, not a client) writes ADD, EDIT and DELETE to
        /// its log and passes each on to every client, an ADD with the key the log gave it; a
        /// client takes what the server sends. Either way this station then lists it. CHECK carries
        /// the server's count and last key: a client whose copy differs asks for the whole LOG.
        /// </summary>
        private void NetworkTransactionFromServer(string transaction)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(NetworkTransactionFromServer), transaction);
                return;
            }
            bool server = !NetworkLogging.TCPNetworkClient;
            string kind = NetworkBandAndChat.Tag(transaction, "TRANSACTION");
            string data = NetworkBandAndChat.Tag(transaction, "XMLDATA");
            string path = MainWorker.userPathFile;
            try
            {
                if (kind == "CHECK" || kind == "")
                {
                    // A client's timer asks with a bare <CHECK>; the server answers every client.
                    if (server && kind == "")
                        TellTCPClientsAboutFileChange();
                    else if (server)
                        NBaC.Broadcast(transaction);
                    else if (NetworkBandAndChat.Tag(data, "COUNT") != MainWorker.CCounter.ToString() || NetworkBandAndChat.Tag(data, "LAST") != MainWorker.LastLoadedPrimaryKeyNumberIncrement.ToString())
                        NBaC.SendFromClientToServer(NetworkLogMessage("LOG", ""));
                    return;
                }
                if (kind == "LOG")
                {
                    if (server)
                        NBaC.Broadcast(NetworkLogMessage("LOG", NetworkLogging.CreateStringLog(QSOList.QSOlist)));
                    else
                    {
                        var log = NetworkLogging.ParseStringLog(data);
                        lock (QSOList.QSOlist)
                        {
                            QSOList.QSOlist.Clear();
                            QSOList.QSOlist.AddRange(log);
                        }
                        RelistAfterNetworkTransaction();
                    }
                    return;
                }
                if (kind == "DELETE")
                {
                    int key = int.Parse(data);
                    if (server)
                        NetworkLogging.DeleteRecord(path, key);
                    lock (QSOList.QSOlist)
                        QSOList.QSOlist.RemoveAll(r => r.fldPrimaryKey == key);
                }
                else if (kind == "ADD" || kind == "EDIT")
                {
                    VariablesQSORecord record = NetworkLogging.ParseStringRecord(data);
                    if (server && kind == "ADD")
                    {
                        MainWorker.AddRecord(record, 0);
                        record.fldPrimaryKey = MainWorker.DetermineLastIndexNumberEntered(path, record.fldCall, record.fldDateStr, record.fldTimeOnStr);
                        transaction = NetworkLogMessage("ADD", NetworkLogging.CreateStringRecord(record));
                    }
                    else if (server)
                        NetworkLogging.UpdateRecord(path, record);
                    lock (QSOList.QSOlist)
                    {
                        int at = QSOList.QSOlist.FindIndex(r => r.fldPrimaryKey == record.fldPrimaryKey);
                        if (at < 0)
                            QSOList.QSOlist.Add(record);
                        else
                            QSOList.QSOlist[at] = record;
                    }
                    // This station's own contact came back from the server, so its entry is done.
                    if (kind == "ADD" && record.fldStation == NetworkBandAndChat.thisClientName && record.fldCall == LastEnteredCall)
                    {
                        TCPEntryVerified = true;
                        TCPSecondsElapsedForVerification = 0;
                    }
                }
                else
                    return;
                if (server)
                {
                    // File-share stations on the same log see edits and deletes through the marker.
                    if (kind != "ADD")
                        MainWorker.WriteEditDeleteFile(path, false);
                    NBaC.Broadcast(transaction);
                }
                RelistAfterNetworkTransaction();
            }
            catch (Exception ex)
            {
                FormFunctions.SetTextToControl(this, lblDialogue, "A network log transaction failed: " + ex.Message, 0, true);
            }
        }

        private static string NetworkLogMessage(string kind, string data)
        {
            return "<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>" + kind + "</TRANSACTION><XMLDATA>" + data + "</XMLDATA><EOR>";
        }

        /// <summary>
        /// Counts, multipliers, score and list anew from QSOList after a transaction changed it.
        /// </summary>
        private void RelistAfterNetworkTransaction()
        {
            MainWorker.RecountLoadedLog();
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            UpdateScoreLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
        }
        #endregion
    }
}
