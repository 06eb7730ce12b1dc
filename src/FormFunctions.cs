/*
 * Makes changes to controls, menu items, timers and list boxes, passing each change through
 * OnFormThread so it runs on the form's UI thread even when called from a worker thread.
 * ClearAllEntryTextBoxes, TabToNextField and Beep act directly, without that hand-off.
 */
using System;
using System.Media;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Changes to controls that may come from another thread; each is handed to the form's own
    /// thread when it has to be.
    /// </summary>
    public static class FormFunctions
    {
        private static void OnFormThread(Form form, Action action)
        {
            // Invoke blocks the caller until the action has run on the form's thread, so the
            // change is done by the time the method returns.
            if (form.InvokeRequired)
                form.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// A maxLength above 0 cuts the text to that length; refresh repaints the control at once.
        /// </summary>
        public static void SetTextToControl(Form form, Control control, string text, int maxLength, bool refresh)
        {
            OnFormThread(form, () =>
            {
                // With maxLength 5, "ABCDEFGH" becomes "ABCDE"; a maxLength of 0 or less keeps the
                // whole text.
                control.Text = (maxLength > 0 && text.Length > maxLength) ? text.Substring(0, maxLength) : text;
                if (refresh)
                    control.Refresh();
            });
        }

        public static void SetControlVisibility(Form form, Control control, bool visible)
        {
            OnFormThread(form, () => control.Visible = visible);
        }

        public static void SetMenuItemSafe(Form form, ToolStripMenuItem item, bool isChecked)
        {
            OnFormThread(form, () => item.Checked = isChecked);
        }

        public static void SetTimerEnableSafe(Form form, System.Timers.Timer timer, bool enabled)
        {
            OnFormThread(form, () => timer.Enabled = enabled);
        }

        public static void SetAddTextListboxItem(Form form, ListBox list, string text)
        {
            OnFormThread(form, () => list.Items.Add(text));
        }

        public static void SetClearAllListboxTextItems(Form form, ListBox list)
        {
            OnFormThread(form, () => list.Items.Clear());
        }

        /// <summary>
        /// This is not passed to the form's thread, so it must be called there; only direct
        /// children named txtEntry... are emptied.
        /// </summary>
        public static void ClearAllEntryTextBoxes(Form form)
        {
            foreach (Control c in form.Controls)
            {
                if (c is TextBox && c.Name.StartsWith("txtEntry"))
                    c.Text = "";
            }
        }

        /// <summary>
        /// Focus moves forward among tab stops, including nested controls, and wraps around to the
        /// first control after the last.
        /// </summary>
        public static void TabToNextField(object sender, KeyPressEventArgs e)
        {
            Control c = (Control)sender;
            Form form = c.FindForm();
            if (form != null)
                form.SelectNextControl(c, true, true, true, true);
        }

        public static void Beep()
        {
            SystemSounds.Beep.Play();
        }
    }
}
