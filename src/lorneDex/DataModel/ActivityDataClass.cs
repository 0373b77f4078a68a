/*
 * Defines an activity record whose sync-table writes go to the ACTIVITY table through the shared
 * base methods, plus the wrappers for online, delete and file payloads.
 */
using System.Collections.Generic;

namespace lorneDex.DataModel
{
    public class ActivityDataClass: NameBaseDataClass
    {
        public string DEFDSC { get; set; }
        public string DEFBS { get; set; }
        public string DEFHOLD { get; set; }
        public string DEFTIME { get; set; }
        public string ISEXP { get; set; }
        public string RATETYPE { get; set; }
        public string DEFQTY { get; set; }
        public string DEFPRICE { get; set; }

        /// <summary>
        /// Only the base bookkeeping columns reach the table; the DEF* values, ISEXP and RATETYPE
        /// are not part of the SQL.
        /// </summary>
        public void InsertIntoSyncDatabase()
        {
            InsertIntoSyncDatabase("ACTIVITY");
        }


        public void UpdateSyncDatabaseByRecId()
        {
            UpdateSyncDatabaseByRecId("ACTIVITY");
        }
    }

    public class ActivityOnlineContainerClass: BaseOnlineContainerClass
    {
        public DataModel.ActivityDataClass record_data { get; set; }
    }

    /// <summary>
    /// Pairs of db_id and id that name activities deleted online.
    /// </summary>
    public class OnlineActivityDeleteClass
    {
        public List<OnlineDeleteClass> activities { get; set; }
    }

    public class OnlineActivitiesClass
    {
       public List<DataModel.ActivityOnlineContainerClass> activities { get; set; }
    }

    public class FileActivityClass
    {
        public List<DataModel.ActivityDataClass> ACTIVITIES { get; set; }
    }
}
