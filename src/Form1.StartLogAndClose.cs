/*
 * Sets up the main contest log window, logs each contact typed into the entry boxes, and shuts the
 * program's services down when the window closes. Form1_Load builds the main log and DX spot list
 * columns, sets fonts, colours and size, and shows the window. It then calls DisplayLogo and
 * OnStart, which connect the rig, network, telnet and timers and load the log file unless this
 * station is a TCP network client. The key handlers send Space to the next field and Enter to
 * LogTheContact. LogTheContact copies the boxes into a VariablesQSORecord, shows it locally or
 * sends it over the network, and hands it to backgroundWorker1 to save. CloseForm1Routine stops
 * timers, ports and services, then saves layout, settings and backups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Headers and widths are built as two parallel lists, so width i belongs to header i.
        /// Adding, removing or moving a header shifts every later column index used below: there
        /// are 65 columns, from Rec at 0 to TrnID at 64. Most columns are given a width of 0 here.
        /// "Mode" at 29 and "Mode " at 30 differ only by a trailing space, and only 30 gets a
        /// width.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e) ////////////////////////// TOP FORM1 LOAD ///////////////////
        {
            Text = Constants.FullTitle;

            List<string> headers = new List<string>();
            List<int> widths = new List<int>();

            headers.Add("Rec"); widths.Add(90);
            headers.Add("Age"); widths.Add(000);
            headers.Add("ARCI"); widths.Add(000);
            headers.Add("Bnd"); widths.Add(100);
            headers.Add("Call"); widths.Add(150);
            headers.Add("Category"); widths.Add(000);
            headers.Add("Check"); widths.Add(120);
            headers.Add("Class"); widths.Add(000);
            headers.Add("Comments"); widths.Add(000);
            headers.Add("PC Name"); widths.Add(000);
            headers.Add("Contest ID"); widths.Add(000);
            headers.Add("Cont"); widths.Add(000);
            headers.Add("DXCC"); widths.Add(000);
            headers.Add("Country"); widths.Add(000);
            headers.Add("County R"); widths.Add(000);
            headers.Add("County S"); widths.Add(000);
            headers.Add("CQz"); widths.Add(000);
            headers.Add("Date   /   Time"); widths.Add(190);
            headers.Add("Fists"); widths.Add(000);
            headers.Add("Frequency"); widths.Add(000);
            headers.Add("Future1"); widths.Add(000);
            headers.Add("Future2"); widths.Add(000);
            headers.Add("Grid R"); widths.Add(000);
            headers.Add("Grid S"); widths.Add(000);
            headers.Add("IARUz"); widths.Add(000);
            headers.Add("Init"); widths.Add(000);
            headers.Add("IOTA"); widths.Add(000);
            headers.Add("ITUz"); widths.Add(000);
            headers.Add("Lighthouse"); widths.Add(000);
            headers.Add("Mode"); widths.Add(000);
            headers.Add("Mode "); widths.Add(100);
            headers.Add("Name R"); widths.Add(000);
            headers.Add("Name S"); widths.Add(000);
            headers.Add("Operator"); widths.Add(150);
            headers.Add("Other 1"); widths.Add(000);
            headers.Add("Other 2"); widths.Add(000);
            headers.Add("Other 3"); widths.Add(000);
            headers.Add("Other 4"); widths.Add(000);
            headers.Add("Other 5"); widths.Add(000);
            headers.Add("Other 6"); widths.Add(000);
            headers.Add("Other 7"); widths.Add(000);
            headers.Add("Other 8"); widths.Add(000);
            headers.Add("Pnts"); widths.Add(000);
            headers.Add("Pwr"); widths.Add(000);
            headers.Add("Prec"); widths.Add(90);
            headers.Add("Pfx"); widths.Add(000);
            headers.Add("Prop Mode"); widths.Add(000);
            headers.Add("R Conf By"); widths.Add(000);
            headers.Add("S Conf By"); widths.Add(000);
            headers.Add("R"); widths.Add(000);
            headers.Add("S"); widths.Add(000);
            headers.Add("QTH Grp"); widths.Add(000);
            headers.Add("Rcvd"); widths.Add(000);
            headers.Add("Snt"); widths.Add(000);
            headers.Add("Sat Name"); widths.Add(000);
            headers.Add("Sec"); widths.Add(120);
            headers.Add("# R"); widths.Add(80);
            headers.Add("# S"); widths.Add(80);
            headers.Add("SPC"); widths.Add(000);
            headers.Add("SPC#"); widths.Add(000);
            headers.Add("ST"); widths.Add(000);
            headers.Add("Station"); widths.Add(000);
            headers.Add("10-10"); widths.Add(000);
            headers.Add("Off"); widths.Add(000);
            headers.Add("TrnID"); widths.Add(000);

            ListviewManager.SetHeaders(listView1, headers.ToArray(), true);
            ListviewManager.SetHeaderWidths(listView1, widths.ToArray());

            // Traced against the header list, the display order after Rec becomes # S (57), # R
            // (56), Prec (44), Call (4), Check (6), Class (7), Sec (55), Date / Time (17), Bnd (3)
            // and "Mode " (30).
            listView1.Columns[57].DisplayIndex = 1;
            listView1.Columns[56].DisplayIndex = 2;
            listView1.Columns[44].DisplayIndex = 3;
            listView1.Columns[4].DisplayIndex = 4;
            listView1.Columns[6].DisplayIndex = 5;
            listView1.Columns[7].DisplayIndex = 6;
            listView1.Columns[55].DisplayIndex = 7;
            listView1.Columns[17].DisplayIndex = 8;
            listView1.Columns[3].DisplayIndex = 9;
            listView1.Columns[30].DisplayIndex = 10;

            // The right-aligned columns are Bnd, Frequency, Pnts, # R, # S and TrnID.
            listView1.Columns[3].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[19].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[42].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[56].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[57].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[64].TextAlign = HorizontalAlignment.Right;

            // This runs after the default DisplayIndex values are set, so any column order loaded
            // here replaces them.
            LoadColumnOrder();

            // The DX spot list has 11 columns, and the Rec column at index 0 is given a width of 0
            // as well.
            List<string> headers1 = new List<string>();
            List<int> widths1 = new List<int>();

            headers1.Add("Rec"); widths1.Add(000);
            headers1.Add("Call"); widths1.Add(180);
            headers1.Add("Frequency"); widths1.Add(150);
            headers1.Add("Comments"); widths1.Add(450);
            headers1.Add("Status"); widths1.Add(180);
            headers1.Add("QTH"); widths1.Add(180);
            headers1.Add("Prefix"); widths1.Add(90);
            headers1.Add("Time"); widths1.Add(90);
            headers1.Add("Continent"); widths1.Add(70);
            headers1.Add("Bearing"); widths1.Add(90);
            headers1.Add("Distance"); widths1.Add(90);

            ListviewManager.SetHeaders(lvDXSpot, headers1.ToArray(), true);
            ListviewManager.SetHeaderWidths(lvDXSpot, widths1.ToArray());

            // Frequency, Bearing and Distance are right-aligned, and Status and Continent are
            // centred.
            lvDXSpot.Columns[2].TextAlign = HorizontalAlignment.Right;
            lvDXSpot.Columns[4].TextAlign = HorizontalAlignment.Center;
            lvDXSpot.Columns[8].TextAlign = HorizontalAlignment.Center;
            lvDXSpot.Columns[9].TextAlign = HorizontalAlignment.Right;
            lvDXSpot.Columns[10].TextAlign = HorizontalAlignment.Right;

            FormFunctions.ClearAllEntryTextBoxes(this);
            FormResize.Resize(this, 1, 0, 1904, 1014, false);

            // The Restore* variables take the fonts the controls have now, before the customised
            // fonts below are applied.
            Variables.RestoreTextBoxFont = txtEntryCall.Font;
            Variables.RestoreFormFont = Font;
            Variables.RestoreMainListFont = listView1.Font;
            Variables.RestoreDXListFont = lvDXSpot.Font;
            Variables.RestoreLabelFont = lblEntryCall.Font;

            // When MainListFont is already set, the stored colours and fonts are applied to the
            // form. Otherwise every Variables colour and font is seeded from the current controls,
            // so later code that reads them does not find them unset.
            if (Variables.MainListFont != null)
            {
                AssignColors(true);
                UpdateCustomizedColorsAndFonts();
                txtEntryCall.BackColor = Variables.ActiveTextBoxBackColor;
            }
            else
            {
                Variables.FormColor = BackColor;
                Variables.FormForeColor = lblScorePoints.ForeColor;
                Variables.LabelBackColor = lblScore.BackColor;
                Variables.LabelForeColor = lblScorePoints.ForeColor;
                Variables.ActiveTextBoxBackColor = txtEntryCall.BackColor;
                Variables.MainListFont = listView1.Font;
                Variables.DXListFont = lvDXSpot.Font;
                Variables.FormFont = lblScorePoints.Font;
                Variables.LabelFont = lblScore.Font;
                Variables.TextBoxBackColor = txtEntryCall.BackColor;
                Variables.TextBoxForeColor = txtEntryCall.ForeColor;
                Variables.TextBoxFont = txtEntryCall.Font;
            }

            // The form is shrunk only for a factor strictly between 0.2 and 1.0. For example, 0.8
            // shrinks it, while 1.0 or 0.2 leaves it alone.
            if (Variables.userFormSize < 1.0 && Variables.userFormSize > 0.2)
                FormResize.MakeFormPercentageSmaller(this, Variables.userFormSize, true);

            // Both saved dimensions must be over 100 before either call is made. The saved XML
            // layout is tried first, and the manual X/Y/height/width values are used only when
            // that returns false. CloseForm1Routine writes zeros to these values, which makes the
            // whole step skip on the next load.
            if (Variables.FormHeight > 100 && Variables.FormWidth > 100 && !FormResize.OpenFormLocationAndSize(this, MainWorker.userPathSettings + @"\" + Name + ".xml", false, true, false, true, Variables.userFormSize))
                FormResize.CheckForValidManualLocationAndSizeAndShow(this, Variables.FormLocationX, Variables.FormLocationY, Variables.FormHeight, Variables.FormWidth, false, true, true, "", false);
            // Column widths are loaded after the form has its final size.
            LoadColumnWidth();

            // ResizeDXSpotting works through these two static fields, so they must be set before
            // ResizeForDXSpotting is called.
            ResizeDXSpotting.f = this;
            ResizeDXSpotting.c = lvDXSpot;

            if (MainWorker.telnetWorker.TelnetEnabled())
                ResizeDXSpotting.ResizeForDXSpotting();

            ResizeCleanup();

            // Stretches the country list to fill the space between the two section labels.
            lstCountryWorked.Height = labelSectionBottom.Top - labelSectionTop.Top;

            // DoEvents lets pending paint messages run, so the main window appears before the
            // modal logo dialog blocks it.
            Application.DoEvents();
            Visible = true;

            Application.DoEvents();
            // DisplayLogo blocks until the logo dialog closes. Only then does OnStart run, and
            // LoadingForm1 is cleared after both have finished.
            DisplayLogo();
            OnStart();
            LoadingForm1 = false;

            Application.DoEvents();
            Visible = true;

            // Copies the text of each visible score label to the web status uploader. A label that
            // is hidden leaves its uploader value unchanged.
            if (label10.Visible)
                WebContestStatusUploader.LabelScore1 = label10.Text;
            if (label11.Visible)
                WebContestStatusUploader.LabelScore2 = label11.Text;
            if (label12.Visible)
                WebContestStatusUploader.LabelScore3 = label12.Text;
            if (lblScorePoints.Visible)
                WebContestStatusUploader.LabelScore4 = lblScorePoints.Text;
        }
        /// <summary>
        /// Startup steps that run after the window is shown. The rig port, network display form and
        /// network subscriptions come first, then the menu states and the log load, then the
        /// timers. The entry controls are wired to the N3FJPTCP interface last, once every control
        /// exists.
        /// </summary>
        private void OnStart()
        {
            mnuBandCheckOnStartup();
            mnuModeCheckOnStartup();
            allowDuplicatesToolStripMenuItem.Checked = MainWorker.AllowDuplicates;
            aboutToolStripMenuItem.Text = @"About FENVIDEX's ARRL November Sweepstakes Contest Log " + Constants.ProgramVersion;
            AssignLabelsAndEventsOnLoad();
            PopulaterMasterSectionList();
            SetToolTips();
            SubscribeRigInterface(RFI);
            // If a rig is configured and OpenPort reports failure, ClosePort is called. A rig name
            // of "None" skips the port entirely.
            if ((RigInterface.RigName != "None") && (!RFI.OpenPort())) RFI.ClosePort();
            // The network display form is shown at zero opacity and hidden at once, which creates
            // it without a visible flash. It is then made opaque and taskbar-visible again for
            // later shows.
            formNetworkDisplay.ShowInTaskbar = false;
            formNetworkDisplay.Opacity = 0;
            formNetworkDisplay.Show();
            formNetworkDisplay.Hide();
            formNetworkDisplay.Opacity = 100;
            formNetworkDisplay.ShowInTaskbar = true;
            SubscribeNetworkBandAndChat(NBaC);

            if (NetworkBandAndChat.NetworkFunctionsEnabled)
            {
                // The connection message appears only when this machine's DNS host name differs
                // from the configured server name.
                if (Dns.GetHostName() != NetworkBandAndChat.ServerName)
                {
                    lblDialogue.Text = @"Attempting to connect to " + NetworkBandAndChat.ServerName + @" for band status and messaging options.  If " + NetworkBandAndChat.ServerName + @" is inaccessible or you are not currently running this program on the server, please wait and this client will unlock momentarily.";
                }
                Application.DoEvents();
            }

            SubscribeCWSendingComplete();

            MainWorker.telnetWorker.StartDXSpottingFormInvisibly();

            mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = @"Start a New Contest with the &Current Database File: (" + MainWorker.userPathFile + @")";
            listPreviousContactsToolStripMenuItem.Checked = Variables.ListPreviousMatchesOnCallTab;
            leapOverRSTFieldToolStripMenuItem.Checked = Variables.LeapOverRSTFields;
            recordRSTToolStripMenuItem.Checked = Variables.RecordRST;
            leapOverRSTFieldToolStripMenuItem.Enabled = Variables.RecordRST;
            jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem.Checked = DXFiltering.JumpToNextDXSpotOnEntry;
            spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem.Checked = Variables.SpotStationsOnEntry;
            fillFieldsWhenTabbingFromCallToolStripMenuItem.Checked = Variables.FillFieldsWhenTabbingFromCall;
            UpdateClocks();
            UpdateTotalOperatingTime();
            PopulateExchangeLabels();
            WebContestStatusUploader.LoadPreferences();
            // The log file is loaded unless this station is both TCP-logging and a client, which
            // means standalone and server stations load it here. The MDB connection is closed once
            // the lists, section colours and scores are built from the loaded data.
            if (!NetworkLogging.TCPNetworkLogging || !NetworkLogging.TCPNetworkClient)
            {
                lblDialogue.Text = @"Loading Log Data!";
                Application.DoEvents();
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                AccessDatabaseManager.CloseMDBConnection();
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                MainWorker.ListCallsInMainList(this, listView1);
            }
            // A TCP client skips the file load and enables tmrTCPCheckRequest instead.
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
                tmrTCPCheckRequest.Enabled = true;
            HistoryFile.OpenHistoryFile();
            // fileTimer takes its interval from MainWorker.RefreshRate and is enabled only after
            // the log and history file are open.
            fileTimer.Interval = MainWorker.RefreshRate;
            System.GC.KeepAlive(fileTimer);
            fileTimer.Enabled = true;
            tmrOnStartAfterLoad.Enabled = true;

            // Each entry control gathered here is passed to N3FJPTCP.Initialize, and its
            // TextChanged is routed to N3FJPTCPControlChange.
            List<Control> TelnetActiveControls = new List<Control>();
            foreach (Control c in Controls)
            {
                // Substring(0, 8) throws on any control name shorter than eight characters that
                // gets past the type check. Short names are guarded only by the short-circuit on
                // the TextBox or ComboBox test. The matching entry controls and lblDialogue are
                // mirrored to the FENVIDEX TCP interface through TextChanged.
                if ((c is TextBox || c is ComboBox || c.Name == "lblDialogue") && (c.Name.Substring(0, 8) == "txtEntry" || c.Name == "lblDialogue"))
                {
                    TelnetActiveControls.Add(c);
                    c.TextChanged += N3FJPTCPControlChange;
                }
                // lblBand and lblMode also report their text changes, but they are not added to
                // the list passed to Initialize.
                if (c.Name == "lblBand" || c.Name == "lblMode")
                {
                    c.TextChanged += N3FJPTCPControlChange;
                }
            }
            // Initialize always runs, and Open only runs when the feature is enabled.
            N3FJPTCP.Initialize(this, TelnetActiveControls, lblDialogue, RFI);
            if (Variables.N3FJPTCPEnabled)
                N3FJPTCP.Open();
        }

        /// <summary>
        /// Every subscribed control calls this handler, but a change is forwarded only while
        /// Variables.N3FJPTCPEnabled is true. The flag is read at each change, so turning it on
        /// later needs no resubscription.
        /// </summary>
        private void N3FJPTCPControlChange(object sender, EventArgs e)
        {
            if (Variables.N3FJPTCPEnabled)
                N3FJPTCP.UpdateAllTextboxChanges(sender, e);
        }

        /// <summary>
        /// Passes count straight through to MainWorker.ListCallsInMainList, with -1 when no count
        /// is given.
        /// </summary>
        public void ListCallsAPI(int count = -1)
        {
            MainWorker.ListCallsInMainList(this, listView1, count);
        }

        /// <summary>
        /// Passes e to FormFunctions.SetTimerEnableSafe for fileTimer. With no argument it passes
        /// false.
        /// </summary>
        public void SetFileTimerAPI(bool e = false)
        {
            FormFunctions.SetTimerEnableSafe(this, fileTimer, e);
        }

        /// <summary>
        /// Shows the logo dialog modally. Any exception puts its full text in lblDialogue, and
        /// loading carries on.
        /// </summary>
        private void DisplayLogo() ////////////////////////// TOP DIPLAYLOGO ///////////////////
        {
            try
            {
                frmFENVIDEXLogo f = new frmFENVIDEXLogo();
                f.ShowDialog();
            }
            catch (Exception logoex)
            {
                lblDialogue.Text = logoex.ToString();
            }
        }
        /// <summary>
        /// Picks one of two titles by comparing userPasswordStatus with "3.3". Only the matching
        /// title includes RegistrationCall.
        /// </summary>
        private void UpdateTitleBar()
        {
            if (Variables.userPasswordStatus != "3.3")
                Text = @"FENVIDEX's ARRL November Sweepstakes Contest Log " + Constants.ProgramVersion + @"                                                 Unregistered                                                          www.contestlog.example";
            else
                Text = @"FENVIDEX's ARRL November Sweepstakes Contest Log " + Constants.ProgramVersion + @"                                                 Registered to: " + Variables.RegistrationCall + @"                                          www.contestlog.example";
        }

        /// <summary>
        /// Refuses to start while a previous save is still marked active through accessingDatabase,
        /// or while backgroundWorker1 is busy. Both refusals beep, set lblDialogue and return. The
        /// flag stays set, and fileTimer stays paused, for the rest of the work, including the
        /// DoEvents calls below, which can process input again.
        /// </summary>
        public void LogTheContact() ////////////////////////// Form1 LogTheContact ///////////////////
        {
            if (accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = @"I wasn't ready to log this contact yet because I was still attempting to save the previous entry.  The delay is most likely due to a slow network connection.  Please try again.";
                return;
            }
            if (backgroundWorker1.IsBusy)
            {
                 System.Media.SystemSounds.Beep.Play();
                 lblDialogue.Text = @"I'm unable to log the contact.  There is a lock on the database.  Please wait a moment and try again.  If the problem persists, please close and restart this program.";
                 return;
            }
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            accessingDatabase = true;
            fileTimer.Enabled = false;
            if (PreLogCheck()) ////////////////// PRELOG CHECK was successful
            {
                // The record takes its values from the entry boxes, from Variables, from this
                // machine's DNS host name and from the network client name.
                VariablesQSORecord dbrecord = new VariablesQSORecord();
                lock (QSOList.QSOlist)
                {
                    lock (dbrecord)
                    {
                        dbrecord.fldAge = txtEntryAge.Text;
                    }
                }
                dbrecord.fldARCI = txtEntryARCI.Text;
                dbrecord.fldBand = Variables.currentBand;
                dbrecord.fldCall = txtEntryCall.Text;
                dbrecord.fldCategory = txtEntryCategory.Text;
                dbrecord.fldCheck = txtEntryCheck.Text;
                dbrecord.fldComments = txtEntryComments.Text;
                dbrecord.fldComputerName = Dns.GetHostName();
                // The contest ID joins a fixed prefix with the contest mode. A ModeForThisContest
                // of "CW" gives "ARRL-SS-CW".
                dbrecord.fldContestID = @"ARRL-SS-" + Variables.ModeForThisContest;
                dbrecord.fldContinent = txtEntryContinent.Text;
                dbrecord.fldCountryWorked = txtEntryCountryWorked.Text;
                dbrecord.fldCountryDXCC = "";
                dbrecord.fldCountyR = txtEntryCountyR.Text;
                dbrecord.fldCountyS = "";
                dbrecord.fldCQZone = txtEntryCQZone.Text;
                dbrecord.fldClass = txtEntryClass.Text;
                dbrecord.fldFists = txtEntryFists.Text;
                dbrecord.fldFrequency = txtEntryFrequency.Text;
                dbrecord.fldFuture1 = "";
                dbrecord.fldFuture2 = "";
                dbrecord.fldGridR = txtEntryGrid.Text;
                dbrecord.fldGridS = "";
                dbrecord.fldIARUZone = txtEntryIARUzone.Text;
                dbrecord.fldInitials = Variables.userInitials;
                dbrecord.fldIOTA = txtEntryIOTA.Text;
                dbrecord.fldITUZone = txtEntryITUz.Text;
                dbrecord.fldLightHouse = txtEntryLightHouse.Text;
                // OverrideMode may rewrite txtEntryMode before it is read. If the box is still
                // empty afterwards, the current rig mode is used.
                MainWorker.OverrideMode(txtEntryMode); // Puts the proper text into txtEntryMode if things aren't right yet
                if (txtEntryMode.TextLength > 0)
                    dbrecord.fldMode = txtEntryMode.Text;
                else dbrecord.fldMode = Variables.currentMode;
                dbrecord.fldModeContest = RigInterface.PH_CWorDig(Variables.ModeForThisContest);
                dbrecord.fldNameR = txtEntryNameR.Text;
                dbrecord.fldNameS = Variables.userName;
                dbrecord.fldOperator = Variables.userOperator;
                dbrecord.fldOther1 = txtEntryOther1.Text;
                dbrecord.fldOther2 = txtEntryOther2.Text;
                dbrecord.fldOther3 = txtEntryOther3.Text;
                dbrecord.fldOther4 = txtEntryOther4.Text;
                dbrecord.fldOther5 = txtEntryOther5.Text;
                dbrecord.fldOther6 = txtEntryOther6.Text;
                dbrecord.fldOther7 = txtEntryOther7.Text;
                dbrecord.fldOther8 = txtEntryOther8.Text;
                // The new key is one more than LastLoadedPrimaryKeyNumberIncrement: a value of 41
                // gives a key of 42.
                dbrecord.fldPrimaryKey = MainWorker.LastLoadedPrimaryKeyNumberIncrement + 1;
                // Text that does not parse as a number, such as an empty box, gives 0 points.
                if (!double.TryParse(txtEntryPoints.Text, out dbrecord.fldPoints)) dbrecord.fldPoints = 0;
                dbrecord.fldPower = txtEntryPower.Text;
                dbrecord.fldPrecedence = txtEntryPrecedence.Text;
                dbrecord.fldPrefix = txtEntryPrefix.Text;
                dbrecord.fldPropMode = txtEntryPropMode.Text;
                dbrecord.fldQSLConfByR = txtEntryQSLConfByR.Text;
                dbrecord.fldQSLConfByS = txtEntryQSLConfByS.Text;
                dbrecord.fldQSLR = txtEntryQSLR.Text;
                dbrecord.fldQSLS = txtEntryQSLS.Text;
                dbrecord.fldQTHGroup = txtEntryQTHGroup.Text;
                dbrecord.fldRstR = txtEntryRSTR.Text;
                dbrecord.fldRstS = txtEntryRSTS.Text;
                dbrecord.fldSatName = txtEntrySatName.Text;
                dbrecord.fldSection = txtEntrySection.Text;
                dbrecord.fldSerialNoR = txtEntrySerialNoR.Text;
                // The sent serial comes from the lblSerialNext label, not from an entry box.
                dbrecord.fldSerialNoS = lblSerialNext.Text;
                dbrecord.fldSPC = txtEntrySPC.Text;
                dbrecord.fldSPCNum = txtEntrySpcNum.Text;
                dbrecord.fldState = txtEntryState.Text;
                dbrecord.fldStation = NetworkBandAndChat.thisClientName;
                dbrecord.fldTenTen = txtEntry1010.Text;
                dbrecord.fldTransmitterID = Variables.userTransmitterID;
                DateTime dt = DateTime.UtcNow;
                // In live mode the date is today's UTC date and the time comes from the lblTimeUTC
                // label. In post-contest mode the date is parsed from txtEntryDate, which throws
                // on unparsable text, and both paths store it as yyyy/MM/dd.
                if (!PostContestMode)
                {
                    dbrecord.fldDateStr = dt.ToString(@"yyyy/MM/dd");
                    dbrecord.fldTimeOnStr = lblTimeUTC.Text;
                }
                else
                {
                    dt = Convert.ToDateTime(txtEntryDate.Text);
                    dbrecord.fldDateStr = dt.ToString(@"yyyy/MM/dd");
                    dbrecord.fldTimeOnStr = txtEntryTimeOn.Text;
                }
                dbrecord.fldTimeOffStr = txtEntryTimeOff.Text;
                // Passed by ref, so FinalCheckBeforeAdding can change or replace the record before
                // it is stored or sent.
                ADIF.FinalCheckBeforeAdding(ref dbrecord);
                // The call is remembered before the boxes are cleared. The record already holds
                // every value, so clearing the boxes here is safe for the steps below.
                LastEnteredCall = txtEntryCall.Text;

                ClearLocalAllEntryTextBoxes();

                // Focus goes back to the call box, or to the received serial box when serial-first
                // tab order is checked.
                if (!serialFirstTabOrderToolStripMenuItem.Checked)
                    txtEntryCall.Focus();
                else txtEntrySerialNoR.Focus();

                // Without TCP logging, the record is added to the in-memory list, and the list
                // view either gets just this row or is rebuilt entirely when previous matches are
                // listed. Section colour, multipliers and score are then updated from this single
                // record rather than recomputed.
                if (!NetworkLogging.TCPNetworkLogging)
                {
                    QSOList.QSOlist.Add(dbrecord);
                    if (!Variables.ListPreviousMatchesOnCallTab)
                        MainWorker.InsertCallInMainList(this, listView1, -1, dbrecord);
                    else MainWorker.ListCallsInMainList(this, listView1);
                    Application.DoEvents();
                    ColorSectionsWorkedSingle(dbrecord.fldSection);
                    UpdateMultiplierListsSingle(dbrecord);
                    MainWorker.UpdateScoreTotals(dbrecord);
                    UpdateScoreLabels();
                    Application.DoEvents();
                }

                // With TCP logging, the record is only sent and is not added to the local list
                // here. A server sends it to its clients, and a client sends it to the server,
                // both as the same ADD message wrapping the record in XMLDATA. TCPEntryVerified is
                // reset before the send.
                if (NetworkLogging.TCPNetworkLogging)
                {
                    TCPEntryVerified = false;
                    if (!NetworkLogging.TCPNetworkClient)
                        NBaC.SendFromServerToClients(@"<BOR><NTWK><FROM>" + Dns.GetHostName() + @"</FROM><TRANSACTION>ADD</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(dbrecord) + @"</XMLDATA><EOR>");
                    else
                    {
                        NBaC.SendFromClientToServer(@"<BOR><NTWK><FROM>" + Dns.GetHostName() + @"</FROM><TRANSACTION>ADD</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(dbrecord) + @"</XMLDATA><EOR>");
                    }
                }
                // The save to disk goes to backgroundWorker1 only without TCP logging, and
                // RunWorkerAsync is called only when the worker is idle.
                MainWorker.CheckStatusOfSavingThread(backgroundWorker1, lblDialogue);
                if (!NetworkLogging.TCPNetworkLogging)
                    if (!backgroundWorker1.IsBusy)
                        backgroundWorker1.RunWorkerAsync(dbrecord);
            } // Done with prelogcheck code
            // This runs whether or not PreLogCheck passed, releasing the guards set above.
            fileTimer.Enabled = true;
            accessingDatabase = false;
            // The first Enter that reaches this point turns operating-time tracking on, and later
            // calls leave it as it is.
            if (!TrackOperatingTime)
            {
                TrackOperatingTime = true;
                btnOpTime.Text = "Stop tracking op time";
            }
            stopWatch.Stop();

            // Once the list holds more than 30 records and the status is not "3.3", fileTimer is
            // paused and the splash dialog is shown modally. Both conditions are read again after
            // the dialog closes, and endToolStripMenuItem_Click is called only if they still hold.
            if (Variables.userPasswordStatus != "3.3" && QSOList.QSOlist.Count > 30)
            {
                fileTimer.Enabled = false;
                frmSplash splashform = new frmSplash();
                splashform.ShowDialog();
                if (Variables.userPasswordStatus != "3.3" && QSOList.QSOlist.Count > 30)
                    endToolStripMenuItem_Click(null, null);
                fileTimer.Enabled = true;
            }
        } // Done with Form1 LogTheContact

        /// <summary>
        /// Clears only these fields, so boxes such as comments, RST and name keep their text
        /// between contacts. The last statement clears five boxes through one chained assignment.
        /// </summary>
        public void ClearLocalAllEntryTextBoxes()
        {
            txtEntryCall.Text = "";
            txtEntryClass.Text = "";
            txtEntrySection.Text = "";
            txtEntryMode.Text = "";
            txtEntryBand.Text = "";
            txtEntryFrequency.Text = "";
            txtEntrySerialNoR.Text = "";
            txtEntryPrecedence.Text = "";
            txtEntryCheck.Text = "";
            txtEntryCountryWorked.Text = txtEntryPrefix.Text = txtEntryContinent.Text = txtEntryCQZone.Text = txtEntryITUz.Text = "";
        }
        /// <summary>
        /// Thin wrapper; all telnet work lives in MainWorker.telnetWorker.
        /// </summary>
        private void OpenTelnet() ////////////////// TOP OPEN TELNET
        {
            MainWorker.telnetWorker.OpenTelnet();
        }

        private void CloseTelnet() ////////////////// TOP CLOSE TELNET
        {
            MainWorker.telnetWorker.CloseTelnet();
        }

        // Form1 CLOSE event
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            CloseForm1Routine();
        }

        /// <summary>
        /// fileTimer is stopped first so no tick runs during shutdown. Column order and width are
        /// saved only when marked dirty, and each flag is cleared before its save.
        /// </summary>
        private void CloseForm1Routine()
        {
            fileTimer.Enabled = false;
            TrackOperatingTime = false;
            lblDialogue.Text = "73 de Sam, FENVIDEX!";
            Application.DoEvents();
            RFI.ClosePort();
            if (NeedToSaveColumnOrder)
            {
                NeedToSaveColumnOrder = false;
                SaveColumnOrder();
            }
            if (NeedToSaveColumnWidth)
            {
                NeedToSaveColumnWidth = false;
                SaveColumnWidth();
            }
            N3FJPTCP.Close();
            FormResize.SaveFormLocationAndSize(this, MainWorker.userPathSettings + @"\" + Name + ".xml", Variables.ResetFormWidthandHeight);
            MainWorker.telnetWorker.CloseTelnet();
            // Any CW still sending is stopped, and DoEvents lets the stop be processed before the
            // keyer and network services close.
            if (CW.processingCWBuffer)
            {
                CW.StopSendingNow();
                Application.DoEvents();
            }
            if (Winkey.WinkeyOpen)
                Winkey.CloseWinkey();
            NBaC.StopService();
            AccessDatabaseManager.CloseMDBConnection();
            // A minimized form or a reset request stores zeros. Form1_Load then skips the
            // saved-size restore, because it needs values over 100. These values must be set
            // before SaveSettings below writes them.
            if (WindowState == FormWindowState.Minimized || Variables.ResetFormWidthandHeight)
            {
                Variables.FormLocationX = 0;
                Variables.FormLocationY = 0;
                Variables.FormWidth = 0;
                Variables.FormHeight = 0;
            }
            else
            {
                Variables.FormLocationX = Left;
                Variables.FormLocationY = Top;
                Variables.FormWidth = Width;
                Variables.FormHeight = Height;
            }
            RFI.ClosePort();
            // The backup timer is stopped before the final backup on close.
            Backup.StopBackupTimer();
            MainWorker.SaveSettings();
            Backup.BackupOnClose();
            HistoryFile.CreateHistoryFile();
            N3FJPAPIClient.CloseClient();
        }

        /// <summary>
        /// A Space or Enter is handled first by ThisFormTxtEntryKeypressGeneric. The routing below
        /// starts only for a digit key ('0' to '9') when the call has more than two characters and
        /// no '/'.
        /// </summary>
        private void txtEntryCall_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Starting a new call clears the dialogue label and resets its colour.
            if (txtEntryCall.Text.Length == 0)
            {
                lblDialogue.Text = "";
                lblDialogue.BackColor = Color.FromArgb(0, 192, 192);
            }
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if ((e.KeyChar > '/') && (e.KeyChar < ':') && (txtEntryCall.TextLength > 2) && (txtEntryCall.Text.IndexOf("/") == -1))
            {
                int i = 0;
                //  Find the first numeric in a call sign
                int indexNum = -1;
                // Scans from the second-to-last character back to index 1 for a digit. Index 0 is
                // never checked, and if no digit is found indexNum stays -1.
                for (int j = txtEntryCall.TextLength - 2; j > 0; --j)
                {
                    if (int.TryParse(txtEntryCall.Text.Substring(j, 1), out i))
                    {
                        indexNum = j;
                        break;
                    }
                }
                int k = StringFunctions.AsciiValueSingleCharacterString(txtEntryCall.Text.Substring(txtEntryCall.TextLength - 1, 1));
                // Routes the key only when the call holds an earlier digit, ends in an uppercase A
                // to Z (codes 65 to 90), and the caret is at the end. For example, with "W1AW" and
                // '5' typed: the scan finds '1' at index 1 and 'W' ends the call, so '5' starts
                // the next field. If the caret is mid-call the digit stays in the call box, so a
                // call can still be edited.
                if ((indexNum > -1) && (k > 64) && (k < 91) && (txtEntryCall.SelectionStart == txtEntryCall.TextLength))
                {
                    // The digit goes to the empty received serial box, unless serial-first order
                    // is checked. Otherwise it goes to the check box if that is empty; if both are
                    // taken, it stays in the call box.
                    if (!serialFirstTabOrderToolStripMenuItem.Checked && txtEntrySerialNoR.TextLength == 0)
                    {
                        txtEntrySerialNoR.Text = Char.ToString(e.KeyChar);
                        txtEntrySerialNoR.SelectionLength = 0;
                        txtEntrySerialNoR.SelectionStart = txtEntrySerialNoR.TextLength;
                        e.KeyChar = (char)0;
                        e.Handled = true;
                        txtEntrySerialNoR.Focus();
                        return;
                    }
                    if (txtEntryCheck.TextLength == 0)
                    {
                        txtEntryCheck.Text = Char.ToString(e.KeyChar);
                        txtEntryCheck.SelectionLength = 0;
                        txtEntryCheck.SelectionStart = txtEntryCheck.TextLength;
                        e.KeyChar = (char)0;
                        e.Handled = true;
                        txtEntryCheck.Focus();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Backspace returns at once, before uppercase forcing and the generic Space/Enter
        /// handling.
        /// </summary>
        private void txtEntryClass_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((int) e.KeyChar == 8) return;
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
            // Once the class holds at least two characters, a further key with a code above 64,
            // such as 'C', starts the empty section box instead. Keys already handled by the
            // generic routine are skipped.
            if ((txtEntryClass.TextLength > 1) && (txtEntrySection.TextLength == 0) && (!e.Handled) && (StringFunctions.AsciiValueSingleCharacterString(Char.ToString(e.KeyChar)) > 64)) // Only allow alpha characters
            {
                txtEntrySection.Text = Char.ToString(e.KeyChar);
                txtEntrySection.SelectionLength = 0;
                txtEntrySection.SelectionStart = txtEntrySection.TextLength;
                e.KeyChar = (char)0;
                e.Handled = true;
                txtEntrySection.Focus();
                return;
            }
        }

        /// <summary>
        /// After uppercase forcing and generic handling, the key and the section and country boxes
        /// go to BandSectionStateLookup.ONtoGTAKeypressConversion.
        /// </summary>
        private void txtEntrySection_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
            BandSectionStateLookup.ONtoGTAKeypressConversion(txtEntrySection, txtEntryCountryWorked, e);
        }
         
        /// <summary>
        /// Every entry box that uses this routine moves to the next field on Space and logs the
        /// contact on Enter. Both keys are suppressed so neither reaches the box. The small
        /// dialogue label is hidden only while no CW keyboard sending or buffer processing is
        /// active.
        /// </summary>
        private void ThisFormTxtEntryKeypressGeneric(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
                {
                    e.KeyChar = (Char) 0;
                    e.Handled = true;
                    FormFunctions.TabToNextField(sender, e);
                }
            if (e.KeyChar == '\r')
                {
                    e.KeyChar = (Char)0;
                    e.Handled = true;
                    LogTheContact();
                }
            if ((!CW.keyboardSending) && (!CW.processingCWBuffer))
                lblSmallDialogue.Visible = false;
        }
    }
}
