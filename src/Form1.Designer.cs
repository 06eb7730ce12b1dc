using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
namespace ZalleDor
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region  ==== Component Designer generated code ============================================================
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem archiveLogToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mnuImportAdif;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem writeCabrilloFileToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem mnuExportADIF;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem copyListedItemsToClipboardToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem endToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem transmitToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem appearanceToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripSeparator toolStripMenuItem9;
        private ToolStripMenuItem dXSpottingToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem10;
        private ToolStripMenuItem voiceNavigationToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem11;
        private ToolStripMenuItem listPreviousContactsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem12;
        private ToolStripMenuItem postContestModeToolStripMenuItem;
        private ToolStripMenuItem mnuShowRigInterface;
        private ToolStripMenuItem cWSetupToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem phoneSetupToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem digitalSetupToolStripMenuItem;
        private ToolStripMenuItem formSizeToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem14;
        private ToolStripMenuItem colorsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem15;
        private ToolStripMenuItem configureToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem16;
        private ToolStripMenuItem viewSpectrumMapToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem13;
        private ToolStripMenuItem mnuShowFormNetwork;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem setupToolStripMenuItem;
        private ToolStripMenuItem bandToolStripMenuItem;
        private ToolStripMenuItem mnuBand160;
        private ToolStripMenuItem mnuBand80;
        private ToolStripMenuItem mnuBand60;
        private ToolStripMenuItem mnuBand40;
        private ToolStripMenuItem mnuBand30;
        private ToolStripMenuItem mnuBand20;
        private ToolStripMenuItem mnuBand17;
        private ToolStripMenuItem mnuBand15;
        private ToolStripMenuItem mnuBand12;
        private ToolStripMenuItem mnuBand10;
        private ToolStripMenuItem modeToolStripMenuItem;
        private ToolStripMenuItem mnuModeCW;
        private ToolStripMenuItem mnuModePH;
        private ToolStripMenuItem mnuModeDIG;
        private ToolStripMenuItem recallToolStripMenuItem;
        private ToolStripMenuItem OperatortoolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem mnuBand6;
        private ToolStripMenuItem mnuBand2;
        private ToolStripMenuItem mnuBand125;
        private ToolStripMenuItem mnuBand70;
        private ToolStripMenuItem mnuBand33;
        private ToolStripMenuItem mnuBand23;
        private ToolStripMenuItem mnuBand13;
        private ToolStripMenuItem mnuBand9;
        private ToolStripMenuItem mnuBand6cm;
        private ToolStripMenuItem mnuBand3;
        private ToolStripMenuItem mnuBandSat;
        private ToolStripMenuItem mnuBandOther;
        private ToolStripMenuItem changeQTHToolStripMenuItem;
        private ListView listView1;
        private Label lblDialogue;
        private TextBox txtEntryCall;
        private TextBox txtEntryClass;
        private TextBox txtEntrySection;
        private Label lblEntryCall;
        private Label lblEntryClass;
        private Label lblEntrySection;
        private Label lblPossibleDuplicates;
        private Label lblSmallDialogue;
        private ToolStripMenuItem mnuBackupOptionsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem allowDuplicatesToolStripMenuItem;
        private TextBox txtEntryAge;
        private TextBox txtEntryARCI;
        private TextBox txtEntryBand;
        private TextBox txtEntryCategory;
        private TextBox txtEntryCheck;
        private TextBox txtEntryComments;
        private TextBox txtEntryContinent;
        private TextBox txtEntryCountryWorked;
        private TextBox txtEntryCountyR;
        private TextBox txtEntryCQZone;
        private TextBox txtEntryOther1;
        private TextBox txtEntryNameR;
        private TextBox txtEntryMode;
        private TextBox txtEntryLightHouse;
        private TextBox txtEntryITUz;
        private TextBox txtEntryIOTA;
        private TextBox txtEntryIARUzone;
        private TextBox txtEntryGrid;
        private TextBox txtEntryFrequency;
        private TextBox txtEntryFists;
        private TextBox txtEntryPrecedence;
        private TextBox txtEntryPower;
        private TextBox txtEntryPoints;
        private TextBox txtEntryOther8;
        private TextBox txtEntryOther7;
        private TextBox txtEntryOther6;
        private TextBox txtEntryOther5;
        private TextBox txtEntryOther4;
        private TextBox txtEntryOther3;
        private TextBox txtEntryOther2;
        private TextBox txtEntrySatName;
        private TextBox txtEntryRSTS;
        private TextBox txtEntryRSTR;
        private TextBox txtEntryQTHGroup;
        private TextBox txtEntryQSLS;
        private TextBox txtEntryQSLR;
        private TextBox txtEntryQSLConfByS;
        private TextBox txtEntryQSLConfByR;
        private TextBox txtEntryPropMode;
        private TextBox txtEntryPrefix;
        private TextBox txtEntryTimeOff;
        private TextBox txtEntryTimeOn;
        private TextBox txtEntryState;
        private TextBox txtEntry1010;
        private TextBox txtEntrySpcNum;
        private TextBox txtEntrySPC;
        private TextBox txtEntrySerialNoR;
        private ToolStripMenuItem mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem mnuStartANewContestWithANewDatabaseFileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        private System.Timers.Timer fileTimer;
        private ToolStripMenuItem mnuRemoveDuplicates;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem mnuDownloadCountryFiles;
        private ToolStripMenuItem showFileLocationsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripSeparator toolStripSeparator11;
        private Button btnEdit;
        private Button btnDelete;
        private Label lblRecentContacts;
        private Label lblScore;
        private RadioButton radioButtonAl;
        private RadioButton radioButtonLast20;
        private Label lblBand;
        private Label lblMode;
        private Label label1;
        private Label label2;
        private Label label4;
        private CheckBox chkAnyPortionOfCall;
        private Label lblTimeRegular;
        private Label lblTimeUTC;
        private Label label5;
        private Label lblAMPM;
        private System.Windows.Forms.Timer tmrSecond;
        private Label lblUrCall;
        private Label lblUrClass;
        private Label lblUrSec;
        private Label labelSectionBottom;
        private Label labelSectionTop;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label lblQSO2;
        private Label lblQSO1;
        private Label lblQSO3;
        private Label lblQSOPoints;
        private Label lblQSO20;
        private Label lblQSO60;
        private Label lblScorePoints;
        private Label label15;
        private Label label16;
        private Label label17;
        private Label label18;
        private Label label19;
        private Label label20;
        private Label label22;
        private Label label23;
        private Label label24;
        private Label label25;
        private Label label26;
        private Label label27;
        private Label label28;
        private Label label29;
        private Label label30;
        private Label lblSecCT;
        private Label lblSecEMA;
        private Label lblSecME;
        private Label lblSecNH;
        private Label lblSecRI;
        private Label lblSecVT;
        private Label lblSecWMA;
        private Label lblSecWNY;
        private Label lblSecSNJ;
        private Label lblSecNNY;
        private Label lblSecNNJ;
        private Label lblSecNLI;
        private Label lblSecENY;
        private Label lblSecWPA;
        private Label lblSecMDC;
        private Label lblSecEPA;
        private Label lblSecDE;
        private Label lblSecTN;
        private Label lblSecWCF;
        private Label lblSecSFL;
        private Label lblSecKY;
        private Label lblSecGA;
        private Label lblSecAL;
        private Label lblSecVI;
        private Label lblSecPR;
        private Label lblSecVA;
        private Label lblSecSC;
        private Label lblSecNFL;
        private Label lblSecNC;
        private Label lblSecWTX;
        private Label lblSecNTX;
        private Label lblSecNM;
        private Label lblSecSTX;
        private Label lblSecOK;
        private Label lblSecMS;
        private Label lblSecLA;
        private Label lblSecAR;
        private Label lblSecPAC;
        private Label lblSecSV;
        private Label lblSecSDG;
        private Label lblSecSCV;
        private Label lblSecSB;
        private Label lblSecSJV;
        private Label lblSecSF;
        private Label lblSecORG;
        private Label lblSecLAX;
        private Label lblSecEB;
        private Label lblSecAK;
        private Label lblSecWY;
        private Label lblSecOR;
        private Label lblSecNV;
        private Label lblSecMT;
        private Label lblSecWWA;
        private Label lblSecUT;
        private Label lblSecID;
        private Label lblSecEWA;
        private Label lblSecAZ;
        private Label lblSecWV;
        private Label lblSecOH;
        private Label lblSecMI;
        private Label lblSecWI;
        private Label lblSecIN;
        private Label lblSecIL;
        private Label lblSecSD;
        private Label lblSecMO;
        private Label lblSecMN;
        private Label lblSecND;
        private Label lblSecNE;
        private Label lblSecKS;
        private Label lblSecIA;
        private Label lblSecCO;
        private Label lblSecBC;
        private Label lblSecONS;
        private Label lblSecAB;
        private Label lblSecGH;
        private Label lblSecONE;
        private Label lblSecONN;
        private Label lblSecSK;
        private Label lblSecTER;
        private Label lblSecMB;
        private Label lblSecQC;
        private Label lblSecNS;
        private Label lblSecNL;
        private System.Windows.Forms.Timer tmrMinute;
        private CheckBox checkBox1;
        private Button btnFind;
        private ProgressBar progressBar1;
        private System.Windows.Forms.Timer tmrOnStartAfterLoad;
        public ListView lvDXSpot;
        private System.Windows.Forms.Timer LooptimerDelay;
        private TextBox txtEntryDate;
        private Label lblEntryDate;
        private Label lblEntryTimeOn;
        private ToolStripSeparator toolStripMenuItem17;
        private ToolStripMenuItem refreshRateToolStripMenuItem;
        private ToolStripMenuItem resetCounterToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem18;
        private ToolStripMenuItem sortLogOnDateToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem19;
        private System.Windows.Forms.Timer tmrTest;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private ToolStripMenuItem fillFieldsWhenTabbingFromCallToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem20;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem statisticsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem22;
        private ToolStripMenuItem graphToolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem23;
        private ToolStripMenuItem mapToolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem24;
        private ToolStripMenuItem frequencyPrivilegesToolStripMenuItem;
        private Label lblFormBearing;
        private Label lblFormMiles;
        private Label lblFormContinent;
        private ToolStripSeparator toolStripMenuItem25;
        private ToolStripMenuItem countryListToolStripMenuItem;
        private Label lblUserFrequency;
        private ToolStripSeparator toolStripMenuItem21;
        private ToolStripMenuItem registerToolStripMenuItem;
        private Label lblOperatingTime;
        private Button btnOpTime;
        private ToolStripMenuItem veiwOnlineHelpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem26;
        private ListBox lstCountryWorked;
        private ToolStripMenuItem rSTDefaultsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem27;
        private ToolStripMenuItem cWToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem28;
        private ToolStripMenuItem phoneToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem29;
        private ToolStripMenuItem digitalToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem30;
        private ToolStripMenuItem leapOverRSTFieldToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem31;
        private ToolStripMenuItem recordRSTToolStripMenuItem;
        private Label lblSerialNext;
        private Label lblNew;
        private Button btnClear;
        private System.Windows.Forms.Timer tmrWinkeyStatus;
        private Label lblEntrySerial;
        private Label lblEntryCk;
        private Label lblUrCk;
        private ToolStripMenuItem tabOrderToolStripMenuItem;
        private ToolStripMenuItem beginInCallFieldToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem32;
        private ToolStripMenuItem beginInNumberFieldToolStripMenuItem;
        private System.Windows.Forms.Timer tmrTCPCheckRequest;
        private ToolStripSeparator toolStripMenuItem33;
        private ToolStripMenuItem donateToolStripMenuItem;
        private ToolStripMenuItem serialFirstTabOrderToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem34;
        private ToolStripMenuItem webUploadContestStatusToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem35;
        private ToolStripMenuItem qSOsHrRateThisPCOnlyToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem36;
        private RichTextBox rtbSuperCP;
        private ToolStripMenuItem superCheckPartialToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem37;
        private ToolStripMenuItem resetColumnsToDefaultToolStripMenuItem;
        private ToolStripMenuItem widthsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem39;
        private ToolStripMenuItem orderToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem38;
        private Button btnSpotLast;
        private ToolStripSeparator toolStripMenuItem40;
        private ToolStripMenuItem preContestChecklistToolStripMenuItem;
        private ToolStripMenuItem applicationProgramInterfaceAPIToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem41;
        private ToolStripMenuItem historyFileToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem42;
        private ToolStripMenuItem transferViaAPIToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem43;
        private ToolStripSeparator toolStripMenuItem44;
        private ToolStripMenuItem dXSpotsSummaryGraphToolStripMenuItem;
        private ToolStripMenuItem n3FJPHTMLFormattedToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem45;
        private ToolStripMenuItem otherOnlineScoreSitesToolStripMenuItem;
        private ToolStripMenuItem spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem46;
        private ToolStripMenuItem jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem47;
        private ToolStripMenuItem bandMapToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem48;
        private ToolStripMenuItem largeDXSpotsFormToolStripMenuItem;
        private Label lblSecPE;
        private ToolStripSeparator toolStripMenuItem49;
        private ToolStripMenuItem shortcutListToolStripMenuItem;
        private ToolStripMenuItem resetColorsToLightThemeToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem50;
        private ToolStripMenuItem resetColorsToDarkThemeToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem51;
        private ToolStripMenuItem grayLineMapToolStripMenuItem;
        private ToolStripMenuItem askJulietChatbotToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem53;
        private ToolStripSeparator toolStripMenuItem52;
        private ToolStripMenuItem thirdPartyAcknowledgementsToolStripMenuItem;
        private Label lblSecNB;
        #endregion

        private void InitializeComponent()
        {
            const BindingFlags BF = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            components = new Container();
            int ti = 10;
            void Set(string n, object o) => GetType().GetField(n, BF)?.SetValue(this, o);
            Font F(float s, bool b = false) => new Font(Font.FontFamily, s, b ? FontStyle.Bold : FontStyle.Regular);
            T C<T>(string n, int x, int y, int w, int h, string t = "", float fs = 0, bool b = false) where T : Control, new()
            {
                var c = new T { Name = n, Location = new Point(x, y), Size = new Size(w, h), Text = t, TabIndex = ti++ };
                if (fs > 0) c.Font = F(fs, b);
                Set(n, c); Controls.Add(c); return c;
            }
            Label L(string n, int x, int y, int w, int h, string t = "", float fs = 0, bool b = false) => C<Label>(n, x, y, w, h, t, fs, b);
            TextBox TB(string n, int x, int y, int w, float fs, bool vis = true) { var t = C<TextBox>("txtEntry" + n, x, y, w, 20, "", fs); t.Visible = vis; return t; }
            ToolStripMenuItem M(string n, string t, EventHandler h = null, params ToolStripItem[] k)
            {
                var m = new ToolStripMenuItem(t) { Name = n };
                if (h != null) m.Click += h;
                m.DropDownItems.AddRange(k); Set(n, m); return m;
            }
            ToolStripSeparator S(string n) { var s = new ToolStripSeparator { Name = n }; Set(n, s); return s; }
            SuspendLayout();

            // ---- menus ----
            menuStrip1 = new MenuStrip { Name = "menuStrip1", TabIndex = ti++ };
            menuStrip1.SuspendLayout();
            var band = M("bandToolStripMenuItem", "&Band");
            foreach (var p in "160:160,80:80,60:60,40:40,30:30,20:20,17:17,15:15,12:12,10:10,6:6,2:2,125:1.25,70:70cm,33:33cm,23:23cm,13:13cm,9:9cm,6cm:6cm,3:3cm,Sat:SAT,Other:Other".Split(','))
            {
                var a = p.Split(':');
                var m = M("mnuBand" + a[0], a[1].EndsWith("cm") ? a[1].Replace("cm", " cm") : a[0] == "Sat" || a[0] == "Other" ? a[0] : a[1] + " M", mnuBand_Click);
                m.Tag = a[1]; band.DropDownItems.Add(m);
            }
            menuStrip1.Items.AddRange(new ToolStripItem[] {
                M("fileToolStripMenuItem", "&File", null,
                    M("newToolStripMenuItem", "&New", newToolStripMenuItem_Click,
                        M("mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem", "Start a New Contest with the &Current Database File", mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click),
                        S("toolStripSeparator7"),
                        M("mnuStartANewContestWithANewDatabaseFileToolStripMenuItem", "Start a New Contest with a &New Database File", mnuStartANewContestWithANewDatabaseFileToolStripMenuItem_Click)),
                    M("openToolStripMenuItem", "&Open", openToolStripMenuItem_Click),
                    S("toolStripMenuItem1"),
                    M("archiveLogToolStripMenuItem", "&Archive Log", archiveLogToolStripMenuItem_Click),
                    S("toolStripMenuItem2"),
                    M("mnuImportAdif", "&Import ADIF", mnuImportAdif_Click),
                    M("mnuExportADIF", "&Export ADIF", mnuExportADIF_Click),
                    S("toolStripMenuItem3"),
                    M("writeCabrilloFileToolStripMenuItem", "Write &Cabrillo File", writeCabrilloFileToolStripMenuItem_Click),
                    S("toolStripMenuItem4"),
                    M("copyListedItemsToClipboardToolStripMenuItem", "Copy &Listed Items to Clipboard", copyListedItemsToClipboardToolStripMenuItem_Click),
                    M("sortLogOnDateToolStripMenuItem", "&Sort Log on Date", sortLogOnDateToolStripMenuItem_Click),
                    M("mnuRemoveDuplicates", "&Remove Duplicates", mnuRemoveDuplicates_Click),
                    S("toolStripMenuItem5"),
                    M("transferViaAPIToolStripMenuItem", "&Transfer via API", transferViaAPIToolStripMenuItem_Click),
                    S("toolStripMenuItem6"),
                    M("endToolStripMenuItem", "E&nd", endToolStripMenuItem_Click)),
                M("settingsToolStripMenuItem", "&Settings", null,
                    M("setupToolStripMenuItem", "&Setup (Your Call, Precedence, Check, Section)", setupToolStripMenuItem_Click),
                    S("toolStripSeparator2"),
                    M("appearanceToolStripMenuItem", "&Appearance", null,
                        M("formSizeToolStripMenuItem", "&Form Size", formSizeToolStripMenuItem_Click),
                        S("toolStripMenuItem14"),
                        M("resetColorsToLightThemeToolStripMenuItem", "Reset Colors to &Light Theme", resetColorsToLightThemeToolStripMenuItem_Click),
                        M("resetColorsToDarkThemeToolStripMenuItem", "Reset Colors to &Dark Theme", resetColorsToDarkThemeToolStripMenuItem_Click)),
                    M("tabOrderToolStripMenuItem", "&Tab Order", null,
                        M("beginInCallFieldToolStripMenuItem", "Begin in &Call Field", beginInCallFieldToolStripMenuItem_Click),
                        M("beginInNumberFieldToolStripMenuItem", "Begin in &Number Field", beginInNumberFieldToolStripMenuItem_Click),
                        S("toolStripMenuItem32"),
                        M("serialFirstTabOrderToolStripMenuItem", "&Serial # First Tab Order", serialFirstTabOrderToolStripMenuItem_Click)),
                    M("rSTDefaultsToolStripMenuItem", "&RST Defaults", null,
                        M("cWToolStripMenuItem", "&CW", cWToolStripMenuItem_Click),
                        M("phoneToolStripMenuItem", "&Phone", phoneToolStripMenuItem_Click),
                        M("digitalToolStripMenuItem", "&Digital", digitalToolStripMenuItem_Click),
                        S("toolStripMenuItem27"),
                        M("leapOverRSTFieldToolStripMenuItem", "&Leap Over RST Fields", leapOverRSTFieldToolStripMenuItem_Click),
                        M("recordRSTToolStripMenuItem", "&Record RST", recordRSTToolStripMenuItem_Click)),
                    M("resetColumnsToDefaultToolStripMenuItem", "Reset &Columns to Default", null,
                        M("widthsToolStripMenuItem", "&Widths", widthsToolStripMenuItem_Click),
                        M("orderToolStripMenuItem", "&Order", orderToolStripMenuItem_Click)),
                    S("toolStripMenuItem8"),
                    M("allowDuplicatesToolStripMenuItem", "Allow &Duplicates", allowDuplicatesToolStripMenuItem_Click),
                    M("listPreviousContactsToolStripMenuItem", "&List Previous Contacts", listPreviousContactsToolStripMenuItem_Click),
                    M("fillFieldsWhenTabbingFromCallToolStripMenuItem", "&Fill Fields When Tabbing from Call", fillFieldsWhenTabbingFromCallToolStripMenuItem_Click),
                    M("superCheckPartialToolStripMenuItem", "Super Chec&k Partial", superCheckPartialToolStripMenuItem_Click),
                    M("historyFileToolStripMenuItem", "&History File", historyFileToolStripMenuItem_Click),
                    M("postContestModeToolStripMenuItem", "&Post Contest Mode", postContestModeToolStripMenuItem_Click),
                    S("toolStripMenuItem9"),
                    M("refreshRateToolStripMenuItem", "Refresh &Rate", refreshRateToolStripMenuItem_Click),
                    M("resetCounterToolStripMenuItem", "Reset C&ounter", resetCounterToolStripMenuItem_Click),
                    M("qSOsHrRateThisPCOnlyToolStripMenuItem", "&QSOs/Hr Rate - This PC Only", qSOsHrRateThisPCOnlyToolStripMenuItem_Click),
                    S("toolStripMenuItem10"),
                    M("dXSpottingToolStripMenuItem", "D&X Spotting", dXSpottingToolStripMenuItem_Click),
                    M("spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem", "Spot on Entry (Disable When Running a Frequency)", spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem_Click),
                    M("jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem", "Jump to Next Spot on Entry (Disable When Running a Frequency)", jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem_Click),
                    S("toolStripMenuItem11"),
                    M("voiceNavigationToolStripMenuItem", "&Voice Navigation", voiceNavigationToolStripMenuItem_Click),
                    M("mnuShowRigInterface", "Rig &Interface", mnuShowRigInterface_Click),
                    M("mnuShowFormNetwork", "&Network", mnuShowFormNetwork_Click),
                    M("applicationProgramInterfaceAPIToolStripMenuItem", "Application Program Interface (&API)", applicationProgramInterfaceAPIToolStripMenuItem_Click),
                    M("webUploadContestStatusToolStripMenuItem", "&Web Upload Contest Status", webUploadContestStatusToolStripMenuItem_Click)),
                band,
                M("modeToolStripMenuItem", "&Mode", null,
                    M("mnuModeCW", "&CW", mnuModeCW_Click),
                    M("mnuModePH", "&PH", mnuModePH_Click),
                    M("mnuModeDIG", "&DIG", mnuModeDIG_Click)),
                M("viewToolStripMenuItem", "&View", null,
                    M("statisticsToolStripMenuItem", "&Statistics", statisticsToolStripMenuItem_Click),
                    M("graphToolStripMenuItem1", "&Graph", graphToolStripMenuItem1_Click),
                    M("mapToolStripMenuItem1", "&Map", mapToolStripMenuItem1_Click),
                    M("grayLineMapToolStripMenuItem", "Gray &Line Map", grayLineMapToolStripMenuItem_Click),
                    S("toolStripMenuItem22"),
                    M("frequencyPrivilegesToolStripMenuItem", "&Frequency Privileges", frequencyPrivilegesToolStripMenuItem_Click),
                    M("countryListToolStripMenuItem", "&Country List", countryListToolStripMenuItem_Click),
                    S("toolStripMenuItem23"),
                    M("bandMapToolStripMenuItem", "&Band Map", bandMapToolStripMenuItem_Click),
                    M("largeDXSpotsFormToolStripMenuItem", "Large &DX Spots Form", largeDXSpotsFormToolStripMenuItem_Click),
                    M("dXSpotsSummaryGraphToolStripMenuItem", "DX Spots Summary G&raph", dXSpotsSummaryGraphToolStripMenuItem_Click)),
                M("helpToolStripMenuItem", "&Help", null,
                    M("veiwOnlineHelpToolStripMenuItem", "View &Online Help", veiwOnlineHelpToolStripMenuItem_Click),
                    M("preContestChecklistToolStripMenuItem", "&Pre-Contest Checklist", preContestChecklistToolStripMenuItem_Click),
                    M("shortcutListToolStripMenuItem", "&Shortcut List", shortcutListToolStripMenuItem_Click),
                    M("askJulietChatbotToolStripMenuItem", "Ask &Juliet (Chatbot)", askJulietChatbotToolStripMenuItem_Click),
                    S("toolStripMenuItem44"),
                    M("n3FJPHTMLFormattedToolStripMenuItem", "Online Score: &HTML Formatted", n3FJPHTMLFormattedToolStripMenuItem_Click),
                    M("otherOnlineScoreSitesToolStripMenuItem", "Online Score: Other &Online Score Sites", otherOnlineScoreSitesToolStripMenuItem_Click),
                    S("toolStripMenuItem45"),
                    M("registerToolStripMenuItem", "&Register", registerToolStripMenuItem_Click),
                    M("donateToolStripMenuItem", "&Donate", donateToolStripMenuItem_Click),
                    M("thirdPartyAcknowledgementsToolStripMenuItem", "&Third Party Acknowledgements", thirdPartyAcknowledgementsToolStripMenuItem_Click),
                    M("aboutToolStripMenuItem", "&About", aboutToolStripMenuItem_Click)) });
            menuStrip1.ItemClicked += menuStrip1_ItemClicked;
            beginInCallFieldToolStripMenuItem.Checked = true;
            var cms = new ContextMenuStrip(components) { Name = "contextMenuStrip1" };
            cms.Items.AddRange(new ToolStripItem[] {
                M("mnuBackupOptionsToolStripMenuItem", "&Backup Options", mnuBackupOptionsToolStripMenuItem_Click),
                M("mnuDownloadCountryFiles", "&Download Country Files", mnuDownloadCountryFiles_Click),
                M("showFileLocationsToolStripMenuItem", "Show &File Locations", showFileLocationsToolStripMenuItem_Click) });

            // ---- timers / worker ----
            System.Windows.Forms.Timer Tm(int i, bool en = false) => new System.Windows.Forms.Timer(components) { Interval = i, Enabled = en };
            tmrSecond = Tm(1000, true); tmrMinute = Tm(60000, true); tmrWinkeyStatus = Tm(50);
            tmrTCPCheckRequest = Tm(5000); tmrTest = Tm(1000); tmrOnStartAfterLoad = Tm(100); LooptimerDelay = Tm(1000);
            // Switched from a worker thread too; ticks on the form's thread, none once off.
            fileTimer = new System.Timers.Timer(1000) { SynchronizingObject = this };
            fileTimer.Elapsed += (s, e) => { if (fileTimer.Enabled) fileTimer_Tick(s, e); };
            tmrSecond.Tick += tmrSecond_Tick; tmrMinute.Tick += tmrMinute_Tick;
            tmrWinkeyStatus.Tick += tmrWinkeyStatus_Tick; tmrTCPCheckRequest.Tick += tmrTCPCheckRequest_Tick; tmrTest.Tick += tmrTest_Tick; tmrOnStartAfterLoad.Tick += tmrOnStartAfterLoad_Tick;
            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;

            // ---- left: dialogue, entry rows ----
            L("lblDialogue", 12, 32, 1230, 150, "", 12).BackColor = Color.FromArgb(0, 192, 192);
            L("lblSmallDialogue", 12, 186, 400, 24, "", 10, true).Visible = false;
            L("lblPossibleDuplicates", 420, 186, 822, 24, "", 10);
            L("lblEntryCall", 12, 214, 220, 22, "Call", 10, true);
            L("lblEntrySerial", 242, 214, 110, 22, "#", 10, true);
            L("lblEntryClass", 362, 214, 80, 22, "Prec", 10, true);
            L("lblEntryCk", 452, 214, 80, 22, "Ck", 10, true);
            L("lblEntrySection", 542, 214, 100, 22, "Sec", 10, true);
            TB("Call", 12, 238, 220, 14).TabIndex = 0;
            TB("SerialNoR", 242, 238, 110, 14).TabIndex = 1;
            TB("Precedence", 362, 238, 80, 14).TabIndex = 2;
            TB("Check", 452, 238, 80, 14).TabIndex = 3;
            TB("Section", 542, 238, 100, 14).TabIndex = 4;
            var nw = L("lblNew", 650, 240, 80, 28, "New!", 14, true); nw.ForeColor = Color.Red; nw.Visible = false;
            C<Button>("btnClear", 740, 238, 90, 30, "Clear", 10);
            L("label9", 845, 214, 95, 22, "Next # sent", 10);
            L("lblSerialNext", 845, 238, 95, 30, "1", 14, true);
            L("lblEntryDate", 950, 214, 130, 22, "Date", 10).Visible = false;
            L("lblEntryTimeOn", 1090, 214, 100, 22, "Time On", 10).Visible = false;
            TB("Date", 950, 238, 130, 12, false);
            TB("TimeOn", 1090, 238, 100, 12, false);
            int sx = 12;
            foreach (var p in "Class:Class:50,Band:Band:60,Mode:Mode:60,Frequency:Freq:100,RSTS:RST S:50,RSTR:RST R:50,CountryWorked:Country:160,Prefix:Prefix:60,Continent:Cont:50,CQZone:CQ:50,ITUz:ITU:50,NameR:Name:130,Comments:Comments:250".Split(','))
            {
                var a = p.Split(':'); int w = int.Parse(a[2]);
                L("cap" + a[0], sx, 276, w, 16, a[1], 8);
                TB(a[0], sx, 292, w, 9); sx += w + 8;
            }
            foreach (var n in "Age ARCI Category CountyR Other1 Other2 Other3 Other4 Other5 Other6 Other7 Other8 LightHouse IOTA IARUzone Grid Fists Power Points SatName QTHGroup QSLS QSLR QSLConfByS QSLConfByR PropMode TimeOff State 1010 SpcNum SPC".Split(' '))
                TB(n, 1000, 292, 60, 9, false);

            // ---- recent contacts ----
            L("lblRecentContacts", 12, 328, 160, 24, "Recent Contacts", 11, true);
            var r20 = C<RadioButton>("radioButtonLast20", 180, 326, 80, 24, "Last 20"); r20.Checked = true; r20.TabIndex = 5;
            C<RadioButton>("radioButtonAl", 265, 326, 55, 24, "All").TabIndex = 6;
            C<CheckBox>("checkBox1", 325, 326, 130, 24, "This band only");
            L("label4", 470, 330, 60, 20, "Search:");
            C<CheckBox>("chkAnyPortionOfCall", 530, 326, 160, 24, "Any portion of call").TabIndex = 7;
            C<Button>("btnFind", 695, 325, 70, 26, "Find");
            C<Button>("btnSpotLast", 880, 325, 100, 26, "Spot Last");
            C<Button>("btnEdit", 990, 325, 120, 26, "Edit").Visible = false;
            C<Button>("btnDelete", 1120, 325, 120, 26, "Delete").Visible = false;
            // Lists end at 956: the form's 1014 holds its title bar and frame.
            var dx = C<ListView>("lvDXSpot", 12, 700, 1230, 256, "", 10);
            dx.View = View.Details; dx.FullRowSelect = true; dx.HideSelection = false; dx.Visible = false;
            var lv = C<ListView>("listView1", 12, 358, 1230, 598, "", 10);
            lv.View = View.Details; lv.FullRowSelect = true; lv.AllowColumnReorder = true; lv.HideSelection = false; lv.MultiSelect = true; lv.GridLines = true;

            // ---- right: band/mode, clocks, score, exchange ----
            L("label1", 1256, 36, 60, 28, "Band:", 12);
            L("lblBand", 1316, 30, 110, 36, "", 18, true);
            L("label2", 1436, 36, 60, 28, "Mode:", 12);
            L("lblMode", 1496, 30, 90, 36, "", 18, true);
            L("lblUserFrequency", 1596, 34, 300, 30, "", 14, true).Visible = false;
            L("lblTimeRegular", 1256, 72, 110, 28, "", 14);
            L("lblAMPM", 1366, 76, 44, 24, "", 10);
            L("lblTimeUTC", 1416, 72, 80, 28, "", 14);
            L("label5", 1500, 76, 130, 24, "", 10);
            L("lblOperatingTime", 1640, 72, 110, 28, "00:00:00", 12);
            C<Button>("btnOpTime", 1752, 70, 144, 30, "Start tracking op time");
            L("lblScore", 1256, 108, 640, 22, "Score", 10, true);
            string[] sc = { "label10:QSOs:lblQSO1", "label11:Sections:lblQSO2", "label12:Needed:lblQSO3", "lblScorePoints:Points:lblQSOPoints", "label13:Last 20 min:lblQSO20", "label14:Last 60 min:lblQSO60" };
            for (int i = 0; i < sc.Length; i++)
            {
                var a = sc[i].Split(':');
                L(a[0], 1256 + i * 107, 132, 105, 20, a[1], 10);
                L(a[2], 1256 + i * 107, 154, 105, 30, "0", 16, true);
            }
            L("label8", 1256, 198, 150, 24, "Your exchange:", 11);
            L("lblUrCall", 1410, 194, 150, 30, "", 14, true);
            L("lblUrClass", 1565, 194, 50, 30, "", 14, true);
            L("lblUrCk", 1620, 194, 50, 30, "", 14, true);
            L("lblUrSec", 1675, 194, 80, 30, "", 14, true);
            L("lblFormBearing", 1256, 232, 200, 24, "Bearing:", 10);
            L("lblFormMiles", 1460, 232, 200, 24, "Miles:", 10);
            L("lblFormContinent", 1664, 232, 232, 24, "Continent:", 10);

            // ---- sections board (labels directly on the form) ----
            var top = L("labelSectionTop", 1256, 266, 560, 24, "ARRL / RAC Sections", 11, true);
            top.TextAlign = ContentAlignment.MiddleCenter;
            string[] areas = { "1 CT EMA ME NH RI VT WMA", "2 ENY NLI NNJ NNY SNJ WNY", "3 DE EPA MDC WPA", "4 AL GA KY NC NFL PR SC SFL TN VA VI WCF",
                "5 AR LA MS NM NTX OK STX WTX", "6 EB LAX ORG PAC SB SCV SDG SF SJV SV", "7 AK AZ EWA ID MT NV OR UT WWA WY", "8 MI OH WV", "9 IL IN WI",
                "0 CO IA KS MN MO ND NE SD", "VE AB BC GH MB NB NL NS ONE ONN ONS PE QC SK TER" };
            int[] hdr = { 15, 16, 17, 18, 19, 20, 22, 23, 24, 25, 26 };
            for (int i = 0; i < areas.Length; i++)
            {
                var s = areas[i].Split(' ');
                var h = L("label" + hdr[i], 1256 + i * 51, 292, 50, 22, s[0], 10, true);
                h.TextAlign = ContentAlignment.MiddleCenter; h.BorderStyle = BorderStyle.FixedSingle;
                for (int j = 1; j < s.Length; j++)
                    L("lblSec" + s[j], 1256 + i * 51, 288 + j * 28, 50, 26, s[j], 11, true).TextAlign = ContentAlignment.MiddleCenter;
            }
            L("labelSectionBottom", 1256, 712, 560, 3).BorderStyle = BorderStyle.Fixed3D;
            C<ListBox>("lstCountryWorked", 1822, 266, 74, 446, "", 10).IntegralHeight = false;
            C<ProgressBar>("progressBar1", 1256, 722, 640, 22).Visible = false;
            C<RichTextBox>("rtbSuperCP", 1256, 750, 640, 206, "", 11).Visible = false;

            // ---- events ----
            foreach (var n in "Call Class RSTR RSTS SerialNoR Section 1010 State SpcNum Age ARCI Band Category Check Comments Continent CountryWorked CountyR CQZone Fists Frequency Grid IARUzone IOTA ITUz LightHouse Mode NameR Other1 Other2 Other3 Other4 Other5 Other6 Other7 Other8 Points Power Precedence Prefix PropMode QSLConfByR QSLConfByS QSLR QSLS QTHGroup SatName SPC TimeOff".Split(' '))
                ((TextBox)GetType().GetField("txtEntry" + n, BF).GetValue(this)).KeyPress += (KeyPressEventHandler)Delegate.CreateDelegate(typeof(KeyPressEventHandler), this, "txtEntry" + n + "_KeyPress");
            txtEntryCall.Enter += txtEntryCall_Enter; txtEntryCall.Leave += txtEntryCall_Leave;
            txtEntryClass.Leave += txtEntryClass_Leave; txtEntryTimeOn.Leave += txtEntryTimeOn_Leave;
            txtEntryRSTR.Enter += txtEntryRSTR_Enter; txtEntryRSTS.Enter += txtEntryRSTS_Enter; txtEntrySerialNoR.Enter += txtEntrySerialNoR_Enter;
            txtEntrySection.Enter += txtEntrySection_Enter; txtEntrySection.Leave += txtEntrySection_Leave; txtEntrySection.TextChanged += txtEntrySection_TextChanged;
            txtEntry1010.TextChanged += txtEntry1010_TextChanged; txtEntryState.TextChanged += txtEntryState_TextChanged; txtEntrySpcNum.TextChanged += txtEntrySpcNum_TextChanged;
            listView1.Click += listView1_Click; listView1.ColumnClick += listView1_ColumnClick; listView1.ColumnReordered += listView1_ColumnReordered;
            listView1.ColumnWidthChanged += listView1_ColumnWidthChanged; listView1.MouseDown += listView1_MouseDown; listView1.SelectedIndexChanged += listView1_SelectedIndexChanged;
            lvDXSpot.Click += lvDXSpot_Click; lvDXSpot.KeyPress += lvDXSpot_KeyPress;
            lblBand.Click += lblBand_Click; lblDialogue.Click += lblDialogue_Click; lblEntryCall.Click += lblEntryCall_Click;
            lblFormBearing.Click += lblFormBearing_Click; lblFormBearing.TextChanged += lblFormBearing_TextChanged; lblOperatingTime.Click += lblOperatingTime_Click;
            lblQSO3.Click += lblQSO3_Click; label12.Click += label12_Click; lblRecentContacts.Click += lblRecentContacts_Click;
            radioButtonAl.CheckedChanged += radioButtonAl_CheckedChanged; radioButtonAl.Enter += radioButtonAl_Enter; radioButtonLast20.Enter += radioButtonLast20_Enter;
            chkAnyPortionOfCall.Enter += chkAnyPortionOfCall_Enter; checkBox1.CheckedChanged += checkBox1_CheckedChanged;
            btnClear.Click += btnClear_Click; btnDelete.Click += btnDelete_Click; btnEdit.Click += btnEdit_Click;
            btnOpTime.Click += btnOpTime_Click; btnSpotLast.Click += btnSpotLast_Click;

            // ---- form ----
            Controls.Add(menuStrip1);
            menuStrip1.ResumeLayout(false); menuStrip1.PerformLayout();
            ClientSize = new Size(1904, 1014);
            Name = "Form1";
            Text = "ARRL November Sweepstakes";
            MainMenuStrip = menuStrip1;
            CancelButton = btnClear;
            ContextMenuStrip = cms;
            Load += Form1_Load; FormClosed += Form1_FormClosed; Resize += Form1_Resize;
            ResizeBegin += Form1_ResizeBegin; ResizeEnd += Form1_ResizeEnd; MouseMove += Form1_MouseMove;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
