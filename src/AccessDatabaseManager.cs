using System.Data;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// The log database. The Access engine cannot be had here, so the log file (it keeps the .mdb
    /// name the program gives it) is a SQLite database with the table tblcontacts.
    /// </summary>
    public static class AccessDatabaseManager
    {
        private static SqliteConnection persistentConnection;
        private static string persistentPath;

        public static SqliteConnection NewConnection(string path)
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Version=3;Default Timeout=5");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The connection kept open on one log file, opened again when the path changes.
        /// </summary>
        public static SqliteConnection OpenAccessPersistentConnection(string path)
        {
            if (persistentConnection == null || persistentPath != path || persistentConnection.State != ConnectionState.Open)
            {
                CloseMDBConnection();
                persistentConnection = NewConnection(path);
                persistentPath = path;
            }
            return persistentConnection;
        }

        public static void CloseMDBConnection()
        {
            if (persistentConnection != null)
            {
                persistentConnection.Close();
                persistentConnection.Dispose();
                persistentConnection = null;
            }
        }

        /// <summary>
        /// Runs the command, then sets the key counter back to the highest key left, as compacting
        /// the Access file did, so the next contact follows the last one.
        /// </summary>
        public static int SendSQLCommandResetCounter(string path, string sql)
        {
            using (SqliteConnection connection = NewConnection(path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                int rows = command.ExecuteNonQuery();
                command.CommandText = "update sqlite_sequence set seq = (select ifnull(max(fldPrimaryKey), 0) from tblcontacts) where name = 'tblcontacts'";
                command.ExecuteNonQuery();
                return rows;
            }
        }
    }
}
