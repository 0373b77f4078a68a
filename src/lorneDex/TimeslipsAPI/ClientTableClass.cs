/*
 * Moves client records between the name table, where clients have name type 1, and ClientDataClass
 * objects. Extra fields come from the client info, reference setup, rate exception and rate level
 * C tables under the same record ID. Reading goes through CommonGetClient, which needs the name
 * table positioned on a client first. GetClients and GetChangedClients walk the client range and
 * apply the nickname filters that SetupFilters parses from the settings. Create and update write
 * the name fields, then the joined tables, then read the record back.
 */
using lorneDex.DataModel;
using lorneDex.DataSync;
using System;
using System.Collections.Generic;

namespace lorneDex.TimeslipsAPI { 
    public class ClientTableClass : NameTableBaseClass {
        /// <summary>
        /// Nickname filters parsed by SetupFilters; null until it runs, in which case IncludeClient
        /// keeps every client.
        /// </summary>
        private List<ClientFilterClass> filters;

        /// <summary>
        /// Field ID read from the name table as a second source of the email when the client info
        /// email is empty; it starts as the client info email field ID and callers can change it.
        /// </summary>
        public int altEmailFieldId = TSAPIConst.cFldCltInfEmail;

        public ClientTableClass(IntPtr database)
            : base(database, TSAPIConst.cTblIDClientName) {
        }

        /// <summary>
        /// Adds the name, the address-to-phone range, email, the reference setup range, level C
        /// rates, rate exception defaults and the no-charge flag to the view, so the three-argument
        /// reads in CommonGetClient find them.
        /// </summary>
        public override void AddAllFieldsToView() {
            base.AddAllFieldsToView();
            AddFieldToView(tableId, TSAPIConst.cFldFullName);
            AddRangeOfFieldsToView(TSAPIConst.cTblIDClientInfo, TSAPIConst.cFldCltInfAdrLin1, TSAPIConst.cFldCltInfPhone4);
            AddFieldToView(TSAPIConst.cTblIDClientInfo, TSAPIConst.cFldCltInfEmail);
            AddRangeOfFieldsToView(TSAPIConst.cTblIDRefSetup, TSAPIConst.cFldRefSetupDefClientID, TSAPIConst.cFldRefSetupRequired);
            AddRates(TSAPIConst.cTblIDRateLevelC);
            AddFieldToView(TSAPIConst.cTblIDRateExc, TSAPIConst.cFldRateExcDefRtSrc);
            AddFieldToView(TSAPIConst.cTblIDRateExc, TSAPIConst.cFldRateExcDefRtLvl);
            AddFieldToView(tableId, TSAPIConst.cFldDefaultNoCharge);
        }

        /// <summary>
        /// Requires the name table to be on a client record. Name fields and rates come from the
        /// name table. Address, phone and email come from a separately opened client info table,
        /// which is released before the reference and rate fields are read.
        /// </summary>
        public ClientDataClass CommonGetClient() {
            ClientDataClass client = new ClientDataClass();

            client.RECID = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
            client.EDITCOUNT = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));

            client.NN1 = GetFieldAsString(TSAPIConst.cFldNickName1, 16);
            client.NN2 = GetFieldAsString(TSAPIConst.cFldNickName2, 16);
            // An empty second nickname becomes the record ID, so RECID 204 with no NN2 yields
            // "204", and the filters then test that value.
            if(client.NN2 == null || client.NN2.Length == 0) {
                client.NN2 = client.RECID.ToString();
            }
            client.COMPNAME = GetFieldAsString(TSAPIConst.cFldFullName, 16);
            
