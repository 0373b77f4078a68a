using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

using SettingsClass;
using TSAPIDatabase;
using lorneDex.DataModel;
using lorneDex.Online.Networking;
using lorneDex.TimeslipsAPI;

namespace lorneDex.DataSync
{
    /// <summary>
    /// Holds the settings, the open host database and the local sync database, and moves data
    /// between them and the files the phone reads and writes.
    /// </summary>
    public class DataSyncManager
    {
        // One tracking table per synced table; every value the given statements write is kept.
        private const string syncDatabaseSchema =
            "CREATE TABLE IF NOT EXISTS SLIP (RECID INTEGER, EDITCOUNT INTEGER, ONLINEID TEXT, ADDRECORDID TEXT, ATTACHMENT INTEGER, TIMESTAMP TEXT);" +
            "CREATE TABLE IF NOT EXISTS USER (RECID INTEGER, EDITCOUNT INTEGER, ONLINEID TEXT, ADDRECORDID TEXT, REQAPPROVAL INTEGER);" +
            "CREATE TABLE IF NOT EXISTS CLIENT (RECID INTEGER, EDITCOUNT INTEGER, ONLINEID TEXT, ADDRECORDID TEXT);" +
            "CREATE TABLE IF NOT EXISTS REFERENCE (RECID INTEGER, EDITCOUNT INTEGER, ONLINEID TEXT, ADDRECORDID TEXT);" +
            "CREATE TABLE IF NOT EXISTS ACTIVITY (RECID INTEGER, EDITCOUNT INTEGER, ONLINEID TEXT, ADDRECORDID TEXT);" +
            "CREATE TABLE IF NOT EXISTS ABBREVIATION (RECID INTEGER, EDITCOUNT INTEGER, ONLINEID TEXT, ADDRECORDID TEXT, TOKEN TEXT, \"DESC\" TEXT);" +
            "CREATE TABLE IF NOT EXISTS INFO (RECID INTEGER, EDITCOUNT INTEGER, ONLINEID TEXT, ADDRECORDID TEXT);";

        public static DataSyncManager Instance { get; } = new DataSyncManager();

        public Settings settings = new Settings();
        public TSAPIDatabaseManager timeslipsDatabaseManager;
        private SqliteConnection syncDatabase;

        public string onlineDbId { get { return settings.onlineDatabaseId; } }

        private DataSyncManager()
        {
            // The same folders WifiSyncManager and DebugClass write to.
            string baseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "iSlips Sync");
            string settingsFolder = Path.Combine(baseFolder, "Settings");
            Directory.CreateDirectory(settingsFolder);
            Directory.CreateDirectory(Path.Combine(baseFolder, "Temp"));

            string settingsPath = Path.Combine(settingsFolder, "settings.xml");
            settings.ReadSettingsXML(settingsPath);
            if (!File.Exists(settingsPath))
            {
                settings.WriteSettingsXML(settingsPath);
            }

            syncDatabase = new SqliteConnection("Data Source=" + Path.Combine(settingsFolder, "sync.db"));
            syncDatabase.Open();
            ExecuteSqlOnSyncDatabase(syncDatabaseSchema);

            timeslipsDatabaseManager = new TSAPIDatabaseManager();
            timeslipsDatabaseManager.databaseType = settings.GetTSAPIDatabaseType();
            timeslipsDatabaseManager.OpenDatabase(settings.databasePath, IntPtr.Zero);
        }

