using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// Time-stamped copies of the log in the backup folder: before the jobs that rewrite the log,
    /// on close, and every few minutes while the log has changed.
    /// </summary>
    public static class Backup
    {
        // Settings (frmBackupOptions). An empty folder means <settings folder>\Backup.
        public static string BackupFolder = "";
        public static double BackupMinutes = 10;
        public static bool BackupOnCloseEnabled = true;

        private static System.Threading.Timer timer;
        private static volatile bool pending;
        private static readonly object sync = new object();

        /// <summary>
        /// Set whenever the log changes; the first change starts the backup timer. A threading
        /// timer, as the saving thread that sets this pumps no messages.
        /// </summary>
        public static bool needToBackup
        {
            get { return pending; }
            set
            {
                pending = value;
                lock (sync)
                {
                    if (value && timer == null)
                        StartTimer();
                }
            }
        }

        public static string Folder()
        {
            return BackupFolder.Length > 0 ? BackupFolder : MainWorker.userPathSettings + @"\Backup";
        }

        private static void StartTimer()
        {
            if (timer != null)
                timer.Dispose();
            int interval = (int)Math.Max(1000, BackupMinutes * 60000);
            timer = new System.Threading.Timer(state =>
            {
                if (!pending)
                    return;
                pending = false;
                try
                {
                    CopyLog();
                }
                catch (Exception)
                {
                    pending = true; // busy or unreachable: the next tick tries again
                }
            }, null, interval, interval);
        }

        /// <summary>
        /// A running timer starts over with the new BackupMinutes.
        /// </summary>
        public static void IntervalChanged()
        {
            lock (sync)
            {
                if (timer != null)
                    StartTimer();
            }
        }

        public static void StopBackupTimer()
        {
            lock (sync)
            {
                if (timer != null)
                    timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Copies the log to the backup folder as name_yyyyMMdd_HHmmss.ext, holding the file's
        /// write lock so that no contact is half written in the copy. Throws when it cannot.
        /// </summary>
        public static string CopyLog()
        {
            string log = MainWorker.userPathFile;
            if (!ApplicationPath.FileExists(log))
                throw new FileNotFoundException("The log file " + log + " was not found.");
            string name = log.Substring(log.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            int dot = name.LastIndexOf('.') < 1 ? name.Length : name.LastIndexOf('.');
            string copy = Folder() + @"\" + name.Substring(0, dot) + DateTime.Now.ToString("_yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + name.Substring(dot);
            lock (sync)
            {
                Directory.CreateDirectory(Folder());
                using (SqliteConnection connection = AccessDatabaseManager.NewConnection(log))
                using (SqliteCommand command = new SqliteCommand("begin immediate", connection))
                {
                    command.ExecuteNonQuery();
                    ApplicationPath.CopyFile(log, copy);
                    command.CommandText = "rollback";
                    command.ExecuteNonQuery();
                }
            }
            return copy;
        }

        public static void PrimaryBackup()
        {
            pending = false;
            try
            {
                CopyLog();
            }
            catch (Exception ex)
            {
                pending = true;
                MessageBox.Show(ex.Message + "\r\n\r\nThe backup copy to " + Folder() + " could not be made.", "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public static void BackupOnClose()
        {
            try
            {
                if (BackupOnCloseEnabled)
                    CopyLog();
            }
            catch (Exception)
            {
                // The program is closing; there is no one left to tell.
            }
        }
    }
}
