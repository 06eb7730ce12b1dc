/*
 * Orders list rows on the subitem at Column: as numbers when NumericSort is set and both texts
 * parse, otherwise as text ignoring case, with the sign flipped for Descending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Compares two list rows on one column, as text or, with NumericSort, as numbers.
    /// </summary>
    public class Sorter : IComparer
    {
        public int Column;
        public bool NumericSort;
        public SortOrder Order = SortOrder.Ascending;

        public int Compare(object x, object y)
        {
            string a = ((ListViewItem)x).SubItems[Column].Text;
            string b = ((ListViewItem)y).SubItems[Column].Text;
            int result;
            double da, db;
            // If either text fails to parse, say "12" against "n/a", the pair falls back to text
            // order, so a mixed column still sorts.
            if (NumericSort && double.TryParse(a, out da) && double.TryParse(b, out db))
                result = da.CompareTo(db);
            else
                result = string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
            return Order == SortOrder.Descending ? -result : result;
        }
    }
}
