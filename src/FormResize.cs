using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Fits a form designed at one size to the screen, and keeps its place and size between runs.
    /// </summary>
    public static class FormResize
    {
        private static Size sizeAtResizeBegin;

        private static void ScaleChildren(Form form, float x, float y)
        {
            // The fonts follow the boxes; a control with no font of its own follows the form's.
            float f = Math.Min(x, y);
            form.SuspendLayout();
            foreach (Control c in form.Controls)
            {
                c.Scale(new SizeF(x, y));
                if (c.Font != form.Font)
                    c.Font = new Font(c.Font.FontFamily, c.Font.Size * f, c.Font.Style);
            }
            form.Font = new Font(form.Font.FontFamily, form.Font.Size * f, form.Font.Style);
            form.ResumeLayout();
        }

        /// <summary>
        /// Sizes the form, designed at designWidth by designHeight, to the screen's working area
        /// (scaled by factor), placed left by offset; shrinkOnly keeps a larger screen from
        /// enlarging it.
        /// </summary>
        public static void Resize(Form form, double factor, int offset, int designWidth, int designHeight, bool shrinkOnly)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            float x = (float)(area.Width * factor / designWidth);
            float y = (float)(area.Height * factor / designHeight);
            if (shrinkOnly)
            {
                x = Math.Min(x, 1);
                y = Math.Min(y, 1);
            }
            ScaleChildren(form, x, y);
            form.Bounds = new Rectangle(area.Left + offset, area.Top, (int)(designWidth * x), (int)(designHeight * y));
        }

        public static void MakeFormPercentageSmaller(Form form, double size, bool center)
        {
            ScaleChildren(form, (float)size, (float)size);
            form.Size = new Size((int)(form.Width * size), (int)(form.Height * size));
            if (center)
                form.Location = new Point((Screen.PrimaryScreen.WorkingArea.Width - form.Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - form.Height) / 2);
        }

        /// <summary>
        /// Puts the form back where SaveFormLocationAndSize left it; false when there is no saved
        /// place on this screen. The location flag restores the place, the size flag the size,
        /// rescaling the controls; a saved maximized state is kept when allowMaximized.
        /// </summary>
        public static bool OpenFormLocationAndSize(Form form, string path, bool minimized, bool location, bool allowMaximized, bool size, double formSize)
        {
            if (!ApplicationPath.FileExists(path))
                return false;
            UserPreferencesGeneric saved = new UserPreferencesGeneric();
            saved.LoadSettingsFile(path);
            Rectangle bounds = new Rectangle(int.Parse(saved.GetUserPerferences("Left", "0")), int.Parse(saved.GetUserPerferences("Top", "0")), int.Parse(saved.GetUserPerferences("Width", "0")), int.Parse(saved.GetUserPerferences("Height", "0")));
            if (bounds.Width < 100 || bounds.Height < 100 || !Screen.PrimaryScreen.Bounds.IntersectsWith(bounds))
                return false;
            if (size)
            {
                ScaleChildren(form, (float)bounds.Width / form.Width, (float)bounds.Height / form.Height);
                form.Size = bounds.Size;
            }
            if (location)
                form.Location = bounds.Location;
            if (allowMaximized && saved.GetUserPerferences("State", "") == FormWindowState.Maximized.ToString())
                form.WindowState = FormWindowState.Maximized;
            return true;
        }

        public static void SaveFormLocationAndSize(Form form, string path, bool reset)
        {
            if (reset || form.WindowState == FormWindowState.Minimized)
            {
                ApplicationPath.DeleteFile(path);
                return;
            }
            UserPreferencesGeneric saved = new UserPreferencesGeneric();
            Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            saved.UpdateUserPreferences("Left", bounds.Left.ToString(CultureInfo.InvariantCulture));
            saved.UpdateUserPreferences("Top", bounds.Top.ToString(CultureInfo.InvariantCulture));
            saved.UpdateUserPreferences("Width", bounds.Width.ToString(CultureInfo.InvariantCulture));
            saved.UpdateUserPreferences("Height", bounds.Height.ToString(CultureInfo.InvariantCulture));
            saved.UpdateUserPreferences("State", form.WindowState.ToString());
            saved.SaveSettingsFile(path);
        }

        /// <summary>
        /// The place and size kept in the settings, used when it lies on the screen.
        /// </summary>
        public static void CheckForValidManualLocationAndSizeAndShow(Form form, int x, int y, int height, int width, bool maximize, bool location, bool size, string message, bool showMessage)
        {
            Rectangle bounds = new Rectangle(x, y, width, height);
            if (!Screen.PrimaryScreen.Bounds.IntersectsWith(bounds))
            {
                if (showMessage)
                    MessageBox.Show(message);
                return;
            }
            if (size)
            {
                ScaleChildren(form, (float)width / form.Width, (float)height / form.Height);
                form.Size = bounds.Size;
            }
            if (location)
                form.Location = bounds.Location;
            if (maximize)
                form.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// A double click on the title bar fills the working area, or returns to the designed
        /// size; the controls follow the form.
        /// </summary>
        public static void FormDoubleClickEvent(Form form, bool fullSize)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Size before = form.Size;
            form.Bounds = form.Size == area.Size || !fullSize ? new Rectangle(area.Left, area.Top, area.Width * 3 / 4, area.Height * 3 / 4) : area;
            ScaleChildren(form, (float)form.Width / before.Width, (float)form.Height / before.Height);
        }

        /// <summary>
        /// The maximize button fills the working area as a normal window, so the controls are
        /// scaled with it; fill and scaleControls allow each, and without keepMaximized the
        /// window state returns to normal.
        /// </summary>
        public static void FormMaximizeButtonEvent(Form form, MouseButtons buttons, bool fill, bool scaleControls, bool keepMaximized)
        {
            if (form.WindowState != FormWindowState.Maximized || !fill)
                return;
            Size before = form.RestoreBounds.Size;
            if (!keepMaximized)
            {
                form.WindowState = FormWindowState.Normal;
                form.Bounds = Screen.PrimaryScreen.WorkingArea;
            }
            if (scaleControls && before.Width > 0 && before.Height > 0)
                ScaleChildren(form, (float)form.Width / before.Width, (float)form.Height / before.Height);
        }

        /// <summary>
        /// Moves the control to the reference control's top plus offset, or with center to the
        /// middle of its height.
        /// </summary>
        public static void PositionControlOnControlVerticalOffset(Control control, Control reference, int offset, bool center)
        {
            control.Top = reference.Top + offset + (center ? (reference.Height - control.Height) / 2 : 0);
        }

        /// <summary>
        /// Shrinks the menu's font until its items fit its width.
        /// </summary>
        public static void ScaleDownFontToContrlSize(MenuStrip menu)
        {
            while (menu.Font.Size > 6 && MenuWidth(menu) > menu.Width)
                menu.Font = new Font(menu.Font.FontFamily, menu.Font.Size - 0.5f);
        }

        private static int MenuWidth(MenuStrip menu)
        {
            int width = 0;
            foreach (ToolStripItem item in menu.Items)
                width += item.Width;
            return width;
        }

        public static void UserManualResizeBegin(Form form)
        {
            sizeAtResizeBegin = form.Size;
        }

        /// <summary>
        /// After the user drags the form to a new size, the controls are scaled by the change:
        /// widths when scaleWidth, heights when scaleHeight, both kept in proportion when
        /// keepAspect, and the form kept on the screen when keepOnScreen.
        /// </summary>
        public static void UserManualResizeEnd(Form form, bool scaleWidth, bool scaleHeight, bool keepAspect, bool keepOnScreen)
        {
            if (sizeAtResizeBegin.Width == 0 || form.Size == sizeAtResizeBegin)
                return;
            float x = scaleWidth ? (float)form.Width / sizeAtResizeBegin.Width : 1;
            float y = scaleHeight ? (float)form.Height / sizeAtResizeBegin.Height : 1;
            if (keepAspect)
                x = y = Math.Min(x, y);
            ScaleChildren(form, x, y);
            if (keepOnScreen && !Screen.PrimaryScreen.WorkingArea.Contains(form.Location))
                form.Location = Screen.PrimaryScreen.WorkingArea.Location;
            sizeAtResizeBegin = form.Size;
        }
    }
}
