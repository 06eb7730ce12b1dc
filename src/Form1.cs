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
    }
}
