using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// Copies of the log file in the backup folder, under time-stamped names: before the jobs
    /// that rewrite the log, on close, and every few minutes while the log has changed.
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
        /// Set whenever the log changes. The first change starts the backup timer: a property,
        /// so that the callers that set it (the saving thread among them) need not know the timer.
        /// </summary>
        public static bool needToBackup
        {
            get { return pending; }
            set
            {
                pending = value;
                if (value)
                {
                    lock (sync)
                    {
                        if (timer == null)
                            StartTimer();
                    }
                }
            }
        }

        public static string Folder()
        {
            return BackupFolder.Length > 0 ? BackupFolder : MainWorker.userPathSettings + @"\Backup";
        }

        // A threading timer, as needToBackup is first set on the saving thread, which pumps no messages.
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
                    // The log is busy or the folder unreachable: try again on the next tick.
                    pending = true;
                }
            }, null, interval, interval);
        }

        /// <summary>
        /// Takes a new interval: a running timer starts over with it.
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
        /// Copies the log to the backup folder as name_yyyyMMdd_HHmmss.ext and returns the copy's
        /// path. The copy is made while holding the file's write lock, so no contact is half
        /// written in it. Throws when the log is missing or busy or the folder cannot be made.
        /// </summary>
        public static string CopyLog()
        {
            string log = MainWorker.userPathFile;
            if (!ApplicationPath.FileExists(log))
                throw new FileNotFoundException("The log file " + log + " was not found.");
            string name = log.Substring(log.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            int dot = name.LastIndexOf('.');
            string copy = Folder() + @"\" + (dot > 0 ? name.Substring(0, dot) : name) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + (dot > 0 ? name.Substring(dot) : "");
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

        /// <summary>
        /// The copy taken before a job that rewrites or deletes records; the user hears when it fails.
        /// </summary>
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
            if (!BackupOnCloseEnabled)
                return;
            try
            {
                CopyLog();
            }
            catch (Exception)
            {
                // The program is closing; there is no one left to tell.
            }
        }
    }
}
