using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;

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

        /// <summary>
        /// Deletes from the log file every contact whose call was already logged, keeping the
        /// first; the caller reloads the log afterwards.
        /// </summary>
        public static void RemoveAllDuplicatesFromFile(ProgressBar progress)
        {
            MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldPrimaryKey");
            HashSet<string> worked = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            progress.Maximum = QSOListTemp.QSOlistTemp.Count + 1;
            progress.Value = 0;
            progress.Visible = true;
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(MainWorker.userPathFile))
            using (SqliteTransaction transaction = connection.BeginTransaction())
            using (SqliteCommand command = new SqliteCommand("delete from tblcontacts where fldPrimaryKey = @key", connection, transaction))
            {
                command.Parameters.Add(new SqliteParameter("@key", DbType.Int32));
                foreach (VariablesQSORecord record in QSOListTemp.QSOlistTemp)
                {
                    string call = record.fldCall.Trim();
                    if (call.Length > 0 && !worked.Add(call))
                    {
                        command.Parameters["@key"].Value = record.fldPrimaryKey;
                        command.ExecuteNonQuery();
                    }
                    progress.Value++;
                }
                transaction.Commit();
            }
            progress.Visible = false;
            Backup.needToBackup = true;
        }
    }
}
