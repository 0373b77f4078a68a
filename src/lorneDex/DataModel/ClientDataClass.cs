/*
 * Defines a client record (company, address lines, phones, email, billing defaults and rate rules)
 * whose sync-table writes go to the CLIENT table through the base methods, plus the wrappers for
 * online, delete and file payloads.
 */
using System;
using System.Collections.Generic;
using lorneDex.TimeslipsAPI;

namespace lorneDex.DataModel
{
    public class ClientDataClass: NameBaseDataClass
    {
        public string COMPNAME { get; set; }
        public string ADD1 { get; set; }
        public string ADD2 { get; set; }
        public string ADD3 { get; set; }
        public string ADD4 { get; set; }
        public string CITY { get; set; }
        public string STATE { get; set; }
        public string ZIP { get; set; }
        public string PHONE1 { get; set; }
        public string PHONE2 { get; set; }
        public string PHONE3 { get; set; }
        public string PHONE4 { get; set; }
        public string EMAIL { get; set; }
        public string TEMPLATEID { get; set; }
        public string REFDEF { get; set; }
        public string REFRQ { get; set; }
        public string DEFRATESRC { get; set; }
        public string DEFRATELVL { get; set; }
        /// <summary>
        /// Rate exceptions for this client; this list is not written by the sync-table SQL below.
        /// </summary>
        public List<RateExceptionClass> RATERULES { get; set; }
        public string DEFNOCHARGE { get; set; }
        public Boolean Overhead { get; set; }
	

        /// <summary>
        /// Writes only the base columns (RECID, EDITCOUNT, onlineId, ADDRECORDID); the contact and
        /// billing fields stay in the object.
        /// </summary>
        public void InsertIntoSyncDatabase()
        {
            InsertIntoSyncDatabase("CLIENT");
        }


        public void UpdateSyncDatabaseByRecId()
        {
            UpdateSyncDatabaseByRecId("CLIENT");
        }

    }

    public class ClientOnlineContainerClass: BaseOnlineContainerClass
    {
        public DataModel.ClientDataClass record_data { get; set; }
    }

    public class OnlineClientDeleteClass
    {
        public List<OnlineDeleteClass> clients { get; set; }
    }

    /// <summary>
    /// Online list of clients, each wrapped with its envelope fields and its record_data.
    /// </summary>
    public class OnlineClientsClass
    {
       public List<DataModel.ClientOnlineContainerClass> clients { get; set; }
    }
    
    public class FileClientClass
    {
        public List<DataModel.ClientDataClass> CLIENTS { get; set; }
    }
}