            FillRates(client, TSAPIConst.cTblIDRateLevelC);
            TSAPIDatabase.TSAPITable clientInfoTable = new TSAPIDatabase.TSAPITable(database, TSAPIConst.cTblIDClientInfo);
            // If the client info row is missing, the address, phone and email fields stay unset,
            // but the table is still released.
            if(clientInfoTable.GotoRecordID(Convert.ToInt32(client.RECID), 1)) {
                client.ADD1 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfAdrLin1, 16);
                client.ADD2 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfAdrLin2, 16);
                client.ADD3 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfAdrLin3, 16);
                client.ADD4 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfAdrLin4, 16);
                client.CITY = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfCity, 16);
                client.STATE = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfState, 16);
                client.ZIP = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfZip, 16);
                client.PHONE1 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfPhone1, 16);
                client.PHONE2 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfPhone2, 16);
                client.PHONE3 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfPhone3, 16);
                client.PHONE4 = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfPhone4, 16);
                // Any exception while reading the email is swallowed, leaving EMAIL as the first
                // read left it, or unset.
                try {
                    client.EMAIL = clientInfoTable.GetFieldAsString(TSAPIConst.cFldCltInfEmail, 16);
                    if(client.EMAIL == null || client.EMAIL.Length == 0) {
                        client.EMAIL = GetFieldAsString(altEmailFieldId, 16);
                    }
                } catch {
                }
            }
            clientInfoTable.ReleaseTable();
            
            client.TEMPLATEID = GetFieldAsString(TSAPIConst.cTblIDRefSetup, TSAPIConst.cFldRefSetupDefClientID, 1);
            client.REFDEF = GetFieldAsString(TSAPIConst.cTblIDRefSetup, TSAPIConst.cFldRefSetupDefRefID, 1);
            client.REFRQ = GetFieldAsString(TSAPIConst.cTblIDRefSetup, TSAPIConst.cFldRefSetupRequired, 2);
            client.DEFRATESRC = GetFieldAsString(TSAPIConst.cTblIDRateExc, TSAPIConst.cFldRateExcDefRtSrc, 3);
            client.DEFRATELVL = GetFieldAsString(TSAPIConst.cTblIDRateExc, TSAPIConst.cFldRateExcDefRtLvl, 3);
            client.DEFNOCHARGE = GetFieldAsString(TSAPIConst.cTblIDClientName, TSAPIConst.cFldDefaultNoCharge, 2);
            // Overhead is true only for the exact string "YES"; anything else, null included,
            // gives false.
            client.Overhead = GetFieldAsString(TSAPIConst.cTblIDClientName, TSAPIConst.cFldOverheadOnly, 2) == "YES";
            return client;
        }

        public ClientDataClass GetClient() {
            return CommonGetClient();
        }

        /// <summary>
        /// Returns null when the record ID is not found.
        /// </summary>
        public ClientDataClass GetClientById(long recordId) {
            if (!GotoRecordID(Convert.ToInt32(recordId), 1)) {
                return null;
            }
            return CommonGetClient();
        }

        /// <summary>
        /// Parses the filters afresh, then reads every client in the range. numRecords counts all
        /// clients in the range before filtering, so it can exceed the returned list's length.
        /// </summary>
        public List<ClientDataClass> GetClients() {
            AddAllFieldsToView();

            List<ClientDataClass> clients = new List<ClientDataClass>();
            SetupFilters();
            SetNameTypeIndexAndOpenRange((Byte)1);//Client
            numRecords = GetNumRecords();
            BeforeFirst();
            while (Next(1) > 0) {
                ClientDataClass client = CommonGetClient();
                if (IncludeClient(client.NN1, client.NN2)) {
                    clients.Add(client);
                }
            }
            return clients;
        }

        /// <summary>
        /// Collects only record IDs from the client template range, opened with name type 1 and a
        /// second value of 10; no filters apply here.
        /// </summary>
        public List<int> GetTemplateIDs() {
            List<int> temps = new List<int>();
            AddAllFieldsToView();

            SetNameTypeIndexAndOpenRange((Byte)1, (byte)10);//Client Templates
            BeforeFirst();
            for (int next = Next(1); next > 0; next = Next(1)) {
                int recordId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
                temps.Add(recordId);
            }
            return temps;
        }

        /// <summary>
        /// Rebuilds the filter list on each call. Entries are split on '|' and fields on ','; an
        /// entry with fewer than four fields makes the indexing throw. For "NN1,True,Start,AB": the
        /// first field contains "1", so NickName1 is tested; "True" sets exclude; "Start" picks a
        /// prefix test; and "AB" is the value. Exclude needs exactly "True"; any other text, "true"
        /// included, means include.
        /// </summary>
        public void SetupFilters() {
            this.filters = new List<ClientFilterClass>();
            string filtersStr = DataSyncManager.Instance.settings.clientSyncFilters;
            if(filtersStr.Length > 0) {
                // nnType,exclude,type,filterBy|....
                string[] filterSet = filtersStr.Split('|');
                foreach(string filterStr in filterSet) {
                    string[] filterSettings = filterStr.Split(',');
                    ClientFilterClass filter = new ClientFilterClass();
                    filter.nn1 = filterSettings[0].Contains("1");
                    filter.exclude = filterSettings[1] == "True";
                    filter.startsWith = filterSettings[2].Contains("Start");
                    filter.value = filterSettings[3];
                    filters.Add(filter);
                }
            }
        }

        /// <summary>
        /// A client must pass every filter, and the first one that fails rejects it. With no
        /// filters, every client is kept.
        /// </summary>
        private bool IncludeClient(string nn1, string nn2) {
            if(filters != null && filters.Count > 0) {
                foreach(ClientFilterClass filter in filters) {
                    if(!filter.Include(nn1, nn2)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns new clients, edited clients, the IDs of included clients, and a flag that is
        /// true only when the range was walked to the end. A Next result of -100 returns what was
        /// gathered with the flag false; 0 ends the loop. Unlike GetClients it does not call
        /// SetupFilters, so it uses the filters from an earlier call, or none.
        /// </summary>
        public Tuple<List<ClientDataClass>, List<ClientDataClass>, List<int>, bool> GetChangedClients() {
            List<ClientDataClass> newClients = new List<ClientDataClass>();
            List<ClientDataClass> updatedClients = new List<ClientDataClass>();
            List<int> existingIds = new List<int>();
            AddAllFieldsToView();
            SetNameTypeIndexAndOpenRange((Byte)1); // Client
            BeforeFirst();
            int next = Next(1);
            if(next == -100) { // No records
                return Tuple.Create(newClients, updatedClients, existingIds, false);
            }
            while (next != 0) {
                int recordId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
                int editCount = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));
                // The sync filters see the nicknames as GetClients does, an empty second one
                // replaced by the record ID. A client they leave out is neither sent nor listed.
                string nickName2 = GetFieldAsString(TSAPIConst.cFldNickName2, 16);
                bool included = IncludeClient(GetFieldAsString(TSAPIConst.cFldNickName1, 16), String.IsNullOrEmpty(nickName2) ? recordId.ToString() : nickName2);
                // Every included client ID goes into existingIds whether it changed or not, so the
                // caller can spot clients removed since the last sync.
                if (included) {
                    existingIds.Add(recordId);
                }
                SyncDataClass syncRecord = included ? DataSyncManager.Instance.FindSyncRecordByRecId("CLIENT", recordId) : null;
                if (syncRecord != null) {
                    // Any difference in edit count, up or down, counts as an edit; equal counts
                    // leave the client out of both lists.
                    if (syncRecord.EDITCOUNT != editCount) {//Existing record, edited
                        ClientDataClass client = GetClient();
                        client.newRecord = false;
                        client.onlineId = syncRecord.ONLINEID;
                        // A null or empty stored ADDRECORDID goes out as null.
                        if (syncRecord.ADDRECORDID != null && syncRecord.ADDRECORDID.Length > 0) {
                            client.addRecordId = syncRecord.ADDRECORDID;
                        } else {
                            client.addRecordId = null;
                        }
                        updatedClients.Add(client);
                    }
                } else if (included) {//New record
                    ClientDataClass client = GetClient();
                    client.newRecord = true;
                    client.addRecordId = null;
                    newClients.Add(client);
                }
                next = Next(1);
                if(next == -100) {
                    return Tuple.Create(newClients, updatedClients, existingIds, false);
                }
            }
            return Tuple.Create(newClients, updatedClients, existingIds, true);
        }

        /// <summary>
        /// Writes name type 1, so the record falls in the client range that GetClients reads, plus
        /// both nicknames and the company name. The caller saves afterwards.
        /// </summary>
        private void CommonSetupClient(ClientDataClass client) {
            SetByteField(TSAPIConst.cFldNameType, 1);
            SetStringField(TSAPIConst.cFldNickName1, client.NN1);
            SetStringField(TSAPIConst.cFldNickName2, client.NN2);
            SetStringField(TSAPIConst.cFldFullName, client.COMPNAME);
        }

        /// <summary>
        /// Each joined table is opened, located by client.RECID with second argument 2, written and
        /// released, whether or not the row was found; a missing row is skipped without error.
        /// client.RECID must therefore already hold the stored record's ID. The level C rates are
        /// written last through SetRates.
        /// </summary>
        private void CommonSetupClientJoinedTables(ClientDataClass client) {
            TSAPIDatabase.TSAPITable table = new TSAPIDatabase.TSAPITable(database, TSAPIConst.cTblIDClientInfo);
            if (table.GotoRecordID(Convert.ToInt32(client.RECID), 2)) {
                table.SetStringField(TSAPIConst.cFldCltInfAdrLin1, client.ADD1);
                table.SetStringField(TSAPIConst.cFldCltInfAdrLin2, client.ADD2);
                table.SetStringField(TSAPIConst.cFldCltInfAdrLin3, client.ADD3);
                table.SetStringField(TSAPIConst.cFldCltInfAdrLin4, client.ADD4);
                table.SetStringField(TSAPIConst.cFldCltInfCity, client.CITY);
                table.SetStringField(TSAPIConst.cFldCltInfState, client.STATE);
                table.SetStringField(TSAPIConst.cFldCltInfZip, client.ZIP);
                table.SetStringField(TSAPIConst.cFldCltInfPhone1, client.PHONE1);
                table.SetStringField(TSAPIConst.cFldCltInfPhone2, client.PHONE2);
                table.SetStringField(TSAPIConst.cFldCltInfPhone3, client.PHONE3);
                table.SetStringField(TSAPIConst.cFldCltInfPhone4, client.PHONE4);
                table.SetStringField(TSAPIConst.cFldCltInfEmail, client.EMAIL);
                table.UnlockRecord();
                table.SaveRecord();
            }
            table.ReleaseTable();

            table = new TSAPIDatabase.TSAPITable(database, TSAPIConst.cTblIDRateExc);
            if(table.GotoRecordID(Convert.ToInt32(client.RECID), 2)) {
                // A null DEFRATESRC or DEFRATELVL writes 0; one that is not a number from 0 to 255
                // is not written, so the stored one stays.
                byte rateSource, rateLevel;
                if(byte.TryParse(client.DEFRATESRC ?? "0", out rateSource)) {
                    table.SetByteField(TSAPIConst.cFldRateExcDefRtSrc, rateSource);
                }
                if(byte.TryParse(client.DEFRATELVL ?? "0", out rateLevel)) {
                    table.SetByteField(TSAPIConst.cFldRateExcDefRtLvl, rateLevel);
                }
                table.UnlockRecord();
                table.SaveRecord();
            }
            table.ReleaseTable();

            SetRates(client);
        }

        /// <summary>
        /// Adds and saves an empty client info row first, then fills it and the other joined tables
        /// through CommonSetupClientJoinedTables.
        /// </summary>
        private void CreateClientJoinedTables(ClientDataClass client) {
            TSAPIDatabase.TSAPITable table = new TSAPIDatabase.TSAPITable(database, TSAPIConst.cTblIDClientInfo);
            if (table.NewRecord()) {
                table.SaveRecord();
            }
            table.ReleaseTable();

            CommonSetupClientJoinedTables(client);
        }

        /// <summary>
        /// Returns null if NewRecord or SaveRecord fails. After saving, the new record is read back
        /// to learn its ID, which is copied into the input so the joined-table writes find their
        /// rows. The record is then read again so the result includes those writes. Online and
        /// add-record IDs are copied from the input.
        /// </summary>
        public ClientDataClass CreateClient(ClientDataClass client) {
            if (NewRecord()) {
                ApplyNameDefault(client.NN1);
                CommonSetupClient(client);
                if (SaveRecord()) {
                    ClientDataClass result = GetClient();
                    client.RECID = result.RECID; // Needed to save joined classes
                    CommonSetupClientJoinedTables(client);

                    result = GetClient();

                    result.onlineId = client.onlineId;
                    result.onlineIdRequested = client.onlineIdRequested;
                    result.addRecordId = client.addRecordId;
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Failed creations are skipped, so the result can be shorter than the input and positions
        /// need not line up.
        /// </summary>
        public List<ClientDataClass> CreateClients(List<ClientDataClass> clients) {
            List<ClientDataClass> newClients = new List<ClientDataClass>();
            foreach (ClientDataClass client in clients) {
                ClientDataClass newClient = CreateClient(client);
                if(newClient != null) {
                    newClients.Add(newClient);
                }
            }
            return newClients;
        }

        /// <summary>
        /// Finds the record by RECID, writes and saves the name fields and unlocks it, then writes
        /// the joined tables and reads it back. Returns null if the record is not found.
        /// </summary>
        public ClientDataClass UpdateClient(ClientDataClass client) {
            if (GotoRecordID(Convert.ToInt32(client.RECID), 2)) {
                CommonSetupClient(client);
                SaveRecord();
                UnlockRecord();
                CommonSetupClientJoinedTables(client);
                
                ClientDataClass result = GetClient();
                result.onlineId = client.onlineId;
                result.onlineIdRequested = client.onlineIdRequested;
                result.addRecordId = client.addRecordId;
                return result;
            }
            return null;
        }

        /// <summary>
        /// As with CreateClients, only successful updates are returned.
        /// </summary>
        public List<ClientDataClass> UpdateClients(List<ClientDataClass> clients) {
            List<ClientDataClass> newClients = new List<ClientDataClass>();
            foreach (ClientDataClass client in clients) {
                ClientDataClass newClient = UpdateClient(client);
                if(newClient != null) {
                    newClients.Add(newClient);
                }
            }
            return newClients;
        }
    }

    /// <summary>
    /// One nickname test built from the settings string; SetupFilters shows how its four properties
    /// are filled.
    /// </summary>
    class ClientFilterClass {
        public bool nn1 { get; set; }
        public bool exclude { get; set; }
        public bool startsWith { get; set; }
        public string value { get; set; }

        /// <summary>
        /// Tests NickName1 when nn1 is set, otherwise NickName2, with a prefix or substring match
        /// on value, then inverts the answer for an exclude filter. With startsWith and exclude set
        /// and value "AB", nickname "ABC" gives false and "XAB" gives true. Both matches are
        /// case-sensitive.
        /// </summary>
        public bool Include(string nickname1, string nickname2) {
            string nicknameTarget = nn1 ? nickname1 : nickname2;
            bool result = false;
            if(startsWith) {
                result = nicknameTarget.StartsWith(value);
            } else {
                result = nicknameTarget.Contains(value);
            }
            if(exclude) {
                return !result;
            } else {
                return result;
            }
        }
    }

}
