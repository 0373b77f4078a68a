/*
 * Supplies the bookkeeping that every synced record carries (local RECID, edit count, online id,
 * delete and request flags, dates) and the generic insert and update of those columns into a named
 * sync table. Subclasses pass in their table name. The SQL is assembled as text, with every value,
 * numbers included, placed in single quotes.
 */
using System;
using lorneDex.DataSync;

namespace lorneDex.DataModel
{
    public class BaseDataClass
    {
        public Boolean newRecord = false;

        public Int64 RECID { get; set; }
        public int EDITCOUNT { get; set; }
        public string onlineId { get; set; }
        public Boolean deleted { get; set; }
        public Boolean remoteDeleted { get; set; }
        public string addRecordId { get; set; }
        public Boolean onlineIdRequested { get; set; } 
        public DateTime createDate { get; set; }
        public DateTime timestamp { get; set; }

        /// <summary>
        /// Doubles each single quote so the text fits inside a '...' literal, so O'Neil becomes
        /// O''Neil; null yields an empty string.
        /// </summary>
        protected static string SqlEscape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
 
        public void InsertIntoSyncDatabase(string tableName)
        {
            // Stores the empty string back on the object, so addRecordId is non-null after any
            // insert.
            if (addRecordId == null)
            {
                addRecordId = "";
            }

            String sqlinsert =
                "INSERT INTO " + tableName + " (RECID, EDITCOUNT, onlineId, ADDRECORDID) VALUES ('" + RECID + "','" + EDITCOUNT + "','" + SqlEscape(onlineId) + "','" +
                SqlEscape(addRecordId) + "')";

            try
            {
                DataSyncManager.Instance.ExecuteSqlOnSyncDatabase(sqlinsert);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Finds the row by RECID, so RECID is rewritten with its own value; if no row has this
        /// RECID, the update changes nothing.
        /// </summary>
        public void UpdateSyncDatabaseByRecId(string tableName)
        {
            String sqlupdate =
                "UPDATE " + tableName + " SET RECID = '" + RECID + "', EDITCOUNT = '" + EDITCOUNT + "', onlineId = '" + SqlEscape(onlineId) + "', ADDRECORDID = '" +
                SqlEscape(addRecordId) + "' WHERE RECID = '" + RECID + "'";

            try
            {
                DataSyncManager.Instance.ExecuteSqlOnSyncDatabase(sqlupdate);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }

    public class BaseOnlineContainerClass
    {
        public string created_at { get; set; }
        public string id { get; set; }
        public Boolean is_deleted { get; set; }
        public string db_id { get; set; }
        public string modified_at { get; set; }
    }

    public class OnlineDeleteClass
    {
        public string db_id { get; set; }
        public string id { get; set; }
    }
}
