/*
 * Holds one abbreviation record and writes it to the local sync database using SQL built as text,
 * along with the wrapper shapes that carry abbreviations online, for online deletes and in a file.
 * Text values have their quotes doubled before they go inside single-quoted literals. Any database
 * error comes back as a new Exception that carries only the original message.
 */
using System;
using System.Collections.Generic;
using lorneDex.DataSync;

namespace lorneDex.DataModel
{
    public class AbbreviationDataClass : BaseDataClass
    {
        public string TOKEN { get; set; }
        public string DESC { get; set; }
        public string customerId { get; set; }

        /// <summary>
        /// Doubles the ' quotes in DESC for its single-quoted literal, and throws if DESC is null.
        /// </summary>
        private string SQLDesc() { return DESC.Replace("'", "''"); }
        /// <summary>
        /// Inserts RECID, TOKEN, DESC and ONLINEID only; EDITCOUNT and customerId are not written,
        /// and a null TOKEN or onlineId becomes an empty literal.
        /// </summary>
        public void InsertIntoSyncDatabase()
        {
            String sqlinsert =
                "INSERT INTO ABBREVIATION (RECID, TOKEN, DESC, ONLINEID) VALUES ('" + RECID + "','" + SqlEscape(TOKEN) + "','" + SQLDesc() + "','" + SqlEscape(onlineId) + "')";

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
        /// Matches the row by the current TOKEN, which is also the value written back, so this
        /// method can change the other columns of an existing token but cannot rename one; if no
        /// row has this token, nothing changes.
        /// </summary>
        public void UpdateSyncDatabaseByToken()
        {
            String sqlupdate =
                "UPDATE ABBREVIATION SET TOKEN = '" + SqlEscape(TOKEN) + "', DESC = '" + SQLDesc() + "', onlineId = '" + SqlEscape(onlineId) + "', RECID = '" + RECID + "', EDITCOUNT = '" + EDITCOUNT + "' WHERE TOKEN = '" + SqlEscape(TOKEN) + "'";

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

    public class AbbreviationOnlineContainerClass: BaseOnlineContainerClass
    {
        public DataModel.AbbreviationDataClass record_data { get; set; }
    }

    public class OnlineAbbreviationDeleteClass
    {
        public List<OnlineDeleteClass> abbreviations { get; set; }
    }

    public class OnlineAbbreviationsClass
    {
       public List<DataModel.AbbreviationOnlineContainerClass> abbreviations { get; set; }
    }

    public class FileAbbreviationClass
    {
        public List<DataModel.AbbreviationDataClass> ABBREV { get; set; }
    }
}
