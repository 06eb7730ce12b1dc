/*
 * Turns a bearing in degrees into the nearest of sixteen compass-point abbreviations, and shows a
 * message box with the program's version, registration status, file paths and runtime.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class MiscellaneousFunctions
    {
        private static readonly string[] CompassPoints = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

        /// <summary>
        /// The nearest of the 16 compass points; each covers 22.5 degrees centred on it.
        /// </summary>
        public static string ConvertBearingToLetters(double bearing)
        {
            // The C# remainder keeps the bearing's sign, so adding 360 and taking the remainder
            // again maps -30 to 330 and 725 to 5.
            double degrees = ((bearing % 360) + 360) % 360;
            // Adding half a step before flooring rounds to the nearest point: 350 gives
            // floor(16.06) = 16, which % 16 wraps back to N.
            return CompassPoints[(int)Math.Floor(degrees / 22.5 + 0.5) % 16];
        }

        public static void DisplayHelpAbout()
        {
            string status = Variables.userPasswordStatus == "3.3" ? "Registered to: " + Variables.RegistrationCall : "Unregistered: limited to 30 contacts (Help > Register)";
            MessageBox.Show(Constants.FullTitle + "\r\n\r\nVersion " + Constants.ProgramVersion + "\r\n" + status
                + "\r\n\r\nLog file: " + MainWorker.userPathFile + "\r\nSettings: " + MainWorker.userPathSettings
                + "\r\n\r\nRunning on " + Environment.OSVersion + ", .NET " + Environment.Version,
                "About " + Constants.FullTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
