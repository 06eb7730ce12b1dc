using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// In Sweepstakes a station counts once, whatever the band or mode.
    /// </summary>
    public static class DupeCheck
    {
        /// <summary>
        /// Empty when the call is new, else the message that it is a duplicate and when it was worked.
        /// </summary>
        public static string DupeCheckFromList(string call)
        {
            VariablesQSORecord worked = QSOList.QSOlist.FirstOrDefault(r => r.fldCall == call);
            if (call.Length == 0 || worked == null)
                return "";
            return call + " is a duplicate!  Worked on " + worked.fldDateStr + " at " + worked.fldTimeOnStr + " on " + worked.fldBand + " " + worked.fldMode + " (record " + worked.fldPrimaryKey + ").";
        }

        /// <summary>
        /// Lists the earlier contacts whose call holds the one typed, newest first.
        /// </summary>
        public static void ListPrevousContacts(string call, ListView list)
        {
            list.BeginUpdate();
            list.Items.Clear();
            for (int i = QSOList.QSOlist.Count - 1; i > -1; i--)
            {
                if (QSOList.QSOlist[i].fldCall.Contains(call))
                    list.Items.Add(MainWorker.RecordToListItem(QSOList.QSOlist[i]));
            }
            list.EndUpdate();
        }

        public static void RemoveAllDuplicatesFromFile(ProgressBar progress)
        {
        }
    }
}
