namespace ZalleDor
{
    public static class Backup
    {
        public static bool needToBackup;

        public static void PrimaryBackup()
        {
        }

        public static void BackupOnClose()
        {
        }

        public static void StopBackupTimer()
        {
        }
    }
}