        public void ExecuteSqlOnSyncDatabase(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, syncDatabase))
            {
                command.ExecuteNonQuery();
            }
        }

        public List<SyncSlipClass> QuerySlipSyncTable(string sql)
        {
            List<SyncSlipClass> slips = new List<SyncSlipClass>();
            using (SqliteCommand command = new SqliteCommand(sql, syncDatabase))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    SyncSlipClass slip = new SyncSlipClass();
                    ReadSyncColumns(reader, slip);
                    slip.ATTACHMENT = Convert.ToString(reader["ATTACHMENT"]) == "1";
                    DateTime timestamp;
                    if (DateTime.TryParse(Convert.ToString(reader["TIMESTAMP"]), out timestamp))
                    {
                        slip.TIMESTAMP = timestamp;
                    }
                    slips.Add(slip);
                }
            }
            return slips;
        }

        public SyncDataClass FindSyncRecordByRecId(string table, long recId)
        {
            return FindByRecId(table, recId, new SyncDataClass(), null);
        }

        public SyncUserClass FindUserSyncRecordByRecId(long recId)
        {
            return FindByRecId("USER", recId, new SyncUserClass(), (reader, user) => user.REQAPPROVAL = Convert.ToInt32(reader["REQAPPROVAL"]));
        }

        private T FindByRecId<T>(string table, long recId, T record, Action<SqliteDataReader, T> readMore) where T : SyncDataClass
        {
            using (SqliteCommand command = new SqliteCommand("SELECT * FROM " + table + " WHERE RECID = @recId", syncDatabase))
            {
                command.Parameters.AddWithValue("@recId", recId);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    ReadSyncColumns(reader, record);
                    readMore?.Invoke(reader, record);
                    return record;
                }
            }
        }

        private static void ReadSyncColumns(SqliteDataReader reader, SyncDataClass record)
        {
            record.RECID = Convert.ToInt64(reader["RECID"]);
            record.EDITCOUNT = Convert.ToInt32(reader["EDITCOUNT"]);
            record.ONLINEID = Convert.ToString(reader["ONLINEID"]);
            record.ADDRECORDID = Convert.ToString(reader["ADDRECORDID"]);
        }

        public List<UserDataClass> GetUsers()
        {
            UserTableClass userTable = new UserTableClass(timeslipsDatabaseManager.database);
            List<UserDataClass> users = userTable.GetUsers();
            userTable.ReleaseTable();
            return users;
        }

        public List<ClientDataClass> GetClients()
        {
            ClientTableClass clientTable = new ClientTableClass(timeslipsDatabaseManager.database);
            List<ClientDataClass> clients = clientTable.GetClients();
            clientTable.ReleaseTable();
            return clients;
        }

        /// <summary>
        /// Creates the phone's slips in the host database and returns how many were created, or
        /// -1 when the file belongs to another database. With recordInSyncDatabase the new slips
        /// are also tracked in the sync database, so online syncing does not see them as new.
        /// </summary>
        public long ImportSlipsJSON(string json, bool recordInSyncDatabase)
        {
            FileSlipClass slipFile = JsonConvert.DeserializeObject<FileSlipClass>(json);
            if (slipFile.DBINFO == null || slipFile.DBINFO.DBID != timeslipsDatabaseManager.databaseId)
            {
                return -1;
            }

            long count = 0;
            SlipTableClass slipTable = new SlipTableClass(timeslipsDatabaseManager.database);
            foreach (SlipDataClass slip in slipFile.SLIPS ?? new List<SlipDataClass>())
            {
                SlipDataClass createdSlip = slipTable.CreateSlip(slip);
                if (createdSlip != null)
                {
                    count++;
                    if (recordInSyncDatabase)
                    {
                        createdSlip.InsertIntoSyncDatabase();
                    }
                    AttachmentManager.Instance.downloadImageForSlip(slip);
                }
            }
            slipTable.ReleaseTable();
            return count;
        }

        /// <summary>
        /// Writes the host data the phone needs. The name tables (users, clients, references and
        /// activities) go in only with includeNames; abbreviations always do, with the device's
        /// personal abbreviation file added when it names one.
        /// </summary>
        public void ExportDataToFile(string path, bool includeNames, string abbrevFile)
        {
            IntPtr database = timeslipsDatabaseManager.database;
            FileDatabaseClass data = new FileDatabaseClass();

            int altEmailFieldId = TSAPIConst.cFldCltInfEmail;
            data.GENERAL = InfoClass.GetInfoClass(timeslipsDatabaseManager, ref altEmailFieldId);
            data.GENERAL.CFILTERS = settings.clientSyncFilters;
            data.GENERAL.EDIT_APPROVED = settings.editApproved;
            data.GENERAL.onlyAfter = settings.onlyAfter;
            data.GENERAL.onlyAfterDate = settings.onlyAfterDate;

            if (includeNames)
            {
                data.USERS = GetUsers();
                data.CLIENTS = GetClients();

                ReferenceTableClass referenceTable = new ReferenceTableClass(database);
                referenceTable.SetupClientTemplateIDs();
                data.REFERENCES = referenceTable.GetReferences(false);
                referenceTable.ReleaseTable();

                ActivityTableClass activityTable = new ActivityTableClass(database, TSAPIConst.cTblIDActivityName);
                data.ACTIVITIES = activityTable.GetActivities();
                activityTable.ReleaseTable();
            }

            AbbreviationTableClass abbreviationTable = new AbbreviationTableClass(database);
            data.ABBREV = abbreviationTable.GetAbbreviations();
            abbreviationTable.ReleaseTable();
            if (!String.IsNullOrEmpty(abbrevFile) && File.Exists(abbrevFile))
            {
                data.ABBREV.AddRange(AbbreviationFileManager.LoadAbbreviationFile(abbrevFile));
            }

            JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
            jsonSettings.NullValueHandling = NullValueHandling.Ignore;
            jsonSettings.ContractResolver = new IgnorableSerializerContractResolver();
            File.WriteAllText(path, JsonConvert.SerializeObject(data, jsonSettings));
        }

        /// <summary>
        /// The messages file the phone reads after a sync; there is no message to pass on.
        /// </summary>
        public void CreateMsgFile(string path)
        {
            LegacyMsgsClass messages = new LegacyMsgsClass();
            messages.MSGS = new LegacyMsgClass();
            messages.MSGS.MSG = "";
            messages.Filler = "";
            File.WriteAllText(path, JsonConvert.SerializeObject(messages));
        }

        public void PublishTableChanged(string table)
        {
            DataChangedClass changed = new DataChangedClass();
            changed.tables = new List<string>() { table };
            quaraTorNetworkClient.Instance.PublishTableChanged(changed);
        }
    }
}
