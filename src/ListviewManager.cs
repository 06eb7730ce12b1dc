/*
 * Helpers for a details ListView: they add column headers, set column widths, and copy the visible
 * table to the clipboard as tab-separated text in on-screen column order.
 */
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class ListviewManager
    {
        /// <summary>
        /// Each header text serves as both the column key and its caption. With clearFirst false,
        /// the headers are appended after the existing columns.
        /// </summary>
        public static void SetHeaders(ListView list, string[] headers, bool clearFirst)
        {
            if (clearFirst)
                list.Columns.Clear();
            foreach (string header in headers)
                list.Columns.Add(header, header);
        }

        public static void SetHeaderWidths(ListView list, int[] widths)
        {
            // Stops at the shorter of widths and the column count, so extra widths are ignored and
            // extra columns keep their width.
            for (int i = 0; i < widths.Length && i < list.Columns.Count; i++)
                list.Columns[i].Width = widths[i];
        }

        /// <summary>
        /// The visible columns in the order shown, headers first, tab between fields.
        /// </summary>
        public static void CopyListViewToClipboard(ListView list)
        {
            // DisplayIndex is each column's on-screen position, so placing columns by it puts the
            // array in display order. Columns of width 0 are skipped below.
            ColumnHeader[] shown = new ColumnHeader[list.Columns.Count];
            foreach (ColumnHeader column in list.Columns)
                shown[column.DisplayIndex] = column;
            StringBuilder text = new StringBuilder();
            foreach (ColumnHeader column in shown)
            {
                if (column.Width > 0)
                    text.Append(column.Text.Trim()).Append('\t');
            }
            text.AppendLine();
            foreach (ListViewItem item in list.Items)
            {
                // Cells are fetched by the column's Index, its position in SubItems, not by its
                // display position.
                foreach (ColumnHeader column in shown)
                {
                    if (column.Width > 0)
                        text.Append(item.SubItems[column.Index].Text).Append('\t');
                }
                text.AppendLine();
            }
            Clipboard.SetText(text.ToString());
        }
    }
}
