/*
 * Plain data classes describe customers, database info and settings, references, slips and users,
 * each with a container type that wraps the record under record_data and a list type for batches
 * and deletions. The FileXxx classes group the same records under upper-case list names for
 * whole-database or per-table loads. Slip and user records write their own sync-tracking row into
 * the SLIP or USER table through DataSyncManager.Instance.ExecuteSqlOnSyncDatabase, using SQL text
 * built by concatenation. Info and reference records pass a table name ("INFO", "REFERENCE") to
 * inherited methods of the same name. The Sync* classes mirror sync-table columns, and the enums
 * list customer states, slip states and database kinds.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using System.Net.Json;

using Amazon;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;

using Newtonsoft.Json;
using RestSharp;
using QRCoder;

using System.Windows.Forms;


using System.Security.Cryptography;

using lorneDex.DataSync;

namespace lorneDex {
    namespace DataModel {

        /// <summary>
        /// Online account record; devices and settings may be null, and devicesString checks
        /// devices before use.
        /// </summary>
        public class CustomerDataClass {
            public string onlineId { get; set; }
            public string tsDatabaseId { get; set; }
            public bool deleted { get; set; }
            public bool admin { get; set; }
            public bool dynamicLicensing { get; set; }
            public CustomerSecurityClass security { get; set; }
            public List<DeviceDataClass> devices { get; set; }
            public SettingsDataClass settings { get; set; }
            /// <summary>
            /// Joins each device's OS, with its appVer in parentheses when present, into one
            /// comma-separated string. For example, devices ("iOS", "2.1") and ("Android", null)
            /// give "iOS (2.1), Android". A null or empty devices list gives "".
            /// </summary>
            public string devicesString() {
                string details = "";

                if (devices != null) {
                    foreach (DeviceDataClass device in devices) {
                        // The separator goes in only once something has been written, so there is
                        // no leading ", ".
                        if (details.Length > 0) {
                            details += ", ";
                        }
                        details += device.OS;
                        if (device.appVer != null) {
                            details += " (" + device.appVer + ")";
                        }
                    }
                }

                return details;
            }
        } // Customer

        /// <summary>
        /// Wraps a customer record for online transfer, together with the account email kept
        /// outside record_data.
        /// </summary>
        public class CustomerOnlineContainerClass : BaseOnlineContainerClass {
            public CustomerDataClass record_data { get; set; }
            public string email { get; set; }
        } // CustomerOnlineContainerClass

        public class OnlineCustomerDeleteClass {
            public List<OnlineDeleteClass> customers { get; set; }
        }

        public class OnlineCustomersClass {
            public List<CustomerOnlineContainerClass> customer { get; set; }
        } // OnlineCustomersContainerClass


        /// <summary>
        /// Whole-database layout: one general info block plus a list per record kind, under
        /// upper-case names.
        /// </summary>
        public class FileDatabaseClass {
            public InfoDataClass GENERAL { get; set; }
            public List<UserDataClass> USERS { get; set; }
            public List<ClientDataClass> CLIENTS { get; set; }
            public List<ReferenceDataClass> REFERENCES { get; set; }
            public List<ActivityDataClass> ACTIVITIES { get; set; }
            public List<AbbreviationDataClass> ABBREV { get; set; }
        } // FileDatabaseClass

        public class LegacyMsgClass {
            public string MSG { get; set; }
        }

        public class LegacyMsgsClass {
            public LegacyMsgClass MSGS { get; set; }
            public string Filler { get; set; }
        }

        /// <summary>
        /// General database record: SEC_* and TRM_* values sit beside the flat settings fields that
        /// setSettings and getSettings copy to and from a SettingsDataClass.
        /// </summary>
        public class InfoDataClass : BaseDataClass {
            public string DBID { get; set; }
            public string SEC_HIDESLIPS { get; set; }
            public string SEC_RATE { get; set; }
            public string SEC_RATESET { get; set; }
            public int SEC_LEVEL { get; set; }
            public int SEC_TIMEOUT { get; set; }
            public bool ADDEDITCLIENTS { get; set; }
            public string TRM_USER { get; set; }
            public string TRM_USERS { get; set; }
            public string TRM_CLIENT { get; set; }
            public string TRM_CLIENTS { get; set; }
            public string TRM_TIME { get; set; }
            public string TRM_TIMES { get; set; }
            public string TRM_EXPENSE { get; set; }
            public string TRM_EXPENSES { get; set; }
            public string TRM_ACT { get; set; }
            public string TRM_ACTS { get; set; }
            public string TRM_REF { get; set; }
            public string TRM_REFS { get; set; }
            public string TRM_PHONE1 { get; set; }
            public string TRM_PHONE2 { get; set; }
            public string TRM_PHONE3 { get; set; }
            public string TRM_PHONE4 { get; set; }
            public string TRM_ADD5 { get; set; }
            public string TRM_SLPCUST { get; set; }
            public string PTI { get; set; }
            public string CFILTERS { get; set; }
            public bool EDIT_APPROVED { get; set; }

            public int timeIncrement { get; set; }
            public bool decimalTime { get; set; }
            public bool multipleTimer { get; set; }
            public bool useTimer { get; set; }
            public bool userNN2 { get; set; }
            public bool clientNN2 { get; set; }
            public bool refNN2 { get; set; }
            public bool actNN2 { get; set; }
            public bool nn2Instead { get; set; }
            public string appVer { get; set; }
            public bool onlyAfter { get; set; }
            public DateTime onlyAfterDate { get; set; }

            /// <summary>
            /// Copies nine settings fields into this record; appVer, onlyAfter and onlyAfterDate
            /// are left unchanged. A null settings argument throws a NullReferenceException on the
            /// first read.
            /// </summary>
            public void setSettings(SettingsDataClass settings) {
                timeIncrement = settings.timeIncrement;
                decimalTime = settings.decimalTime;
                multipleTimer = settings.multipleTimer;
                useTimer = settings.useTimer;
                userNN2 = settings.userNN2;
                clientNN2 = settings.clientNN2;
                refNN2 = settings.refNN2;
                actNN2 = settings.actNN2;
                nn2Instead = settings.nn2Instead;
            }
            /// <summary>
            /// Builds a new SettingsDataClass from the same nine fields on every call, so changing
            /// the result doesn't change this record until setSettings is called with it.
            /// </summary>
            public SettingsDataClass getSettings() {
                SettingsDataClass settings = new SettingsDataClass();
                settings.timeIncrement = timeIncrement;
                settings.decimalTime = decimalTime;
                settings.multipleTimer = multipleTimer;
                settings.useTimer = useTimer;
                settings.userNN2 = userNN2;
                settings.clientNN2 = clientNN2;
                settings.refNN2 = refNN2;
                settings.actNN2 = actNN2;
                settings.nn2Instead = nn2Instead;
                return settings;
            }

            /// <summary>
            /// Passes the "INFO" table name to the inherited overload that does the insert.
            /// </summary>
            public void InsertIntoSyncDatabase() {
                InsertIntoSyncDatabase("INFO");
            } // InsertIntoSyncDatabase

            /// <summary>
            /// Updates this record's "INFO" sync row through the inherited overload.
            /// </summary>
            public void UpdateSyncDatabaseByRecId() {
                UpdateSyncDatabaseByRecId("INFO");
            } // UpdateSyncDatabase


        } // End of InfoDataClass

        public class InfoOnlineContainerClass : BaseOnlineContainerClass {
            public InfoDataClass record_data { get; set; }
        } // End of InfoOnlineContainerClass

        public class OnlineInfoDeleteClass {
            public List<OnlineDeleteClass> info { get; set; }
        }

        public class OnlineInfosClass {
            public List<InfoOnlineContainerClass> info { get; set; }
        } // OnlineInfosContainerClass

        /// <summary>
        /// NN1 is used as the nickname. CLTID holds a string, while slips refer to references by
        /// the int ReferenceID.
        /// </summary>
        public class ReferenceDataClass : BaseDataClass {
            public string NN1 { get; set; }
            public string NN2 { get; set; }
            public string CLTID { get; set; }

            /// <summary>
            /// Returns NN1 only; NN2 is never used here.
            /// </summary>
            public string nickName() {
                return NN1;
            }

            /// <summary>
            /// Passes "REFERENCE" to the inherited insert overload.
            /// </summary>
            public void InsertIntoSyncDatabase() {
                InsertIntoSyncDatabase("REFERENCE");
            } // InsertIntoSyncDatabase

            public void UpdateSyncDatabaseByRecId() {
                UpdateSyncDatabaseByRecId("REFERENCE");
            } // UpdateSyncDatabase

        }

        public class ReferenceOnlineContainerClass : BaseOnlineContainerClass {
            public ReferenceDataClass record_data { get; set; }
        } // End ReferenceOnlineContainerClass

        public class OnlineReferenceDeleteClass {
            public List<OnlineDeleteClass> references { get; set; }
        }

        public class OnlineReferencesClass {
            public List<ReferenceOnlineContainerClass> references { get; set; }
        } // OneReferenceContainerClass

        public class FileReferenceClass {
            public List<ReferenceDataClass> REFERENCES { get; set; }
        }

        /// <summary>
        /// Slip record. EndDate is a numeric day count kept as a string and converted by
        /// GetEndDate; attachment fields decide the ATTACHMENT flag written to the sync table.
        /// </summary>
        public class SlipDataClass : BaseDataClass {
            /// <summary>
            /// Private, so reachable only through Billed and WasBilled, and not picked up by
            /// property-based serializers that read public members by default.
            /// </summary>
            bool _billed { get; set; }
            public int TID { get; set; }
            public int UserID { get; set; }
            public int ClientID { get; set; }
            public int ReferenceID { get; set; }
            public int ActivityID { get; set; }
            public string Extra { get; set; }
            public string Desc { get; set; }
            public string StartDate { get; set; }
            public string EndDate { get; set; }
            public bool IsExpense { get; set; }
            public int Status { get; set; }
            public int Time { get; set; }
            public int UnbillableTime { get; set; }
            public bool TimerOn { get; set; }
            public int TimerDateTime { get; set; }
            public float Quantity { get; set; }
            public float Price { get; set; }
            public float Rate { get; set; }
            public byte RateSource { get; set; }
            public byte RateLevel { get; set; }
            public byte RateType { get; set; }
            public byte BillingStatus { get; set; }
            public bool Hold { get; set; }
            public bool Recurring { get; set; }
            public bool ChDesc { get; set; }
            public bool ChRateSource { get; set; }
            public bool ChRateLevel { get; set; }
            public bool ChRate { get; set; }
            public bool ChRateType { get; set; }
            public bool ChQuantity { get; set; }
            public bool ChPrice { get; set; }
            public string StartingAddress { get; set; }
            public string EndingAddress { get; set; }
            public bool RoundTrip { get; set; }
            
            public string attachmentName { get; set; }
            public bool attachmentOnBill { get; set; }
            public DateTime attachmentTimestamp { get; set; }

            public string notes { get; set; }

            // Treat as helper functions.
            public void Billed(bool wasBilled) {
                _billed = wasBilled;
            }

            public bool WasBilled() {
                return _billed;
            }

            /// <summary>
            /// Counts EndDate days from a 1900-01-01 base, minus 2. For example, "3" gives
            /// 1900-01-02 and "2" gives 1900-01-01. A null EndDate converts to 0 and gives
            /// 1899-12-30, and text that isn't a number throws FormatException.
            /// </summary>
            public DateTime GetEndDate() {
                DateTime endDateValue = new DateTime(1900, 1, 1);
                return endDateValue.AddDays(Convert.ToInt64(EndDate) - 2);
            } // GetEndDate

            /// <summary>
            /// Inserts this slip's tracking row into the SLIP sync table. Text values have single
            /// quotes doubled, so "ab'c" is stored as the literal 'ab''c'; RECID and EDITCOUNT are
            /// written as they stand.
            /// </summary>
            public void InsertIntoSyncDatabase() {

                // A null addRecordId is replaced by "" on the object itself, so it stays "" after
                // the insert; UpdateSyncDatabaseByRecId makes no such change.
                if (addRecordId == null) {
                    addRecordId = "";
                }

                // ATTACHMENT is "1" only for a non-empty attachmentName; a null or "" name gives
                // "0".
                string attachmentString = "0";
                if (attachmentName != null && attachmentName.Length > 0) {
                    attachmentString = "1";
                }

                // When timestamp has a value it is written as "yyyy-MM-dd HH:mm:ss", e.g.
                // "2020-01-31 14:05:09". Otherwise an empty string goes into TIMESTAMP.
                string timestampString = "";
                DateTime? oDateAsNullable = timestamp;
                if (oDateAsNullable.HasValue) {
                    timestampString = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                }

                string sql =
                    "INSERT INTO SLIP (RECID, EDITCOUNT, onlineId, ADDRECORDID, ATTACHMENT, TIMESTAMP) VALUES ('"
                    + RECID + "','"
                    + EDITCOUNT + "','"
                    + (onlineId ?? "").Replace("'", "''") + "','"
                    + (addRecordId ?? "").Replace("'", "''") + "','"
                    + attachmentString + "','"
                    + timestampString + "')";
                
                // A failed statement is rethrown as a plain Exception that carries only the
                // message, so callers can't tell failure types apart by exception type.
                try {
                    DataSyncManager.Instance.ExecuteSqlOnSyncDatabase(sql);
                } catch (Exception e) {
                    throw new Exception(e.Message);
                }
            } // InsertIntoSyncDatabase

            /// <summary>
            /// Rewrites every tracking column of the SLIP row whose RECID equals this slip's RECID.
            /// It builds ATTACHMENT and TIMESTAMP the same way the insert does.
            /// </summary>
            public void UpdateSyncDatabaseByRecId() {
                string attachmentString = "0";
                if (attachmentName != null && attachmentName.Length > 0) {
                    attachmentString = "1";
                }

                string timestampString = "";
                DateTime? oDateAsNullable = timestamp;
                if (oDateAsNullable.HasValue) {
                    timestampString = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                }

                // RECID is set to the value it is matched on, so the row keeps its key. If no row
                // matches, the statement changes nothing and no row is added.
                string sql =
                    "UPDATE SLIP SET "
                    + "RECID = '" + RECID + "', "
                    + "EDITCOUNT = '" + EDITCOUNT + "', "
                    + "onlineId = '" + (onlineId ?? "").Replace("'", "''") + "', "
                    + "ADDRECORDID = '" + (addRecordId ?? "").Replace("'", "''") + "', "
                    + "ATTACHMENT = '" + attachmentString + "', "
                    + "TIMESTAMP = '" + timestampString + "' "
                    + "WHERE RECID = '" + RECID + "'";  
                
                try {
                    DataSyncManager.Instance.ExecuteSqlOnSyncDatabase(sql);
                } catch (Exception e) {
                    throw new Exception(e.Message);
                }
            } // UpdateSyncDatabase
        } // End of SlipDataClass

        public class SlipOnlineContainerClass : BaseOnlineContainerClass {
            public SlipDataClass record_data { get; set; }
            
        } // End of SlipOnlineContainerClass

        public class OnlineSlipDeleteClass {
            public List<OnlineDeleteClass> slips { get; set; }
        }
        public class OnlineSlipsClass {
            public List<SlipOnlineContainerClass> slips { get; set; }
        } // OnlineSlipsContainerClass

        public class SlipFileDatabaseClass {
            public string DBID { get; set; }
        } // SlipFileDatabaseClass

        public class FileSlipClass {
            public SlipFileDatabaseClass DBINFO { get; set; }
            public List<SlipDataClass> SLIPS { get; set; }
        }

        /// <summary>
        /// Extra slip data keyed by recId: an attachment link and whether it shows on the bill.
        /// </summary>
        public class SlipExtraDataClass {
            public int recId { get; set; }
            public string attachmentLink { get; set; }
            public bool includeOnBill { get; set; }
        }

        /// <summary>
        /// Slip notes keyed by their own recId and tied to a slip through slipId.
        /// </summary>
        public class SlipNotesDataClass {
            public int recId { get; set; }
            public int slipId { get; set; }
            public string notes { get; set; }
        }

        /// <summary>
        /// Columns shared by every sync-table row: the local RECID (a long here, an int in
        /// SyncDateClass), the edit counter, the online id and the add-record id.
        /// </summary>
        public class SyncDataClass {
            public long RECID { get; set; }
            public int EDITCOUNT { get; set; }
            public string ONLINEID { get; set; }
            public string ADDRECORDID { get; set; }
        }

        /// <summary>
        /// Abbreviation row: adds the token and its description to the shared sync columns.
        /// </summary>
        public class SyncAbbreviationClass : SyncDataClass {
            public string TOKEN { get; set; }
            public string DESC { get; set; }
        } // SyncAbbreviationClass

        /// <summary>
        /// Slip row: the TIMESTAMP and ATTACHMENT columns written by SlipDataClass.
        /// </summary>
        public class SyncSlipClass : SyncDataClass {
            public bool ATTACHMENT { get; set; }
            public DateTime TIMESTAMP { get; set; }
        } // SyncSlipClass

        public class SyncUserClass : SyncDataClass {
            public int REQAPPROVAL { get; set; }
        } // SyncUserClass

        /// <summary>
        /// Pairs a record id with a date and has none of the shared sync columns.
        /// </summary>
        public class SyncDateClass {
            public int RECID { get; set; }
            public DateTime DATE { get; set; }
        } // SyncDateClass


        /// <summary>
        /// User record. REQAPPROVAL, an int rather than a bool, is the only extra value copied into
        /// the USER sync table.
        /// </summary>
        public class UserDataClass : NameBaseDataClass {
            public string INITIALS { get; set; }
            public int REQAPPROVAL { get; set; }
            public string EMAIL { get; set; }

            /// <summary>
            /// Inserts this user's tracking row into USER with the same quote doubling as slips.
            /// REQAPPROVAL is written as a quoted number, e.g. '1'.
            /// </summary>
            public void InsertIntoSyncDatabase() {
                // As with slips, a null addRecordId becomes "" on the object before the insert.
                if (addRecordId == null) {
                    addRecordId = "";
                }

                string sql = "INSERT INTO USER (RECID, EDITCOUNT, onlineId, ADDRECORDID, REQAPPROVAL) VALUES ('"
                + RECID + "','"
                + EDITCOUNT + "','"
                + (onlineId ?? "").Replace("'", "''") + "','"
                + (addRecordId ?? "").Replace("'", "''") + "','"
                + REQAPPROVAL + "')"; 
                
                try {
                    DataSyncManager.Instance.ExecuteSqlOnSyncDatabase(sql);
                } catch (Exception e) {
                    throw new Exception(e.Message);
                }
            } // InsertIntoSyncDatabase

            /// <summary>
            /// Rewrites the tracking columns of the USER row whose RECID matches and leaves the
            /// table as it is when no row matches.
            /// </summary>
            public void UpdateSyncDatabaseByRecId() {
                string sql = 
                "UPDATE USER SET "
                + "RECID = '" + RECID + "', "
                + "EDITCOUNT = '" + EDITCOUNT + "', "
                + "onlineId = '" + (onlineId ?? "").Replace("'", "''") + "', "
                + "ADDRECORDID = '" + (addRecordId ?? "").Replace("'", "''") + "', "
                + "REQAPPROVAL = '" + REQAPPROVAL + "' "
                + "WHERE RECID = '" + RECID + "'"; 
                
                try {
                    DataSyncManager.Instance.ExecuteSqlOnSyncDatabase(sql);
                } catch (Exception e) {
                    throw new Exception(e.Message);
                }
            } // UpdateSyncDatabase
        } // End of UserDataClass

        /// <summary>
        /// Wraps a user record for online transfer.
        /// </summary>
        public class UserOnlineContainerClass : BaseOnlineContainerClass {
            public UserDataClass record_data { get; set; }
        } // End of UserOnlineContainerClass

        /// <summary>
        /// Lists users to delete online.
        /// </summary>
        public class OnlineUserDeleteClass {
            public List<OnlineDeleteClass> users { get; set; }
        }

        public class OnlineUsersClass {
            public List<UserOnlineContainerClass> users { get; set; }
        } // OnlineUsersContainerClass

        public class FileUserClass {
            public List<UserDataClass> USERS { get; set; }
        }

        /// <summary>
        /// Customer states: valid, no subscription, deleted, a bad or missing online DBID, or
        /// missing.
        /// </summary>
        public enum CustomerStatus {
            valid,
            noSubscription,
            wasDeleted,
            badOrMissingOnlineDBID,
            missing
        };

        /// <summary>
        /// Slip states are numbered 0 to 3 in this order, so inserting a member shifts the numbers
        /// of the ones after it.
        /// </summary>
        public enum SlipStatusType {
            Completed,
            Incomplete,
            NeedsApproval,
            ApprovalRejected
        };

    } // End of DataModel namespace

} // End of lorneDex namespace

namespace TSAPIDatabase {
    /// <summary>
    /// Stored as a byte, with BDE = 0, ClientServer = 1, Local = 2 and TSRemote = 3. Reordering the
    /// members changes these values.
    /// </summary>
    public enum DatabaseType : byte { BDE, ClientServer, Local, TSRemote };
} // TSAPIDatabase
