// Stand-in for the host's database files (read through TSDBAP32.DLL): one database held in memory,
// loaded from and written back to a JSON file that a person can read and edit.
//
// File format:
//   uniqueId, apiVersion, privateTextChar, defaultPath, networkDatabases: the values the API reports.
//   terminology: term id -> [singular, plural].  securityRights: "tableId:rightId" -> true/false.
//   tables: table id -> { nextRecordId, records: [ { RECID, EDITCOUNT, fields... } ] }.
// A field is named by its id ("101") when it belongs to the record's own table, or by
// "tableId:fieldId" ("29:100") when it belongs to a joined table. The name tables 20 to 25 keep
// their records under "20", and their joined tables (26 to 31, 35, 41 to 44, 46) are fields of
// those records. Text fields are strings, money and three-decimal fields are decimal numbers,
// dates are "yyyy-MM-dd", everything else (ids, bytes, booleans, seconds) is a whole number.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TSAPIDatabase
{
    internal class HostRecord
    {
        public int id;
        public int editCount;
        public bool locked;
        public Dictionary<long, byte[]> fields = new Dictionary<long, byte[]>();
    }

    internal class HostTable
    {
        public int tableId;
        public int nextRecordId = 1;
        // Changes whenever a record is added, saved or deleted, so cached views are rebuilt.
        public int version;
        public List<HostRecord> records = new List<HostRecord>();
        public Dictionary<int, HostRecord> byId = new Dictionary<int, HostRecord>();

        public void Add(HostRecord record)
        {
            records.Add(record);
            byId[record.id] = record;
            nextRecordId = Math.Max(nextRecordId, record.id + 1);
            version++;
        }

        public void Remove(HostRecord record)
        {
            records.Remove(record);
            byId.Remove(record.id);
            version++;
        }
    }

    internal class HostDatabaseFile
    {
        private const int kindNumber = 0;
        private const int kindText = 1;
        private const int kindMoney = 2;
        private const int kindFP3 = 3;
        private const int kindDate = 4;

        private static readonly DateTime dayZero = new DateTime(1900, 1, 1).AddDays(-2);
        private static Dictionary<long, int> kinds;

        public string path;
        public int uniqueId;
        public int apiVersion = 110;
        public char privateTextChar = '~';
        public string defaultPath = "";
        public List<string> networkDatabases = new List<string>();
        public Dictionary<int, string[]> terminology = new Dictionary<int, string[]>();
        public Dictionary<string, bool> securityRights = new Dictionary<string, bool>();
        public Dictionary<int, HostTable> tables = new Dictionary<int, HostTable>();

        public static bool IsNameTable(int tableId)
        {
            return tableId >= 20 && tableId <= 25;
        }

        public static bool IsJoinedTable(int tableId)
        {
            return (tableId >= 26 && tableId <= 31) || tableId == 35 || (tableId >= 41 && tableId <= 44) || tableId == 46;
        }

        /// <summary>
        /// The table whose records a table id reads: the name tables and their joined tables all
        /// read the name records.
        /// </summary>
        public HostTable GetTable(int tableId)
        {
            if (IsNameTable(tableId) || IsJoinedTable(tableId))
            {
                tableId = 20;
            }
            HostTable table;
            if (!tables.TryGetValue(tableId, out table))
            {
                table = new HostTable() { tableId = tableId };
                tables[tableId] = table;
            }
            return table;
        }

        /// <summary>
        /// The key a field is stored under. The name tables share their fields, and so do the
        /// user, client and activity rate level tables.
        /// </summary>
        public static long FieldKey(int tableId, int fieldId)
        {
            if (IsNameTable(tableId))
            {
                tableId = 20;
            }
            else if (tableId >= 42 && tableId <= 44)
            {
                tableId = 41;
            }
            return ((long)tableId << 16) | (uint)fieldId;
        }

        public static int ToInt(byte[] bytes)
        {
            byte[] four = new byte[4];
            Array.Copy(bytes, four, Math.Min(4, bytes.Length));
            return BitConverter.ToInt32(four, 0);
        }

        public static int DaySerial(DateTime date)
        {
            return (date.Date - dayZero).Days;
        }

        private static int Kind(long key)
        {
            if (kinds == null)
            {
                kinds = new Dictionary<long, int>();
                SetKind(kindText, 20, 101, 102, 103);
                SetKind(kindText, 29, 100, 104);
                SetKind(kindText, 30, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 150, 322);
                SetKind(kindText, 31, 105, 114);
                SetKind(kindText, 45, 1002, 1003);
                SetKind(kindText, 60, 1014, 2025);
                SetKind(kindText, 62, 102);
                SetKind(kindText, 80, 10, 11, 12);
                SetKind(kindText, 84, 102);
                for (int rate = 10001; rate <= 10020; rate++)
                {
                    SetKind(kindMoney, 41, rate);
                }
                SetKind(kindMoney, 31, 110);
                SetKind(kindMoney, 60, 1013, 2010, 2016);
                SetKind(kindFP3, 31, 109);
                SetKind(kindFP3, 60, 2009);
                SetKind(kindDate, 60, 1003, 1010, 2004);
            }
            int kind;
            return kinds.TryGetValue(key, out kind) ? kind : kindNumber;
        }

        private static void SetKind(int kind, int tableId, params int[] fieldIds)
        {
            foreach (int fieldId in fieldIds)
            {
                kinds[FieldKey(tableId, fieldId)] = kind;
            }
        }

        private static byte[] FromJson(long key, JToken value)
        {
            int kind = Kind(key);
            if (kind == kindText || (kind == kindNumber && value.Type == JTokenType.String))
            {
                return Encoding.Default.GetBytes((string)value + "\0");
            }
            if (kind == kindMoney || kind == kindFP3)
            {
                decimal scale = (kind == kindMoney) ? 10000m : 1000m;
                return BitConverter.GetBytes((int)Math.Round((decimal)value * scale));
            }
            if (kind == kindDate)
            {
                DateTime date = DateTime.ParseExact((string)value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                return BitConverter.GetBytes(DaySerial(date));
            }
            if (value.Type == JTokenType.Boolean)
            {
                return new byte[] { (byte)((bool)value ? 1 : 0) };
            }
            return BitConverter.GetBytes((int)value);
        }

        private static JToken ToJson(long key, byte[] bytes)
        {
            switch (Kind(key))
            {
                case kindText:
                    return Encoding.Default.GetString(bytes).Split('\0')[0];
                case kindMoney:
                    return ToInt(bytes) / 10000m;
                case kindFP3:
                    return ToInt(bytes) / 1000m;
                case kindDate:
                    return dayZero.AddDays(ToInt(bytes)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                default:
                    if (bytes.Length > 4)
                    {
                        return Encoding.Default.GetString(bytes).Split('\0')[0];
                    }
                    return ToInt(bytes);
            }
        }

        public static HostDatabaseFile Load(string path)
        {
            JObject root = JObject.Parse(File.ReadAllText(path));
            HostDatabaseFile database = new HostDatabaseFile() { path = path };
            database.uniqueId = (int?)root["uniqueId"] ?? 0;
            database.apiVersion = (int?)root["apiVersion"] ?? 110;
            string privateText = (string)root["privateTextChar"];
            if (!string.IsNullOrEmpty(privateText))
            {
                database.privateTextChar = privateText[0];
            }
            database.defaultPath = (string)root["defaultPath"] ?? "";
            if (root["networkDatabases"] != null)
            {
                database.networkDatabases = root["networkDatabases"].Values<string>().ToList();
            }
            if (root["terminology"] is JObject terms)
            {
                foreach (JProperty term in terms.Properties())
                {
                    database.terminology[int.Parse(term.Name)] = term.Value.Values<string>().ToArray();
                }
            }
            if (root["securityRights"] is JObject rights)
            {
                foreach (JProperty right in rights.Properties())
                {
                    database.securityRights[right.Name] = (bool)right.Value;
                }
            }
            if (root["tables"] is JObject tables)
            {
                foreach (JProperty tableProperty in tables.Properties())
                {
                    HostTable table = database.GetTable(int.Parse(tableProperty.Name));
                    foreach (JObject recordObject in tableProperty.Value["records"] ?? new JArray())
                    {
                        HostRecord record = new HostRecord();
                        foreach (JProperty field in recordObject.Properties())
                        {
                            if (field.Name == "RECID")
                            {
                                record.id = (int)field.Value;
                            }
                            else if (field.Name == "EDITCOUNT")
                            {
                                record.editCount = (int)field.Value;
                            }
                            else
                            {
                                string[] parts = field.Name.Split(':');
                                long key = (parts.Length == 2)
                                    ? FieldKey(int.Parse(parts[0]), int.Parse(parts[1]))
                                    : FieldKey(table.tableId, int.Parse(parts[0]));
                                record.fields[key] = FromJson(key, field.Value);
                            }
                        }
                        table.Add(record);
                    }
                    table.nextRecordId = Math.Max(table.nextRecordId, (int?)tableProperty.Value["nextRecordId"] ?? 1);
                }
            }
            return database;
        }

        public void Save()
        {
            JObject terms = new JObject();
            foreach (var term in terminology.OrderBy(t => t.Key))
            {
                terms[term.Key.ToString()] = new JArray(term.Value);
            }
            JObject rights = new JObject();
            foreach (var right in securityRights)
            {
                rights[right.Key] = right.Value;
            }
            JObject tableObjects = new JObject();
            foreach (HostTable table in tables.Values.OrderBy(t => t.tableId))
            {
                JArray records = new JArray();
                foreach (HostRecord record in table.records)
                {
                    JObject recordObject = new JObject();
                    recordObject["RECID"] = record.id;
                    recordObject["EDITCOUNT"] = record.editCount;
                    foreach (var field in record.fields.OrderBy(f => f.Key))
                    {
                        int fieldTable = (int)(field.Key >> 16);
                        int fieldId = (int)(field.Key & 0xFFFF);
                        string name = (fieldTable == table.tableId) ? fieldId.ToString() : fieldTable + ":" + fieldId;
                        recordObject[name] = ToJson(field.Key, field.Value);
                    }
                    records.Add(recordObject);
                }
                tableObjects[table.tableId.ToString()] = new JObject(
                    new JProperty("nextRecordId", table.nextRecordId),
                    new JProperty("records", records));
            }
            JObject root = new JObject(
                new JProperty("uniqueId", uniqueId),
                new JProperty("apiVersion", apiVersion),
                new JProperty("privateTextChar", privateTextChar.ToString()),
                new JProperty("defaultPath", defaultPath),
                new JProperty("networkDatabases", new JArray(networkDatabases)),
                new JProperty("terminology", terms),
                new JProperty("securityRights", rights),
                new JProperty("tables", tableObjects));
            File.WriteAllText(path, root.ToString(Formatting.Indented));
        }
    }
}
