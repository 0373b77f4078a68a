// Stand-in for TSDBAP32Wrapper, the .NET wrapper of the host's native database library
// TSDBAP32.DLL: the DB_* calls that TSAPIDatabaseManager, TSAPITable, TSError and the TimeslipsAPI
// table classes make, doing the work on a database held in memory (HostDatabaseFile.cs) that every
// SaveRecord and DeleteRecord writes back to its JSON file.
//
// Handles are numbers that index the dictionaries below. Errors are a pair (class, code) and a
// message, kept until the next successful call: 1:1 bad handle, 2:1 no database open,
// 3:1 no current record, 3:2 not found, 3:3 record id in use, 3:4 table is read-only,
// 3:5 joined records belong to their name record, 3:6 not a name/slip table, and -1:-1 for a
// database file that cannot be opened.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TSAPIDatabase
{
    public static class TSDBAP32Wrapper
    {
        private class DatabaseHandle
        {
            public HostDatabaseFile file;
        }

        private class KeyField
        {
            public int fieldId;
            public byte[] data;
        }

        private class TableHandle
        {
            public DatabaseHandle database;
            public int tableId;
            public bool readOnly;
            public List<KeyField> rangeStart;
            public List<KeyField> rangeEnd;
            // The record the cursor is on, or a new record not saved yet (isNew). Field writes wait
            // in changes until SaveRecord.
            public HostRecord current;
            public bool isNew;
            public int position = -1;
            public Dictionary<long, byte[]> changes = new Dictionary<long, byte[]>();
            public List<HostRecord> view;
            public int viewVersion;

            public HostTable Records
            {
                get { return database.file.GetTable(tableId); }
            }
        }

        private static int lastHandle = 0;
        private static int apiUsers = 0;
        private static HostDatabaseFile lastOpened;
        private static Dictionary<IntPtr, DatabaseHandle> databases = new Dictionary<IntPtr, DatabaseHandle>();
        private static Dictionary<IntPtr, TableHandle> tables = new Dictionary<IntPtr, TableHandle>();
        private static Dictionary<IntPtr, List<KeyField>> keyLists = new Dictionary<IntPtr, List<KeyField>>();

        private static short errorClass;
        private static short errorCode;
        private static string errorMessage;

        // ---- errors ----

        private static bool Ok()
        {
            errorClass = 0;
            errorCode = 0;
            errorMessage = null;
            return true;
        }

        private static bool Fail(short errClass, short code, string message)
        {
            errorClass = errClass;
            errorCode = code;
            errorMessage = message;
            return false;
        }

        public static short DB_ErrCode(ref short error)
        {
            error = errorCode;
            return errorClass;
        }

        public static bool DB_ErrMsg(byte[] buffer, Int32 size)
        {
            if (errorMessage == null)
            {
                return false;
            }
            WriteText(errorMessage, buffer, size);
            return true;
        }

        private static void WriteText(string text, byte[] buffer, int size)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            size = Math.Min(size, buffer.Length);
            Array.Clear(buffer, 0, size);
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, size - 1));
        }

        private static IntPtr NewHandle()
        {
            lastHandle++;
            return new IntPtr(lastHandle);
        }

        // ---- API and database ----

        public static bool DB_APIInitialize()
        {
            apiUsers++;
            return Ok();
        }

        public static void DB_APIDispose()
        {
            if (apiUsers > 0)
            {
                apiUsers--;
            }
            Ok();
        }

        /// <summary>
        /// The key that lets a program use the API; any key is accepted.
        /// </summary>
        public static bool DB_SetAccessLevel(Guid level)
        {
            return Ok();
        }

        public static Int32 DB_GetAPIVersion()
        {
            Ok();
            return (lastOpened != null) ? lastOpened.apiVersion : 110;
        }

        public static IntPtr DB_GetDatabase(UInt16 databaseType)
        {
            if (apiUsers == 0)
            {
                Fail(1, 2, "The API is not initialised");
                return IntPtr.Zero;
            }
            IntPtr handle = NewHandle();
            databases[handle] = new DatabaseHandle();
            Ok();
            return handle;
        }

        public static bool DB_OpenDatabase(IntPtr database, string path, IntPtr mainWindow)
        {
            DatabaseHandle handle;
            if (!databases.TryGetValue(database, out handle))
            {
                return Fail(1, 1, "Invalid database handle");
            }
            if (path != null && path.StartsWith("Server;"))
            {
                path = path.Substring("Server;".Length);
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return Fail(-1, -1, "Cannot open the database " + path);
            }
            // Handles open on the same file share one copy of it, so each sees the others'
            // changes; the file is read again once no handle has it open.
            string fullPath = Path.GetFullPath(path);
            HostDatabaseFile file = databases.Values.Select(d => d.file).FirstOrDefault(f => f != null && f.path == fullPath);
            if (file == null)
            {
                try
                {
                    file = HostDatabaseFile.Load(fullPath);
                }
                catch (Exception ex)
                {
                    return Fail(-1, -1, "Cannot read the database " + path + ": " + ex.Message);
                }
            }
            handle.file = file;
            lastOpened = file;
            return Ok();
        }

        public static bool DB_CloseDatabase(IntPtr database)
        {
            DatabaseHandle handle;
            if (!databases.TryGetValue(database, out handle))
            {
                return Fail(1, 1, "Invalid database handle");
            }
            handle.file = null;
            return Ok();
        }

        public static bool DB_ReleaseDatabase(IntPtr database)
        {
            if (!databases.Remove(database))
            {
                return Fail(1, 1, "Invalid database handle");
            }
            return Ok();
        }

        private static HostDatabaseFile OpenFile(IntPtr database)
        {
            DatabaseHandle handle;
            if (!databases.TryGetValue(database, out handle))
            {
                Fail(1, 1, "Invalid database handle");
                return null;
            }
            if (handle.file == null)
            {
                Fail(2, 1, "The database is not open");
                return null;
            }
            Ok();
            return handle.file;
        }

        public static Int32 DB_GetDatabaseUniqueID(IntPtr database)
        {
            HostDatabaseFile file = OpenFile(database);
            return (file != null) ? file.uniqueId : 0;
        }

        public static char DB_TSPrivateTextChar(IntPtr database)
        {
            HostDatabaseFile file = OpenFile(database);
            return (file != null) ? file.privateTextChar : '\0';
        }

        public static bool DB_TSTerminology(IntPtr database, Int32 termId, bool plural, byte[] buffer, Int32 size)
        {
            HostDatabaseFile file = OpenFile(database);
            if (file == null)
            {
                return false;
            }
            string[] term;
            string text = "";
            if (file.terminology.TryGetValue(termId, out term) && term.Length > 0)
            {
                text = (plural && term.Length > 1) ? term[1] : term[0];
            }
            WriteText(text, buffer, size);
            return true;
        }

        public static bool DB_TSTestSecurity(IntPtr database, Int32 tableId, Int32 rightId)
        {
            HostDatabaseFile file = OpenFile(database);
            bool allowed;
            return file != null && file.securityRights.TryGetValue(tableId + ":" + rightId, out allowed) && allowed;
        }

        /// <summary>
        /// The default path and the network databases are those of the last database opened.
        /// </summary>
        public static bool DB_TSDefaultDBPath(byte[] buffer, Int32 size)
        {
            WriteText((lastOpened != null) ? lastOpened.defaultPath : "", buffer, size);
            return Ok();
        }

        public static bool DB_GetNetworkDatabases(byte[] buffer, Int32 size)
        {
            WriteText((lastOpened != null) ? string.Join(",", lastOpened.networkDatabases) : "", buffer, size);
            return Ok();
        }

        // ---- tables ----

        public static IntPtr DB_GetTable(IntPtr database, UInt16 tableId)
        {
            return OpenTable(database, tableId, tableId == 80);
        }

        /// <summary>
        /// The abbreviation table as an editable table; DB_GetTable opens it read-only.
        /// </summary>
        public static IntPtr DB_TSAccessAbbrevTable(IntPtr database)
        {
            return OpenTable(database, 80, false);
        }

        private static IntPtr OpenTable(IntPtr database, int tableId, bool readOnly)
        {
            if (OpenFile(database) == null)
            {
                return IntPtr.Zero;
            }
            IntPtr handle = NewHandle();
            tables[handle] = new TableHandle() { database = databases[database], tableId = tableId, readOnly = readOnly };
            return handle;
        }

        public static bool DB_ReleaseTable(IntPtr table)
        {
            if (!tables.Remove(table))
            {
                return Fail(1, 1, "Invalid table handle");
            }
            return Ok();
        }

        private static TableHandle GetTable(IntPtr table)
        {
            TableHandle handle;
            if (!tables.TryGetValue(table, out handle))
            {
                Fail(1, 1, "Invalid table handle");
                return null;
            }
            if (handle.database.file == null)
            {
                Fail(2, 1, "The database is not open");
                return null;
            }
            Ok();
            return handle;
        }

        public static bool DB_AddFieldToView(IntPtr table, Int32 tableId, Int32 fieldId)
        {
            // Every field of a record can be read, so the view needs no bookkeeping.
            return GetTable(table) != null;
        }

        // ---- index and range ----

        /// <summary>
        /// Choosing an index clears the range; the range set next decides the order.
        /// </summary>
        public static void DB_SetIndex(IntPtr table, Int32 indexId)
        {
            TableHandle handle = GetTable(table);
            if (handle != null)
            {
                handle.rangeStart = null;
                handle.rangeEnd = null;
                MoveTo(handle, null, -1);
                handle.view = null;
            }
        }

        public static IntPtr DB_NewKeyLookupList(Int32 fieldId, byte[] data, Int32 size)
        {
            IntPtr handle = NewHandle();
            keyLists[handle] = new List<KeyField>() { NewKey(fieldId, data, size) };
            Ok();
            return handle;
        }

        public static void DB_AddToKeyLookupList(IntPtr keyList, Int32 fieldId, byte[] data, Int32 size)
        {
            List<KeyField> keys;
            if (!keyLists.TryGetValue(keyList, out keys))
            {
                Fail(1, 1, "Invalid key lookup list");
                return;
            }
            keys.Add(NewKey(fieldId, data, size));
            Ok();
        }

        private static KeyField NewKey(int fieldId, byte[] data, int size)
        {
            byte[] copy = new byte[Math.Min(size, data.Length)];
            Array.Copy(data, copy, copy.Length);
            return new KeyField() { fieldId = fieldId, data = copy };
        }

        public static void DB_DisposeKeyLookupList(IntPtr keyList)
        {
            // Handles are never reused, so disposing one twice does no harm.
            keyLists.Remove(keyList);
            Ok();
        }

        /// <summary>
        /// Limits the table to the records whose key, the fields named in the lists compared as
        /// numbers in list order, lies from the start key to the end key, and orders them by it.
        /// </summary>
        public static bool DB_SetRange(IntPtr table, IntPtr startKey, IntPtr endKey)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            List<KeyField> start;
            List<KeyField> end;
            if (!keyLists.TryGetValue(startKey, out start) || !keyLists.TryGetValue(endKey, out end))
            {
                return Fail(1, 1, "Invalid key lookup list");
            }
            SetRange(handle, start.ToList(), end.ToList());
            return true;
        }

        /// <summary>
        /// Limits the slip table to the slips of one classification (field 1001).
        /// </summary>
        public static bool DB_TSTransIndexAndRange(IntPtr table, Int32 indexId, byte classification)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            List<KeyField> key = new List<KeyField>() { new KeyField() { fieldId = 1001, data = new byte[] { classification } } };
            SetRange(handle, key, key);
            return true;
        }

        private static void SetRange(TableHandle handle, List<KeyField> start, List<KeyField> end)
        {
            handle.rangeStart = start;
            handle.rangeEnd = end;
            handle.view = null;
            MoveTo(handle, null, -1);
        }

        /// <summary>
        /// A key value: its first size bytes as a little-endian unsigned number.
        /// </summary>
        private static long KeyNumber(byte[] bytes, int size)
        {
            long value = 0;
            for (int i = Math.Min(size, 8) - 1; i >= 0; i--)
            {
                value = (value << 8) | ((i < bytes.Length) ? bytes[i] : (byte)0);
            }
            return value;
        }

        private static long KeyValue(TableHandle handle, HostRecord record, KeyField key)
        {
            return KeyNumber(FieldBytes(record, handle.tableId, key.fieldId), key.data.Length);
        }

        private static int CompareToKey(TableHandle handle, HostRecord record, List<KeyField> keys)
        {
            foreach (KeyField key in keys)
            {
                int result = KeyValue(handle, record, key).CompareTo(KeyNumber(key.data, key.data.Length));
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// The records the cursor walks: all of them in stored order, or those in the range in key
        /// order.
        /// </summary>
        private static List<HostRecord> View(TableHandle handle)
        {
            HostTable records = handle.Records;
            if (handle.view == null || handle.viewVersion != records.version)
            {
                if (handle.rangeStart == null)
                {
                    handle.view = records.records;
                }
                else
                {
                    List<HostRecord> view = records.records
                        .Where(r => CompareToKey(handle, r, handle.rangeStart) >= 0 && CompareToKey(handle, r, handle.rangeEnd) <= 0)
                        .ToList();
                    view.Sort((a, b) =>
                    {
                        foreach (KeyField key in handle.rangeStart)
                        {
                            int result = KeyValue(handle, a, key).CompareTo(KeyValue(handle, b, key));
                            if (result != 0)
                            {
                                return result;
                            }
                        }
                        return a.id.CompareTo(b.id);
                    });
                    handle.view = view;
                }
                handle.viewVersion = records.version;
            }
            return handle.view;
        }

        // ---- navigation ----

        private static void MoveTo(TableHandle handle, HostRecord record, int position)
        {
            handle.current = record;
            handle.isNew = false;
            handle.position = position;
            handle.changes.Clear();
        }

        private static void LockFor(TableHandle handle, Int32 loadAction)
        {
            // Load actions: 1 load, 2 lock and load, 3 lock only.
            if (handle.current != null && (loadAction == 2 || loadAction == 3))
            {
                handle.current.locked = true;
            }
        }

        public static Int32 DB_GetNumRecords(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            return (handle != null) ? View(handle).Count : 0;
        }

        public static bool DB_BeforeFirst(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            MoveTo(handle, null, -1);
            return true;
        }

        public static Int32 DB_First(IntPtr table, Int32 loadAction)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return 0;
            }
            MoveTo(handle, null, -1);
            return DB_Next(table, loadAction);
        }

        /// <summary>
        /// Moves to the next record of the view: 1 when there is one, 0 at the end.
        /// </summary>
        public static Int32 DB_Next(IntPtr table, Int32 loadAction)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return 0;
            }
            List<HostRecord> view = View(handle);
            int position = handle.position;
            if (handle.current != null && !handle.isNew && !(position >= 0 && position < view.Count && view[position] == handle.current))
            {
                int found = view.IndexOf(handle.current);
                if (found >= 0)
                {
                    position = found;
                }
            }
            position = Math.Max(position + 1, 0);
            if (position >= view.Count)
            {
                MoveTo(handle, null, view.Count);
                return 0;
            }
            MoveTo(handle, view[position], position);
            LockFor(handle, loadAction);
            return 1;
        }

        public static bool DB_GotoRecordID(IntPtr table, Int32 recordId, Int32 loadAction)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            HostRecord record;
            if (!handle.Records.byId.TryGetValue(recordId, out record))
            {
                MoveTo(handle, null, -1);
                return Fail(3, 2, "Record " + recordId + " not found");
            }
            MoveTo(handle, record, View(handle).IndexOf(record));
            LockFor(handle, loadAction);
            return true;
        }

        public static Int32 DB_GetRecordID(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return 0;
            }
            if (handle.current == null)
            {
                Fail(3, 1, "No current record");
                return 0;
            }
            return handle.current.id;
        }

        /// <summary>
        /// The position of the current record in the view, counted from 1.
        /// </summary>
        public static Int32 DB_GetPosition(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            if (handle == null || handle.current == null || handle.isNew)
            {
                return 0;
            }
            return View(handle).IndexOf(handle.current) + 1;
        }

        public static bool DB_SetPosition(IntPtr table, Int32 position, Int32 loadAction)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            List<HostRecord> view = View(handle);
            if (position < 1 || position > view.Count)
            {
                MoveTo(handle, null, -1);
                return Fail(3, 2, "No record at position " + position);
            }
            MoveTo(handle, view[position - 1], position - 1);
            LockFor(handle, loadAction);
            return true;
        }

        // ---- records ----

        public static bool DB_LockRecord(IntPtr table, bool hasChanged)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.current == null)
            {
                return Fail(3, 1, "No current record");
            }
            handle.current.locked = true;
            return true;
        }

        public static bool DB_UnlockRecord(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.current == null)
            {
                return Fail(3, 1, "No current record");
            }
            handle.current.locked = false;
            return true;
        }

        public static bool DB_IsLockedRecord(IntPtr table, bool hasChanged)
        {
            TableHandle handle = GetTable(table);
            return handle != null && handle.current != null && handle.current.locked;
        }

        public static bool DB_NewRecord(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.readOnly)
            {
                return Fail(3, 4, "The table is read-only");
            }
            MoveTo(handle, new HostRecord(), handle.position);
            handle.isNew = true;
            if (handle.tableId == 45)
            {
                // A new reference starts active.
                handle.changes[HostDatabaseFile.FieldKey(45, 1004)] = new byte[] { 1 };
            }
            return true;
        }

        /// <summary>
        /// Writes the pending field changes. A new record gets the RECID written into its field 1,
        /// or the next free one. Every save adds one to EDITCOUNT and writes the file.
        /// </summary>
        public static bool DB_SaveRecord(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.current == null)
            {
                return Fail(3, 1, "No current record");
            }
            if (handle.readOnly)
            {
                return Fail(3, 4, "The table is read-only");
            }
            HostTable records = handle.Records;
            HostRecord record = handle.current;
            if (handle.isNew)
            {
                if (HostDatabaseFile.IsJoinedTable(handle.tableId))
                {
                    return Fail(3, 5, "Table " + handle.tableId + " records are created with their name record");
                }
                byte[] idBytes;
                int id = handle.changes.TryGetValue(HostDatabaseFile.FieldKey(handle.tableId, 1), out idBytes)
                    ? HostDatabaseFile.ToInt(idBytes) : 0;
                if (id <= 0)
                {
                    id = records.nextRecordId;
                }
                else if (records.byId.ContainsKey(id))
                {
                    return Fail(3, 3, "Record id " + id + " is in use");
                }
                record.id = id;
            }
            foreach (var change in handle.changes)
            {
                int fieldId = (int)(change.Key & 0xFFFF);
                if (fieldId != 1 && fieldId != 2)
                {
                    record.fields[change.Key] = change.Value;
                }
            }
            record.editCount++;
            if (handle.isNew)
            {
                records.Add(record);
            }
            else
            {
                records.version++;
            }
            MoveTo(handle, record, View(handle).IndexOf(record));
            handle.database.file.Save();
            return true;
        }

        public static bool DB_DeleteRecord(IntPtr table)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.current == null || handle.isNew)
            {
                return Fail(3, 1, "No current record");
            }
            if (handle.readOnly)
            {
                return Fail(3, 4, "The table is read-only");
            }
            if (HostDatabaseFile.IsJoinedTable(handle.tableId))
            {
                return Fail(3, 5, "Table " + handle.tableId + " records are deleted with their name record");
            }
            int position = View(handle).IndexOf(handle.current);
            handle.Records.Remove(handle.current);
            // The next DB_Next moves to the record that followed the deleted one.
            MoveTo(handle, null, position - 1);
            handle.database.file.Save();
            return true;
        }

        private static byte[] FieldBytes(HostRecord record, int tableId, int fieldId)
        {
            byte[] bytes;
            if (fieldId == 1)
            {
                return BitConverter.GetBytes(record.id);
            }
            if (fieldId == 2)
            {
                return BitConverter.GetBytes(record.editCount);
            }
            return record.fields.TryGetValue(HostDatabaseFile.FieldKey(tableId, fieldId), out bytes) ? bytes : new byte[0];
        }

        /// <summary>
        /// Copies the field's stored bytes into the buffer; the rest of the buffer, and every byte
        /// of a field never set, reads as zero.
        /// </summary>
        public static bool DB_GetField(IntPtr table, Int32 tableId, Int32 fieldId, byte[] buffer, Int32 size)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.current == null)
            {
                return Fail(3, 1, "No current record");
            }
            // Changes not saved yet read back as written; a RECID written to an existing record
            // does not change it.
            byte[] bytes = null;
            bool pending = (fieldId != 1 || handle.isNew) && fieldId != 2
                && handle.changes.TryGetValue(HostDatabaseFile.FieldKey(tableId, fieldId), out bytes);
            if (!pending)
            {
                bytes = FieldBytes(handle.current, tableId, fieldId);
            }
            size = Math.Min(size, buffer.Length);
            Array.Clear(buffer, 0, size);
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, size));
            return true;
        }

        public static bool DB_SetField(IntPtr table, Int32 tableId, Int32 fieldId, byte[] buffer, Int32 size)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.current == null)
            {
                return Fail(3, 1, "No current record");
            }
            byte[] bytes = new byte[Math.Min(size, buffer.Length)];
            Array.Copy(buffer, bytes, bytes.Length);
            handle.changes[HostDatabaseFile.FieldKey(tableId, fieldId)] = bytes;
            return true;
        }

        /// <summary>
        /// Sets nickname 1, the name type the table stands for (users 0, clients 1, time
        /// activities 3, expenses 4) and the open classification on the current name record.
        /// </summary>
        public static bool DB_TSApplyNameDefaults(IntPtr table, string nickName1)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (!HostDatabaseFile.IsNameTable(handle.tableId))
            {
                return Fail(3, 6, "Table " + handle.tableId + " is not a name table");
            }
            if (handle.current == null)
            {
                return Fail(3, 1, "No current record");
            }
            int[] nameTypes = { -1, 0, 1, 3, 3, 4 };
            int nameType = nameTypes[handle.tableId - 20];
            if (nameType >= 0)
            {
                handle.changes[HostDatabaseFile.FieldKey(20, 100)] = new byte[] { (byte)nameType };
            }
            handle.changes[HostDatabaseFile.FieldKey(20, 104)] = new byte[] { 1 };
            if (nickName1 != null)
            {
                handle.changes[HostDatabaseFile.FieldKey(20, 101)] = Encoding.Default.GetBytes(nickName1 + "\0");
            }
            return true;
        }

        /// <summary>
        /// Records which slip fields the caller set itself (the cSlpDflt* flags) in the slip's
        /// defaults field, 2024.
        /// </summary>
        public static bool DB_TSApplySlipDefaults(IntPtr table, Int32 flags)
        {
            TableHandle handle = GetTable(table);
            if (handle == null)
            {
                return false;
            }
            if (handle.tableId != 60)
            {
                return Fail(3, 6, "Table " + handle.tableId + " is not the slip table");
            }
            if (handle.current == null)
            {
                return Fail(3, 1, "No current record");
            }
            handle.changes[HostDatabaseFile.FieldKey(60, 2024)] = BitConverter.GetBytes(flags);
            return true;
        }
    }
}
