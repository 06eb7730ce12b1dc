using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Super check partial: while a call is typed, the calls of the master call file (one call a line)
    /// that contain the typed part are listed, in frmSCP or in rtbSuperCP on the main form.
    /// </summary>
    public static class SuperCheckPartial
    {
        public static bool SCPEnabled;
        public static bool showResultsOnSeperateForm;
        // Set by frmSCP while its window is open.
        public static bool currentlyShowingForm;
        // Saved: the master call file ("" means MASTER.SCP in the shared folder).
        public static string MasterFilePath = "";

        // Fewer typed characters than this match too many calls to be of use.
        public const int MinimumPartLength = 2;
        // At most this many matches are shown (about what the boxes hold); the rest are counted.
        public const int MaximumShown = 100;

        private static string[] calls = new string[0];
        private static string loadedPath;
        private static DateTime loadedStamp;
        private static TextBox mainCall;

        public static string MasterFile
        {
            get { return MasterFilePath.Length > 0 ? MasterFilePath : MainWorker.userPathShared + @"\MASTER.SCP"; }
        }

        /// <summary>
        /// The calls of the master file, read again whenever the file or its path changed.
        /// </summary>
        public static string[] Calls
        {
            get
            {
                string path = MasterFile;
                DateTime stamp = ApplicationPath.FileExists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (path != loadedPath || stamp != loadedStamp)
                {
                    calls = ReadCallFile(path);
                    loadedPath = path;
                    loadedStamp = stamp;
                }
                return calls;
            }
        }

        /// <summary>
        /// The calls of a call file, one a line; lines that are blank or start with "#" are skipped, and a
        /// missing or unreadable file gives none.
        /// </summary>
        public static string[] ReadCallFile(string path)
        {
            try
            {
                if (ApplicationPath.FileExists(path))
                    return File.ReadAllLines(path).Select(l => l.Trim().ToUpper()).Where(l => l.Length > 0 && !l.StartsWith("#")).Distinct().ToArray();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }
            return new string[0];
        }

        /// <summary>
        /// The calls that contain the typed part: an exact match first, then those starting with it, then the
        /// rest, each group in alphabetical order.
        /// </summary>
        public static List<string> Matches(string part)
        {
            part = (part ?? "").Trim().ToUpper();
            if (part.Length < MinimumPartLength)
                return new List<string>();
            return Calls.Where(c => c.Contains(part)).OrderBy(c => c == part ? 0 : c.StartsWith(part, StringComparison.Ordinal) ? 1 : 2)
                .ThenBy(c => c, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Lists the matches of the typed part in the box. Plain text: colouring the typed part, one selection
        /// or one RTF group a call, takes near a second a keystroke in Mono's RichTextBox.
        /// </summary>
        public static void ShowMatches(RichTextBox box, string part)
        {
            List<string> matches = Matches(part);
            string text = string.Join("  ", matches.Take(MaximumShown))
                + (matches.Count > MaximumShown ? "   (+" + (matches.Count - MaximumShown) + " more)" : "");
            if (box.Text != text)
                box.Text = text;
        }

        /// <summary>
        /// Follows the main form's call box: shows the matches in rtbSuperCP while the main form is chosen,
        /// and opens the separate window when the main form is first shown with that choice saved.
        /// </summary>
        public static void Attach(TextBox call)
        {
            mainCall = call;
            call.TextChanged += (s, e) => UpdateMainForm();
            Form form = call.FindForm();
            if (form != null)
                form.Shown += (s, e) => { UpdateMainForm(); OpenWindow(); };
        }

        /// <summary>
        /// Shows or hides rtbSuperCP on the main form after the call or the settings changed.
        /// </summary>
        public static void UpdateMainForm()
        {
            Form form = mainCall == null || mainCall.IsDisposed ? null : mainCall.FindForm();
            RichTextBox box = form == null ? null : form.Controls.Find("rtbSuperCP", true).FirstOrDefault() as RichTextBox;
            if (box == null)
                return;
            box.Visible = SCPEnabled && !showResultsOnSeperateForm;
            if (box.Visible)
                ShowMatches(box, mainCall.Text);
        }

        /// <summary>
        /// Opens frmSCP on the main call box when it is chosen and not open yet.
        /// </summary>
        public static void OpenWindow()
        {
            if (!SCPEnabled || !showResultsOnSeperateForm || currentlyShowingForm || mainCall == null || mainCall.IsDisposed)
                return;
            frmSCP window = new frmSCP(mainCall);
            window.Owner = mainCall.FindForm();
            window.Show();
            mainCall.Focus();
        }

        /// <summary>
        /// After the settings changed: closes the separate window when it is no longer chosen and redraws the main form.
        /// </summary>
        public static void ApplySettings()
        {
            if (!SCPEnabled || !showResultsOnSeperateForm)
            {
                foreach (frmSCP window in Application.OpenForms.OfType<frmSCP>().ToList())
                    window.Close();
            }
            UpdateMainForm();
        }
    }
}
