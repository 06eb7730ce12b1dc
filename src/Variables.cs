/*
 * Holds the station's settings as static fields shared by the whole program: the station and its
 * exchange, the band, mode and contest, options for entering contacts, the window's place and
 * size, and the colours and fonts.
 */
using System.Drawing;

namespace ZalleDor
{
    /// <summary>
    /// The station's settings and the customised look; MainWorker.SaveSettings keeps them.
    /// </summary>
    public static class Variables
    {
        // Your station and exchange
        public static string userCall = "";
        public static string userClass = "";
        public static string userSection = "";
        public static string userCheck = "";
        public static string userName = "";
        public static string userOperator = "";
        public static string userInitials = "";
        public static string userTransmitterID = "";
        public static string userPasswordStatus = "";
        public static string RegistrationCall = "";

        // Band, mode and contest
        public static string currentBand = "20";
        /// <summary>
        /// Band and mode start at 20 and CW; ModeForThisContest is a separate field, so the
        /// contest's mode and the current mode may differ.
        /// </summary>
        public static string currentMode = "CW";
        public static string ModeForThisContest = "CW";
        public static bool IncrementByAllBands = true;

        // Entry options
        public static bool FillFieldsWhenTabbingFromCall;
        public static bool ListPreviousMatchesOnCallTab;
        public static bool RecordRST;
        public static bool LeapOverRSTFields;
        /// <summary>
        /// These are the reports filled in by default: three figures for CW and digital modes, and
        /// two for phone.
        /// </summary>
        public static string RSTDefaultCW = "599";
        public static string RSTDefaultPH = "59";
        public static string RSTDefaultDIG = "599";
        public static bool SpotStationsOnEntry;
        public static bool BearingAsCompassPoint;
        public static bool N3FJPTCPEnabled;
        public static int VoiceNavigationEnabled;
        /// <summary>
        /// Several flags are declared on this one line, and all of them start false.
        /// </summary>
        public static bool SerialFirstTabOrder, BeginInNumberField, PostContestMode, QSOsHrRateThisPCOnly;

        // Window
        public static double userFormSize = 1.0;
        public static bool ResetFormWidthandHeight;
        public static int FormLocationX, FormLocationY, FormWidth, FormHeight;

        // Colours and fonts; a MainListFont that is not null means they have been customised
        public static Color FormColor, FormForeColor, LabelBackColor, LabelForeColor;
        public static Color TextBoxBackColor, TextBoxForeColor, ActiveTextBoxBackColor;
        /// <summary>
        /// Only the three multiplier colours have defaults here; the other colours stay at
        /// Color.Empty until they are set.
        /// </summary>
        public static Color MultiplierColorRemaining = Color.Blue;
        public static Color MultiplierColorWorked = Color.Silver;
        public static Color MultiplierColorNeededSpot = Color.Red;
        /// <summary>
        /// Every font here starts null until it is assigned.
        /// </summary>
        public static Font MainListFont, DXListFont, FormFont, LabelFont, TextBoxFont;
        public static Font RestoreTextBoxFont, RestoreFormFont, RestoreMainListFont, RestoreDXListFont, RestoreLabelFont;
    }
}
