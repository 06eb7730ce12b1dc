/*
 * Keeps the contest log in shared static state: contacts live in a SQLite table and in
 * QSOList.QSOlist, which OpenLogFile and UpdateLogFile fill. RecountLoadedLog then reduces that
 * list to mode counts, the contact count and the highest loaded key. The main ListView is rebuilt
 * from the list on its UI thread, newest first. Other stations' edits are noticed through a marker
 * file's write time, and settings are saved and loaded by reflection over a fixed list of names.
 * The rest serves the entry form: entry checks, country lookups with bearings, clocks, operating
 * time and DX cluster spotting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// The log's working parts: the database, the in-memory list, the counts and the settings.
    /// </summary>
    public static class MainWorker
    {
        #region Paths, counters and options
        /// <summary>
        /// The other two paths start from this folder under My Documents. userPathShared and
        /// userPathFile are saved settings that LoadSettings may change, but the settings file
        /// itself is always kept in this folder.
        /// </summary>
        public static string userPathSettings = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\ARRL-Nov-Sweep";
        public static string userPathShared = userPathSettings;
        public static string userPathFile = userPathSettings + @"\LogData.mdb";

        /// <summary>
        /// Number of contacts in QSOList after the last recount.
        /// </summary>
        public static int CCounter;
        /// <summary>
        /// Highest primary key in QSOList after the last recount; UpdateLogFile asks the file only
        /// for keys above it.
        /// </summary>
        public static int LastLoadedPrimaryKey;
        public static int LastLoadedPrimaryKeyNumberIncrement;
        /// <summary>
        /// Last marker stamp taken as seen, kept in the same yyyy/MM/dd HH:mm:ss text form that
        /// CheckForEditDeleteUpdate compares against.
        /// </summary>
        public static string LastEditDeleteWriteDateString = "";
        /// <summary>
        /// Contacts per mode group, rebuilt by RecountLoadedLog through UpdateScoreTotals.
        /// </summary>
        public static int CWContactCount, PHContactCount, DIGContactCount;
        public static double TotalQSOPoints;
        /// <summary>
        /// Operating time in seconds, set from the Operating Time dialog and saved with the
        /// settings.
        /// </summary>
        public static int ContestSecondsElapsed;
        public static bool AllowDuplicates;
        /// <summary>
        /// listAll lifts the 20-row limit of the main list; ListCurrentBandOnly restricts the list
        /// to the current band.
        /// </summary>
        public static bool listAll;
        public static bool ListCurrentBandOnly;
        /// <summary>
        /// ListingNow is true while ListCallsInMainList fills the list. NeedToList is raised by
        /// each recount and cleared once the list has been rebuilt.
        /// </summary>
        public static bool ListingNow;
        public static bool NeedToList;
        // Milliseconds between two looks at the shared log file.
        public static int RefreshRate = 2000;

        /// <summary>
        /// Number of slots in use in the two section arrays below, which hold at most 100 sections.
        /// </summary>
        public static int SectionCounter;
        public static string[] lblSecAbbr = new string[100];
        public static Label[] lblSecCtl = new Label[100];

        /// <summary>
        /// The single cluster connection that SpotLast sends through.
        /// </summary>
        public static TelnetWorker telnetWorker = new TelnetWorker();
        #endregion

        #region Settings
        // Every setting that SaveSettings writes and LoadSettings reads, as Class.field.
        private static readonly string[] SavedSettings =
        {
            "Variables.userCall", "Variables.userClass", "Variables.userSection", "Variables.userCheck", "Variables.userName",
            "Variables.userOperator", "Variables.userInitials", "Variables.userTransmitterID",
            "Variables.RegistrationCall", "Variables.currentBand", "Variables.currentMode", "Variables.ModeForThisContest",
            "Variables.FillFieldsWhenTabbingFromCall", "Variables.ListPreviousMatchesOnCallTab", "Variables.RecordRST",
            "Variables.LeapOverRSTFields", "Variables.RSTDefaultCW", "Variables.RSTDefaultPH", "Variables.RSTDefaultDIG",
            "Variables.SpotStationsOnEntry", "Variables.BearingAsCompassPoint", "Variables.N3FJPTCPEnabled",
            "Variables.VoiceNavigationEnabled", "Variables.SerialFirstTabOrder", "Variables.BeginInNumberField",
            "Variables.PostContestMode", "Variables.QSOsHrRateThisPCOnly", "Variables.userFormSize", "Variables.ResetFormWidthandHeight",
            "Variables.FormLocationX", "Variables.FormLocationY", "Variables.FormWidth", "Variables.FormHeight",
            "Variables.FormColor", "Variables.FormForeColor", "Variables.LabelBackColor", "Variables.LabelForeColor",
            "Variables.TextBoxBackColor", "Variables.TextBoxForeColor", "Variables.ActiveTextBoxBackColor",
            "Variables.MultiplierColorRemaining", "Variables.MultiplierColorWorked", "Variables.MultiplierColorNeededSpot",
            "Variables.MainListFont", "Variables.DXListFont", "Variables.FormFont", "Variables.LabelFont", "Variables.TextBoxFont",
            "MainWorker.userPathFile", "MainWorker.userPathShared", "MainWorker.AllowDuplicates", "MainWorker.RefreshRate",
            "MainWorker.ContestSecondsElapsed",
            "Backup.BackupFolder", "Backup.BackupMinutes", "Backup.BackupOnCloseEnabled", "frmCabrillo.Address", "frmCabrillo.Club", "frmCabrillo.Email",
            "CountryList.DownloadAddress",
            "RigInterface.RigName", "RigInterface.ComPort", "RigInterface.BaudRate", "RigInterface.PollingInterval",
            "TelnetWorker.Enabled", "TelnetWorker.Host", "TelnetWorker.Port", "TelnetWorker.LoginCall", "TelnetWorker.KeepAliveMinutes",
            "TelnetWorker.DataSource", "DXFiltering.JumpToNextDXSpotOnEntry",
            "NetworkBandAndChat.NetworkFunctionsEnabled", "NetworkBandAndChat.ServerName", "NetworkBandAndChat.ServerPort",
            "NetworkBandAndChat.thisClientName", "NetworkLogging.TCPNetworkLogging", "NetworkLogging.TCPNetworkClient",
            "N3FJPTCP.Port", "N3FJPTCP.ListenOnAllAddresses", "N3FJPAPIClient.Host", "N3FJPAPIClient.Port",
            "N3FJPAPIClient.CheckEntityOnCallTab", "WebContestStatusUploader.Enabled", "WebContestStatusUploader.Url",
            "WebContestStatusUploader.Station", "WebContestStatusUploader.IntervalMinutes",
            "HistoryFile.HistoryLookupEnabled", "HistoryFile.HistoryFilePath", "SuperCheckPartial.SCPEnabled",
            "SuperCheckPartial.showResultsOnSeperateForm", "SuperCheckPartial.MasterFilePath",
        };

        /// <summary>
        /// Resolves a "Class.field" name by looking up the type ZalleDor.Class in this assembly and
        /// then its public field of that name. Both callers use the result at once with a null
        /// target, so every listed name must resolve to a static field.
        /// </summary>
        private static FieldInfo SettingField(string name)
        {
            string[] parts = name.Split('.');
            return typeof(MainWorker).Assembly.GetType("ZalleDor." + parts[0]).GetField(parts[1]);
        }

        public static void SaveSettings()
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(userPathSettings);
            UserPreferencesGeneric preferences = new UserPreferencesGeneric();
            foreach (string name in SavedSettings)
            {
                object value = SettingField(name).GetValue(null);
                // Colors are written as their ARGB integer and fonts through the invariant font
                // converter, matching what LoadSettings parses back. A null value writes nothing,
                // so that setting keeps its default on the next load.
                if (value is Color)
                    preferences.UpdateUserPreferences(name, ((Color)value).ToArgb().ToString());
                else if (value is Font)
                    preferences.UpdateUserPreferences(name, TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(value));
                else if (value != null)
                    preferences.UpdateUserPreferences(name, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            // The file is written once, after every setting has been gathered.
            preferences.SaveSettingsFile(userPathSettings + @"\Settings.xml");
        }

        /// <summary>
        /// Reads back what SaveSettings wrote; a setting that is missing or unreadable keeps its default.
        /// </summary>
        public static void LoadSettings()
        {
            // Without a settings file, every field keeps the value it starts with.
            if (!ApplicationPath.FileExists(userPathSettings + @"\Settings.xml"))
                return;
            UserPreferencesGeneric preferences = new UserPreferencesGeneric();
            preferences.LoadSettingsFile(userPathSettings + @"\Settings.xml");
            foreach (string name in SavedSettings)
            {
                // A null result is skipped below, leaving the field untouched.
                string text = preferences.GetUserPerferences(name, null);
                FieldInfo field = SettingField(name);
                try
                {
                    if (text == null)
                        continue;
                    // Each type is parsed the way SaveSettings wrote it: Color from the ARGB
                    // integer, Font through the invariant converter, and the rest through
                    // Convert.ChangeType with the invariant culture. For example, a saved "2000"
                    // becomes the int RefreshRate. Only a FormatException is caught, and it skips
                    // just that one setting.
                    if (field.FieldType == typeof(Color))
                        field.SetValue(null, Color.FromArgb(int.Parse(text)));
                    else if (field.FieldType == typeof(Font))
                        field.SetValue(null, TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(text));
                    else
                        field.SetValue(null, Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
                }
                catch (FormatException)
                {
                }
            }
        }
        #endregion

        #region Log database
        /// <summary>
        /// The public fields of VariablesQSORecord define the table's columns, the columns read
        /// back and the values inserted, so the table and the class must hold the same names.
        /// </summary>
        public static readonly FieldInfo[] RecordFields = typeof(VariablesQSORecord).GetFields();

        // The fields shown in the main list, in the order of its columns; "Date" is date and time together.
        public static readonly string[] ListColumns =
        {
            "fldPrimaryKey", "fldAge", "fldARCI", "fldBand", "fldCall", "fldCategory", "fldCheck", "fldClass", "fldComments",
            "fldComputerName", "fldContestID", "fldContinent", "fldCountryDXCC", "fldCountryWorked", "fldCountyR", "fldCountyS",
            "fldCQZone", "Date", "fldFists", "fldFrequency", "fldFuture1", "fldFuture2", "fldGridR", "fldGridS", "fldIARUZone",
            "fldInitials", "fldIOTA", "fldITUZone", "fldLightHouse", "fldMode", "fldModeContest", "fldNameR", "fldNameS",
            "fldOperator", "fldOther1", "fldOther2", "fldOther3", "fldOther4", "fldOther5", "fldOther6", "fldOther7", "fldOther8",
            "fldPoints", "fldPower", "fldPrecedence", "fldPrefix", "fldPropMode", "fldQSLConfByR", "fldQSLConfByS", "fldQSLR",
            "fldQSLS", "fldQTHGroup", "fldRstR", "fldRstS", "fldSatName", "fldSection", "fldSerialNoR", "fldSerialNoS", "fldSPC",
            "fldSPCNum", "fldState", "fldStation", "fldTenTen", "fldTimeOffStr", "fldTransmitterID",
        };

        /// <summary>
        /// Empties the log file, or makes it: tblcontacts with one column a record field.
        /// </summary>
        public static void CreateNewAccessDatabase(string path)
        {
            // Each field becomes a column: fldPrimaryKey an autoincrementing integer key, double
            // fields real, and every other field text. Dropping and creating the table inside one
            // transaction empties an existing log rather than adding to it.
            string columns = string.Join(", ", RecordFields.Select(f => f.Name + (f.Name == "fldPrimaryKey" ? " integer primary key autoincrement" : f.FieldType == typeof(double) ? " real" : " text")));
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(path))
            using (SqliteCommand command = new SqliteCommand("begin; drop table if exists tblcontacts; create table tblcontacts (" + columns + "); commit", connection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds one record per row, reading each field's column by name, so every field needs a
        /// column in the result. A null text column becomes an empty string, and any other null
        /// leaves the field's default. Other values are converted with the invariant culture, so a
        /// stored real 7 fills an int field as 7.
        /// </summary>
        private static List<VariablesQSORecord> ReadRecords(SqliteCommand command)
        {
            List<VariablesQSORecord> records = new List<VariablesQSORecord>();
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    VariablesQSORecord record = new VariablesQSORecord();
                    foreach (FieldInfo field in RecordFields)
                    {
                        object value = reader[field.Name];
                        if (field.FieldType == typeof(string))
                            field.SetValue(record, value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.InvariantCulture));
                        else if (value != DBNull.Value)
                            field.SetValue(record, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
                    }
                    records.Add(record);
                }
            }
            return records;
        }

        private static List<VariablesQSORecord> Query(string path, string sql, int afterKey = 0)
        {
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@after", afterKey);
                return ReadRecords(command);
            }
        }

        /// <summary>
        /// Loads the whole log into QSOList, making the file first when it is missing.
        /// </summary>
        public static void OpenLogFile(string path)
        {
            // A missing file is created first, so the select below finds the table.
            if (!ApplicationPath.FileExists(path))
                CreateNewAccessDatabase(path);
            List<VariablesQSORecord> records = Query(path, "select * from tblcontacts order by fldPrimaryKey");
            // The list is replaced under its lock, so ListCallsInMainList, which takes the same
            // lock, never sees it half filled.
            lock (QSOList.QSOlist)
            {
                QSOList.QSOlist.Clear();
                QSOList.QSOlist.AddRange(records);
            }
            // The counts, the highest key and the marker stamp are taken only once the list is
            // complete. Taking the stamp here means edits made before this load are not reported
            // again by CheckForEditDeleteUpdate.
            RecountLoadedLog();
            GetEditDeleteDateFromFileAttibute(path);
        }

        /// <summary>
        /// Adds the contacts stored since the last load. Contacts listed here but not yet read
        /// back from the file are replaced by what the file holds.
        /// </summary>
        public static void UpdateLogFile(string path)
        {
            // Asks only for keys above the highest one already loaded. For example, with keys up
            // to 40 loaded and 43 rows in the file, rows 41 to 43 come back.
            List<VariablesQSORecord> records = Query(path, "select * from tblcontacts where fldPrimaryKey > @after order by fldPrimaryKey", LastLoadedPrimaryKey);
            lock (QSOList.QSOlist)
            {
                // Entries above that mark are removed first, so a contact that is also among the
                // rows just read does not appear twice.
                QSOList.QSOlist.RemoveAll(r => r.fldPrimaryKey > LastLoadedPrimaryKey);
                QSOList.QSOlist.AddRange(records);
            }
            RecountLoadedLog();
        }

        /// <summary>
        /// Rebuilds the mode counts, the highest key and the contact count from the list, then asks
        /// for the main list to be redrawn. Because the highest key starts at 0, an empty list
        /// leaves it at 0.
        /// </summary>
        public static void RecountLoadedLog()
        {
            CWContactCount = PHContactCount = DIGContactCount = 0;
            LastLoadedPrimaryKey = 0;
            foreach (VariablesQSORecord record in QSOList.QSOlist)
            {
                UpdateScoreTotals(record);
                LastLoadedPrimaryKey = Math.Max(LastLoadedPrimaryKey, record.fldPrimaryKey);
            }
            LastLoadedPrimaryKeyNumberIncrement = LastLoadedPrimaryKey;
            CCounter = QSOList.QSOlist.Count;
            NeedToList = true;
        }

        /// <summary>
        /// Replaces QSOListTemp.QSOlistTemp with the rows of a select on tblcontacts and leaves the
        /// main list untouched. The statement must return every record column, since ReadRecords
        /// reads each one by name.
        /// </summary>
        public static void RetrieveTempRecordsQuery(string path, string sql)
        {
            QSOListTemp.QSOlistTemp = Query(path, sql);
        }

        /// <summary>
        /// Stores one contact; the file gives it its key. Mode 1 writes through the kept-open
        /// connection, for many records in a row; mode 0 opens a connection of its own.
        /// </summary>
        public static void AddRecord(VariablesQSORecord record, int mode)
        {
            // The key is left out of the insert so SQLite assigns the next one;
            // DetermineLastIndexNumberEntered can find it afterwards.
            FieldInfo[] fields = RecordFields.Where(f => f.Name != "fldPrimaryKey").ToArray();
            string sql = "insert into tblcontacts (" + string.Join(", ", fields.Select(f => f.Name)) + ") values (" + string.Join(", ", fields.Select(f => "@" + f.Name)) + ")";
            // Mode 1 uses the persistent connection from AccessDatabaseManager and leaves it open.
            // Any other mode gets a fresh connection, which the finally block disposes even when
            // the insert throws.
            SqliteConnection connection = mode == 1 ? AccessDatabaseManager.OpenAccessPersistentConnection(userPathFile) : AccessDatabaseManager.NewConnection(userPathFile);
            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    // Each remaining field is bound to its @name parameter. A null value is bound
                    // as an empty string, which ReadRecords reads back the same way it reads a
                    // null text column.
                    foreach (FieldInfo field in fields)
                        command.Parameters.AddWithValue("@" + field.Name, field.GetValue(record) ?? "");
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                if (mode != 1)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Finds the key the file gave a contact by matching its call, date string and time string.
        /// ifnull turns no match into 0, and when several rows match the largest key wins.
        /// </summary>
        public static int DetermineLastIndexNumberEntered(string path, string call, string date, string time)
        {
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(path))
            using (SqliteCommand command = new SqliteCommand("select ifnull(max(fldPrimaryKey), 0) from tblcontacts where fldCall = @call and fldDateStr = @date and fldTimeOnStr = @time", connection))
            {
                command.Parameters.AddWithValue("@call", call);
                command.Parameters.AddWithValue("@date", date);
                command.Parameters.AddWithValue("@time", time);
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// The number of contacts in the file; -1 while the file is busy, -2 when it cannot be reached.
        /// </summary>
        public static int CheckQSOCount(string path)
        {
            // A missing file gives -2 without opening a connection. Only SqliteException is mapped
            // to -1 or -2; other exceptions reach the caller.
            if (!ApplicationPath.FileExists(path))
                return -2;
            try
            {
                using (SqliteConnection connection = AccessDatabaseManager.NewConnection(path))
                using (SqliteCommand command = new SqliteCommand("select count(*) from tblcontacts", connection))
                    return Convert.ToInt32(command.ExecuteScalar());
            }
            catch (SqliteException ex)
            {
                // Busy and Locked mean another connection is holding the file, so a later try may
                // succeed. Any other SQLite error counts as unreachable.
                return ex.ErrorCode == SQLiteErrorCode.Busy || ex.ErrorCode == SQLiteErrorCode.Locked ? -1 : -2;
            }
        }
        #endregion

        #region Edit and delete marker
        // Another station that edits or deletes a record stamps this file beside the log.
        private static string EditDeleteFile(string path)
        {
            // The marker sits beside the log, so every station using the same log path watches the
            // same file.
            return path + ".edit";
        }

        /// <summary>
        /// Stamps the marker; unless this station should reload as well, it takes the new stamp
        /// as already seen.
        /// </summary>
        public static void WriteEditDeleteFile(string path, bool reloadHereToo)
        {
            // The same instant is written as the file's text and set as its UTC write time;
            // readers compare only the write time.
            DateTime now = GetAndSetSystemTime.GetCurrentSystemDateAndTimeFormatted();
            File.WriteAllText(EditDeleteFile(path), now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
            File.SetLastWriteTimeUtc(EditDeleteFile(path), now);
            // Recording the stamp as seen makes this station's own next check return false for it.
            // With reloadHereToo true, the next check returns true and this station reloads as
            // well.
            if (!reloadHereToo)
                LastEditDeleteWriteDateString = now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes the marker's current stamp as seen; with no marker, the last stamp is left
        /// unchanged.
        /// </summary>
        public static void GetEditDeleteDateFromFileAttibute(string path)
        {
            if (ApplicationPath.FileExists(EditDeleteFile(path)))
                LastEditDeleteWriteDateString = File.GetLastWriteTimeUtc(EditDeleteFile(path)).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True once when the marker carries a stamp later than the last one seen.
        /// </summary>
        public static bool CheckForEditDeleteUpdate(string path)
        {
            if (!ApplicationPath.FileExists(EditDeleteFile(path)))
                return false;
            // The fixed-width yyyy/MM/dd HH:mm:ss form puts larger units first, so the ordinal
            // order of two stamps matches their time order. An equal or earlier stamp is ignored.
            string stamp = File.GetLastWriteTimeUtc(EditDeleteFile(path)).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (string.CompareOrdinal(stamp, LastEditDeleteWriteDateString) <= 0)
                return false;
            // Storing the stamp makes the next call return false until the marker is stamped
            // again.
            LastEditDeleteWriteDateString = stamp;
            return true;
        }
        #endregion

        #region Main list
        /// <summary>
        /// The key becomes the item's own text, which is why the loop starts at column 1. The Date
        /// column joins date and time with two spaces, and every other name is read by reflection,
        /// so each must be a field of VariablesQSORecord. A null value shows as an empty cell.
        /// </summary>
        public static ListViewItem RecordToListItem(VariablesQSORecord record)
        {
            ListViewItem item = new ListViewItem(record.fldPrimaryKey.ToString());
            for (int i = 1; i < ListColumns.Length; i++)
            {
                if (ListColumns[i] == "Date")
                    item.SubItems.Add(record.fldDateStr + "  " + record.fldTimeOnStr);
                else
                    item.SubItems.Add(Convert.ToString(typeof(VariablesQSORecord).GetField(ListColumns[i]).GetValue(record)));
            }
            return item;
        }

        /// <summary>
        /// With the current-band option off, every contact is listed; with it on, only contacts
        /// whose band equals Variables.currentBand are listed.
        /// </summary>
        private static bool Listed(VariablesQSORecord record)
        {
            return !ListCurrentBandOnly || record.fldBand == Variables.currentBand;
        }

        /// <summary>
        /// Lists the newest contacts first: the last 20, all of them, or count of them, of this
        /// band only when that option is on.
        /// </summary>
        public static void ListCallsInMainList(Form form, ListView list, int count = -1)
        {
            // A ListView must be changed on its own UI thread, so a call from another thread
            // reruns itself there through Invoke and waits for it.
            if (form.InvokeRequired)
            {
                form.Invoke(new Action(() => ListCallsInMainList(form, list, count)));
                return;
            }
            ListingNow = true;
            // A positive count wins; otherwise listAll lifts the limit, else it is 20. For
            // example, count -1 with listAll off lists the newest 20 matching contacts.
            int limit = count > 0 ? count : listAll ? int.MaxValue : 20;
            List<ListViewItem> items = new List<ListViewItem>();
            lock (QSOList.QSOlist)
            {
                // Walks the list from its end so the newest contacts come first, and stops once
                // the limit is reached. Items are built under the lock, and the ListView is filled
                // after the lock is released.
                for (int i = QSOList.QSOlist.Count - 1; i > -1 && items.Count < limit; i--)
                {
                    if (Listed(QSOList.QSOlist[i]))
                        items.Add(RecordToListItem(QSOList.QSOlist[i]));
                }
            }
            // BeginUpdate and EndUpdate keep the ListView from redrawing for each added row.
            list.BeginUpdate();
            list.Items.Clear();
            list.Items.AddRange(items.ToArray());
            list.EndUpdate();
            NeedToList = false;
            ListingNow = false;
        }

        /// <summary>
        /// Puts one new contact into the list at index, or on top for -1, keeping 20 rows unless
        /// all are listed.
        /// </summary>
        public static void InsertCallInMainList(Form form, ListView list, int index, VariablesQSORecord record)
        {
            // A contact that the band filter would hide is not inserted.
            if (!Listed(record))
                return;
            // A negative index puts the row on top, where the newest contact goes.
            list.Items.Insert(index < 0 ? 0 : index, RecordToListItem(record));
            // Rows beyond 20 are dropped from the bottom, where the oldest shown row is, unless
            // every contact is listed.
            while (!listAll && list.Items.Count > 20)
                list.Items.RemoveAt(list.Items.Count - 1);
        }

        /// <summary>
        /// Copies the newest contact as its call, fldSerialNoR, precedence, check and section, then
        /// band and mode, then date and time. Nothing is copied from an empty log.
        /// </summary>
        public static void CopyLastContactToClipboard()
        {
            if (QSOList.QSOlist.Count == 0)
                return;
            VariablesQSORecord r = QSOList.QSOlist[QSOList.QSOlist.Count - 1];
            Clipboard.SetText(r.fldCall + " " + r.fldSerialNoR + " " + r.fldPrecedence + " " + r.fldCheck + " " + r.fldSection + ", " + r.fldBand + " " + r.fldMode + ", " + r.fldDateStr + " " + r.fldTimeOnStr);
        }
        #endregion

        #region Score and sections
        /// <summary>
        /// PH_CWorDig sorts the mode into a group. PH and DIG have counts of their own, and any
        /// other result counts as CW.
        /// </summary>
        public static void UpdateScoreTotals(VariablesQSORecord record)
        {
            string mode = RigInterface.PH_CWorDig(record.fldMode);
            if (mode == "PH")
                PHContactCount++;
            else if (mode == "DIG")
                DIGContactCount++;
            else
                CWContactCount++;
        }

        /// <summary>
        /// The next serial number to send, or with nextNumber false the last one sent; counted
        /// over all bands or, when IncrementByAllBands is off, over the current band.
        /// </summary>
        public static string DetermineSerialNumberSent(bool nextNumber)
        {
            // Counts logged contacts, either all of them or only those on the current band. For
            // example, 41 counted contacts give "42" as the next number and "41" as the last.
            int sent = QSOList.QSOlist.Count(r => Variables.IncrementByAllBands || r.fldBand == Variables.currentBand);
            return (nextNumber ? sent + 1 : sent).ToString();
        }

        /// <summary>
        /// Returns, sorted ordinally and joined with spaces, the section abbreviations in the first
        /// SectionCounter slots that OtherMultiplierLists.OtherMultipliers160 does not hold.
        /// </summary>
        public static string GetSectionsRemainingList()
        {
            List<string> remaining = new List<string>();
            for (int i = 0; i < SectionCounter; i++)
            {
                if (!OtherMultiplierLists.OtherMultipliers160.Contains(lblSecAbbr[i]))
                    remaining.Add(lblSecAbbr[i]);
            }
            remaining.Sort(StringComparer.Ordinal);
            return string.Join(" ", remaining);
        }

        /// <summary>
        /// Counts the contacts whose section matches exactly, case included.
        /// </summary>
        public static string SectionContactTotals(string section)
        {
            return "QSOs: " + QSOList.QSOlist.Count(r => r.fldSection == section);
        }
        #endregion

        #region Entry checks
        /// <summary>
        /// A call holds letters, digits and slashes only.
        /// </summary>
        public static bool PreLogCheck(TextBox call, Label dialogue, Label possibleDuplicates)
        {
            // Earlier candidates are cleared first, even when the call is then refused.
            possibleDuplicates.Text = "";
            // An empty call has no characters to refuse, so it passes.
            foreach (char c in call.Text)
            {
                if (!char.IsLetterOrDigit(c) && c != '/')
                {
                    SystemSounds.Beep.Play();
                    call.Focus();
                    dialogue.Text = call.Text + " is not a valid call sign.  Please use letters, numbers and / only.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sweepstakes is run as a CW weekend and a phone weekend. The first contact of a log sets
        /// the log's mode; a contact in the other mode is refused.
        /// </summary>
        public static bool CheckCorrectModeSingleModeContest(TextBox mode)
        {
            // An empty mode box falls back to the current mode.
            string thisMode = RigInterface.PH_CWorDig(mode.TextLength > 0 ? mode.Text : Variables.currentMode);
            // Only a CW or PH first contact sets the log's mode; a DIG first contact leaves
            // ModeForThisContest as it was.
            if (QSOList.QSOlist.Count == 0 && (thisMode == "CW" || thisMode == "PH"))
                Variables.ModeForThisContest = thisMode;
            // Both sides go through PH_CWorDig, so modes in the same group match. For example, in
            // a CW log a later PH contact fails here and gets the message below.
            if (thisMode == RigInterface.PH_CWorDig(Variables.ModeForThisContest))
                return true;
            SystemSounds.Beep.Play();
            MessageBox.Show("This log holds the " + Variables.ModeForThisContest + " Sweepstakes, a single mode contest, so a " + thisMode + " contact can not be logged in it.\r\n\r\nPlease change the mode, or start a new log with File > New for the other weekend.", "Wrong Mode for This Contest", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        /// <summary>
        /// An empty or unknown mode in the entry box becomes the current mode.
        /// </summary>
        public static void OverrideMode(TextBox mode)
        {
            if (RigInterface.PH_CWorDig(mode.Text).Length == 0)
                mode.Text = Variables.currentMode;
        }

        /// <summary>
        /// Waits a moment for a save still running, then says so if it has not finished.
        /// </summary>
        public static void CheckStatusOfSavingThread(BackgroundWorker worker, Label dialogue)
        {
            // Polls every 10 ms for at most 3 seconds, and Application.DoEvents keeps the form
            // handling messages during the wait.
            DateTime until = DateTime.Now.AddSeconds(3);
            while (worker.IsBusy && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // A save still running after the wait is only reported; the caller carries on.
            if (worker.IsBusy)
                dialogue.Text = "Still saving the previous contact to " + userPathFile + ".";
        }

        /// <summary>
        /// Entering the field after the call shows the logged calls that hold what was typed.
        /// </summary>
        public static void SecondFieldEntry(Form form, TextBox call, Label dialogue, Label possibleDuplicates, Label smallDialogue)
        {
            // Calls shorter than 2 characters are not searched.
            if (call.TextLength < 2)
                return;
            // Collects up to 10 distinct logged calls that contain the typed text, matched
            // case-sensitively, leaving out the exact call itself.
            List<string> similar = QSOList.QSOlist.Select(r => r.fldCall).Where(c => c != call.Text && c.Contains(call.Text)).Distinct().Take(10).ToList();
            possibleDuplicates.Text = similar.Count > 0 ? "Possible: " + string.Join(" ", similar) : "";
        }

        public static void PlayDuplicateSound()
        {
            // Dupe.wav in the shared folder is played without waiting; without that file, the
            // system Hand sound plays instead.
            if (ApplicationPath.FileExists(userPathShared + @"\Dupe.wav"))
                new SoundPlayer(userPathShared + @"\Dupe.wav").Play();
            else
                SystemSounds.Hand.Play();
        }

        /// <summary>
        /// Runs on the saving thread once a contact is stored.
        /// </summary>
        public static void PostEnterProcessing(Form form, TextBox call, TextBox frequency)
        {
            // Marks a backup as due, then hands spotting to the UI thread.
            Backup.needToBackup = true;
            DXSpottingAfterEntry(form);
        }

        /// <summary>
        /// Shows local time as 12-hour h:mm:ss with AM or PM in its own label, and UTC as 24-hour
        /// HH:mm with the UTC date. The invariant culture gives the AM and PM designators.
        /// </summary>
        public static void UpdateClocks(Label localTime, Label amPm, Label utcTime, Label utcDate)
        {
            DateTime now = DateTime.Now;
            DateTime utc = now.ToUniversalTime();
            localTime.Text = now.ToString("h:mm:ss", CultureInfo.InvariantCulture);
            amPm.Text = now.ToString("tt", CultureInfo.InvariantCulture);
            utcTime.Text = utc.ToString("HH:mm", CultureInfo.InvariantCulture);
            utcDate.Text = utc.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
        }
        #endregion

        #region Country lookup and help
        // The short path of the last call looked up; a bearing below 0 means there is none.
        private static double pathBearing = -1, pathMiles;
        /// <summary>
        /// True while the labels show the long path; CallTab resets it for each new call.
        /// </summary>
        private static bool showingLongPath;

        /// <summary>
        /// Searches the whole control tree by name and returns the first match, or null when there
        /// is none.
        /// </summary>
        private static Control FindOnForm(Control form, string name)
        {
            return form.Controls.Find(name, true).FirstOrDefault();
        }

        /// <summary>
        /// Fills the country, prefix, continent and zone boxes from the call's entity (an
        /// unknown call empties them), and the bearing, miles and continent labels from your
        /// own call's entity to it.
        /// </summary>
        public static void CallTab(TextBox call, Label dialogue, Label possibleDuplicates, Label smallDialogue)
        {
            // Your own call is looked up too, since the path runs from your entity to theirs.
            Form form = call.FindForm();
            CountryEntity them = CountryList.Lookup(call.Text), us = CountryList.Lookup(Variables.userCall);
            // Index 2, the continent, also fills the continent label below.
            string[] values = them == null ? new[] { "", "", "", "", "" } : new[] { them.Name, CountryList.CallPrefix(call.Text), them.Continent, them.CQZone.ToString(), them.ITUZone.ToString() };
            string[] boxes = { "txtEntryCountryWorked", "txtEntryPrefix", "txtEntryContinent", "txtEntryCQZone", "txtEntryITUz" };
            // Every named box must exist on the form, since the result of FindOnForm is used
            // directly.
            for (int i = 0; i < boxes.Length; i++)
                FindOnForm(form, boxes[i]).Text = values[i];
            FindOnForm(form, "lblFormContinent").Text = "Continent: " + values[2];
            // The bearing is reset to -1 first, so when either lookup fails ShowPath shows the
            // labels without values.
            pathBearing = -1;
            showingLongPath = false;
            if (them != null && us != null)
                CountryList.BearingAndDistance(us, them, out pathBearing, out pathMiles);
            ShowPath((Label)FindOnForm(form, "lblFormBearing"));
        }

        /// <summary>
        /// The short path goes in as a number, which the label's own handler turns into compass
        /// letters when that option is on; the long path is marked LP and converted here.
        /// </summary>
        private static void ShowPath(Label bearing)
        {
            // The long path is the bearing turned by 180 degrees plus the rest of the great
            // circle. For example, a short path of 300 degrees and 5,000 miles becomes 120 degrees
            // LP and the full circumference less 5,000 miles.
            double degrees = showingLongPath ? (pathBearing + 180) % 360 : pathBearing;
            double miles = showingLongPath ? 2 * Math.PI * CountryList.EarthRadiusMiles - pathMiles : pathMiles;
            string lp = showingLongPath ? " LP" : "";
            // Rounding before taking modulo 360 shows 359.6 as 0 rather than 360.
            string shown = showingLongPath && Variables.BearingAsCompassPoint ? MiscellaneousFunctions.ConvertBearingToLetters(degrees) : ((int)Math.Round(degrees) % 360).ToString();
            // A bearing below 0 means there is no path, so both labels keep only their captions.
            bearing.Text = pathBearing < 0 ? "Bearing:" : "Bearing: " + shown + lp;
            FindOnForm(bearing.FindForm(), "lblFormMiles").Text = pathBearing < 0 ? "Miles:" : "Miles: " + Math.Round(miles).ToString("N0") + lp;
        }

        /// <summary>
        /// Clicking the bearing turns it between the short and the long path.
        /// </summary>
        public static void LabelBearingLongPath(Label bearing)
        {
            // Flips between the short and the long path, but stays on the short path while there
            // is no path.
            showingLongPath = !showingLongPath && pathBearing >= 0;
            ShowPath(bearing);
        }

        // The keys and clicks the main form answers.
        private static readonly string[] Shortcuts =
        {
            "Space|Next field (in the country box it may belong to the name)", "Tab, Shift+Tab|Next, previous field",
            "Enter|Logs the contact; in the DX spot list, takes the spot", "Esc|Clears the entry fields",
            "Digit after a call|Starts the serial (the check in serial-first order)", "Letter in the serial|Starts the precedence",
            "Digit in the precedence|Starts the check", "Letter in the check|Starts the section", "GTA in the section|Becomes GH",
            "Click Bearing|Short or long path", "Click operating time|Sets the operating time",
            "Click Call|Copies call, country, frequency, band and mode", "Click Needed|Copies the sections needed",
            "Click Recent Contacts|Copies the last contact", "Click the dialogue|Logs the contact",
            "Right-click the form|Backup options, download country files, file locations", "Alt+underlined letter|Opens that menu",
        };

        public static void DisplayShortcutListForm(Form owner)
        {
            // Each shortcut entry is split at '|' into the key column and the description column.
            // The form is shown modelessly, with owner as its owner.
            Form form = new Form { Name = "frmShortcutList", Text = "Shortcut List", ClientSize = new Size(640, 420), StartPosition = FormStartPosition.CenterParent };
            ListView list = new ListView { Name = "lvShortcuts", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };
            list.Columns.Add("Key", 190);
            list.Columns.Add("What it does", 430);
            foreach (string shortcut in Shortcuts)
                list.Items.Add(new ListViewItem(shortcut.Split('|')));
            form.Controls.Add(list);
            form.Show(owner);
        }

        /// <summary>
        /// Fetches the country file from CountryList.DownloadAddress; only a file that reads as
        /// a country file replaces the local one, and the list is reloaded from it.
        /// </summary>
        public static void DownloadCountryFilesFromAD1C()
        {
            // The download goes beside the local file under a .new name, so a failed download
            // leaves the file in use as it was. The finally block deletes the .new file whether or
            // not the download succeeds.
            string fetched = CountryList.LocalFile + ".new";
            try
            {
                Directory.CreateDirectory(userPathShared);
                using (System.Net.WebClient client = new System.Net.WebClient())
                    client.DownloadFile(CountryList.DownloadAddress, fetched);
                // Load keeps the list it has when the file holds no entities.
                int count = CountryList.Load(fetched);
                // A file that loads no entities is treated as a failed download, and the catch
                // block reports it.
                if (count == 0)
                    throw new InvalidDataException("What came back is not a country file.");
                ApplicationPath.CopyFile(fetched, CountryList.LocalFile);
                // Reloading from the local copy leaves the list loaded from the file that stays,
                // rather than from the .new file that is deleted below.
                CountryList.Load(CountryList.LocalFile);
                MessageBox.Show("The country file was downloaded from " + CountryList.DownloadAddress + " and holds " + count + " entities.", "Country Files Updated", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("The country file could not be downloaded from " + CountryList.DownloadAddress + ".\r\n\r\n" + ex.Message + "\r\n\r\nThe country file in " + userPathShared + " is kept.", "Download Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                ApplicationPath.DeleteFile(fetched);
            }
        }

        /// <summary>
        /// Asks for the operating time so far, as hours:minutes or hours:minutes:seconds, and sets it.
        /// </summary>
        public static void UpdateOpTimeClockToRobotQuestion()
        {
            // The current operating time is offered as the dialog's starting text.
            string value = StringFunctions.FormatElapsedTime(TimeSpan.FromSeconds(ContestSecondsElapsed));
            if (InputBox.Display("Operating Time", "Operating time so far, as hours:minutes (for example 12:30) or hours:minutes:seconds:", ref value) != DialogResult.OK)
                return;
            // Each part that is not a non-negative integer becomes -1, so the single check below
            // rejects it. For example, "12:30" gives 12 and 30, and "12:x" gives 12 and -1.
            int[] parts = value.Trim().Split(':').Select(p => { int n; return int.TryParse(p, out n) && n >= 0 ? n : -1; }).ToArray();
            // Accepts two or three parts: hours of any size, with minutes and seconds from 0 to
            // 59.
            if (parts.Length < 2 || parts.Length > 3 || parts[0] < 0 || parts.Skip(1).Any(n => n < 0 || n > 59))
            {
                MessageBox.Show(value + " is not an operating time.  Please give hours:minutes, for example 12:30.", "Invalid Operating Time", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // For example, 12:30 gives 12·3600 + 30·60 = 45,000 seconds, and 1:02:03 gives 3,723.
            ContestSecondsElapsed = parts[0] * 3600 + parts[1] * 60 + (parts.Length > 2 ? parts[2] : 0);
        }
        #endregion

        #region DX spotting
        /// <summary>
        /// Sends the cluster "DX kHz call SS check section" for the last contact logged.
        /// </summary>
        public static void SpotLast(Label dialogue)
        {
            // With no contact, or a contact without a frequency, nothing is sent and the dialogue
            // label says why.
            VariablesQSORecord last = QSOList.QSOlist.LastOrDefault();
            double mhz = last == null ? 0 : DXSpot.ToMHz(last.fldFrequency);
            // The frequency is sent in kHz with one decimal, so 14.025 MHz becomes 14025.0. Check
            // and section are trimmed together, so an empty one leaves no stray space.
            string command = last == null ? "" : "DX " + (mhz * 1000).ToString("0.0", CultureInfo.InvariantCulture) + " " + last.fldCall + " SS " + (last.fldCheck + " " + last.fldSection).Trim();
            // A false result from telnetWorker.Send is reported as no cluster connection. On
            // success, Substring(3) drops the leading "DX " from the text shown.
            if (last == null || mhz == 0)
                dialogue.Text = last == null ? "There is no contact to spot yet." : last.fldCall + " was logged without a frequency, so it can not be spotted.";
            else if (!telnetWorker.Send(command))
                dialogue.Text = "Not connected to a DX cluster: connect under Settings > DX Spotting to spot " + last.fldCall + ".";
            else
                dialogue.Text = "Spotted: " + command.Substring(3);
        }

        public static void ToggleSpotStationsOnEntry(Form form, Label dialogue, ToolStripMenuItem item)
        {
            // Flips the option, then updates the menu item's check mark and the dialogue text
            // through FormFunctions.
            Variables.SpotStationsOnEntry = !Variables.SpotStationsOnEntry;
            FormFunctions.SetMenuItemSafe(form, item, Variables.SpotStationsOnEntry);
            FormFunctions.SetTextToControl(form, dialogue, Variables.SpotStationsOnEntry ? "Each contact is spotted to the DX cluster once it is logged.  Turn this off when running a frequency." : "Contacts are no longer spotted on entry.", 0, true);
        }

        public static void ToggleJumpToNextDXSpotOnEntry(Form form, Label dialogue, ToolStripMenuItem item)
        {
            // Same pattern as the spotting toggle, for jumping to the next spot after each entry.
            DXFiltering.JumpToNextDXSpotOnEntry = !DXFiltering.JumpToNextDXSpotOnEntry;
            FormFunctions.SetMenuItemSafe(form, item, DXFiltering.JumpToNextDXSpotOnEntry);
            FormFunctions.SetTextToControl(form, dialogue, DXFiltering.JumpToNextDXSpotOnEntry ? "After each contact the next spot up the band not yet worked is taken.  Turn this off when running a frequency." : "No longer jumping to the next spot on entry.", 0, true);
        }

        /// <summary>
        /// Runs on the saving thread after a contact is stored: the main form spots it and moves
        /// to the next spot, as their toggles ask.
        /// </summary>
        public static void DXSpottingAfterEntry(Form form)
        {
            // Only a Form1 that is not disposed is asked. BeginInvoke queues AfterEntrySpotAndJump
            // on its UI thread without making the saving thread wait.
            Form1 main = form as Form1;
            if (main != null && !main.IsDisposed)
                main.BeginInvoke(new Action(main.AfterEntrySpotAndJump));
        }
        #endregion
    }
}
