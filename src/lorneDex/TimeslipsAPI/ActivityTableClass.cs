/*
 * Reads and writes activity records. One table of names holds both time activities (name type 3)
 * and expenses (name type 4). A second table, opened in the constructor and released in
 * ReleaseTable, holds their default description, billing and quantity details under the same
 * record ID. CommonGetActivity builds an ActivityDataClass from whatever record the base table is
 * on, so every reader first positions the cursor, by GotoRecordID or by Next inside a name-type
 * range. GetChangedActivities walks both ranges and sorts records into new and edited ones by
 * comparing edit counts with the sync records; the create and update methods write a record and
 * then read it back.
 */
using lorneDex.DataModel;
using lorneDex.DataSync;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace lorneDex.TimeslipsAPI {
    public class ActivityTableClass : NameTableBaseClass {
        /// <summary>
        /// Info table keyed by the same record ID as the name table; CommonGetActivity moves it to
        /// the current activity before each read, so its position changes on every call.
        /// </summary>
        private TSAPIDatabase.TSAPITable infoTable;

        /// <summary>
        /// Time and expense counts from the last GetChangedActivities call that returned true. The
        /// next pass compares against them to catch one type dropping to zero; see the check near
        /// the end of that method.
        /// </summary>
        public int previousTimeCount = 0;
        public int previousExpenseCount = 0;

        public ActivityTableClass(IntPtr database, UInt16 tableId)
            : base(database, tableId) {
            infoTable = new TSAPIDatabase.TSAPITable(database, TSAPIConst.cTblIDActyExpInfo);
        }

        /// <summary>
        /// Releases the info table first, then lets the base class release its own table and
        /// returns the base result.
        /// </summary>
        public override bool ReleaseTable() {
            if (infoTable != null) {
                infoTable.ReleaseTable();
            }
            return base.ReleaseTable();
        }

        /// <summary>
        /// The view must hold the info, rate level A and nickname fields before CommonGetActivity
        /// reads them; GetActivities and GetChangedActivities call this before walking records.
        /// </summary>
        public override void AddAllFieldsToView() {
            base.AddAllFieldsToView();
            AddFieldToView(TSAPIConst.cTblIDActyExpInfo, TSAPIConst.cFldActExpInfDfltDesc);
            AddFieldToView(TSAPIConst.cTblIDActyExpInfo, TSAPIConst.cFldActExpInfDfltDescFmt);
            AddFieldToView(TSAPIConst.cTblIDActyExpInfo, TSAPIConst.cFldExpInfDfltQuantity);
            AddRates(TSAPIConst.cTblIDRateLevelA);
            AddFieldToView(TSAPIConst.cTblIDRateLevelA, TSAPIConst.cFldRLvIDRateType);
            AddRangeOfFieldsToView(TSAPIConst.cFldNickName1, TSAPIConst.cFldNickName2); // Include all lookup fields
        }

        /// <summary>
        /// Requires the base table to sit on an activity record. The RichTextBox is passed in so
        /// loops can reuse one control for every record instead of creating one per record.
        /// </summary>
        public ActivityDataClass CommonGetActivity(RichTextBox rtBox) {
            ActivityDataClass activity = new ActivityDataClass();
            byte nameType = GetFieldAsByte(TSAPIConst.cFldNameType);

            activity.RECID = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
            activity.EDITCOUNT = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));

            activity.NN1 = GetFieldAsString(TSAPIConst.cFldNickName1, 16);
            activity.NN2 = GetFieldAsString(TSAPIConst.cFldNickName2, 16);
            // An empty second nickname is replaced by the record ID, so a record with RECID 57 and
            // no NN2 gets NN2 "57".
            if(activity.NN2 == null || activity.NN2.Length == 0) {
                activity.NN2 = activity.RECID.ToString();
            }
            activity.NAME = GetFieldAsString(TSAPIConst.cFldFullName, 16);

            // Moves the info table to the same record ID; every info field read below comes from
            // that row.
            infoTable.GotoRecordID((int)activity.RECID, 1);
            string desc = "";
            // The formatted description is tried first, and rich text is turned into plain text by
            // the RichTextBox. Any exception falls back to the plain default description,
            // including the NullReferenceException from StartsWith when the formatted field comes
            // back null.
            try {
                desc = infoTable.GetFieldAsString(TSAPIConst.cFldActExpInfDfltDescFmt, 17);
                if (desc.StartsWith("{\\rtf")) {
                    rtBox.Rtf = desc;
                    desc = rtBox.Text;
                }
            } catch {
                desc = infoTable.GetFieldAsString(TSAPIConst.cFldActExpInfDfltDesc, 17);
            }

            // Only a null description is replaced, and only when the setting is on; an empty
            // string is kept as is.
            if(desc == null) {
                if(DataSyncManager.Instance.settings.useNameAsDefaultDesc) { // use name as default description
                    desc = activity.NAME;
                }
            }
            activity.DEFDSC = desc;
            activity.DEFBS = infoTable.GetFieldAsString(TSAPIConst.cFldActExpInfDfltBllSt, 3);
            activity.DEFHOLD = infoTable.GetFieldAsString(TSAPIConst.cFldActExpInfDfltHold, 3);

            // Name type 4 marks an expense: quantity and price are read and no rates. Any other
            // type is treated as time and gets default time, rate type and the level A rates.
            if (nameType == 4) { // expense
                activity.ISEXP = "YES";
                activity.DEFQTY = infoTable.GetFieldAsString(TSAPIConst.cFldExpInfDfltQuantity, 9);
                activity.DEFPRICE = infoTable.GetFieldAsString(TSAPIConst.cFldExpInfDfltPrice, 14);
            } else { // time
                activity.ISEXP = "NO";
                activity.DEFTIME = infoTable.GetFieldAsString(TSAPIConst.cFldActInfDfltTimeSpent, 20);
                activity.RATETYPE = GetFieldAsString(TSAPIConst.cTblIDRateLevelA, TSAPIConst.cFldRLvIDRateType, 3);

                FillRates(activity, TSAPIConst.cTblIDRateLevelA);
            }
            return activity;
        }

        /// <summary>
        /// Reads the record the base table is currently on, using its own RichTextBox that is
        /// disposed before returning.
        /// </summary>
        public ActivityDataClass GetActivity() {
            RichTextBox richTextBox = new RichTextBox();
            ActivityDataClass activity = CommonGetActivity(richTextBox);
            richTextBox.Dispose();
            richTextBox = null;
            return activity;
        }

        /// <summary>
        /// Returns null when the record ID cannot be found; otherwise behaves like GetActivity on
        /// that record.
        /// </summary>
        public ActivityDataClass GetActivityById(long recordId) {
            if (!GotoRecordID(Convert.ToInt32(recordId), 1)) {
                return null;
            }
            RichTextBox richTextBox = new RichTextBox();
            ActivityDataClass activity = CommonGetActivity(richTextBox);
            richTextBox.Dispose();
            richTextBox = null;
            return activity;
        }

        /// <summary>
        /// Reads all time activities, then all expenses, into one list in that order, sharing one
        /// RichTextBox across both loops.
        /// </summary>
        public List<ActivityDataClass> GetActivities() {
            AddAllFieldsToView();

            List<ActivityDataClass> activities = new List<ActivityDataClass>();

            RichTextBox richTextBox = new RichTextBox();
            SetNameTypeIndexAndOpenRange((Byte)3); // time
            int numTimeRecords = GetNumRecords();
            BeforeFirst();
            while (Next(1) > 0) {
                ActivityDataClass activity = CommonGetActivity(richTextBox);
                activities.Add(activity);
            }

            SetNameTypeIndexAndOpenRange((Byte)4); // expense
            // numRecords ends as the sum of both ranges; for example, 12 time records and 5
            // expenses give 17.
            numRecords = numTimeRecords + GetNumRecords();
            BeforeFirst();
            while (Next(1) > 0) {
                ActivityDataClass activity = CommonGetActivity(richTextBox);
                activities.Add(activity);
            }
            richTextBox.Dispose();
            richTextBox = null;

            return activities;
        }

        /// <summary>
        /// Returns new activities, edited activities, the IDs of every activity seen, and a flag
        /// that is true only when both ranges were walked to the end. A Next result of -100 stops
        /// the walk at once and returns the lists gathered so far with the flag false; a result of
        /// 0 ends a loop normally.
        /// </summary>
        public Tuple<List<ActivityDataClass>, List<ActivityDataClass>, List<int>, bool> GetChangedActivities() {
            List<ActivityDataClass> newActivities = new List<ActivityDataClass>();
            List<ActivityDataClass> updatedActivities = new List<ActivityDataClass>();
            List<int> existingIds = new List<int>();
            AddAllFieldsToView();
            SetNameTypeIndexAndOpenRange((Byte)3); // time
            int numTimes = this.GetNumRecords();
            BeforeFirst();
            int next = Next(1);
            if (next == -100) { // No time records
                return Tuple.Create(newActivities, updatedActivities, existingIds, false);
            }
            while (next != 0) {
                // Each record's ID and edit count are read on the spot; the full ActivityDataClass
                // is only built for new or edited records.
                int recordId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
                int editCount = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));
                existingIds.Add(recordId);
                SyncDataClass syncRecord = DataSyncManager.Instance.FindSyncRecordByRecId("ACTIVITY", recordId);
                if (syncRecord != null) {
                    // An edit count that differs from the stored sync record, up or down, marks
                    // the activity as edited. An equal count means unchanged, and only its ID is
                    // kept.
                    if (syncRecord.EDITCOUNT != editCount) {  // Existing record, edited
                        ActivityDataClass activity = GetActivity();
                        activity.newRecord = false;
                        activity.onlineId = syncRecord.ONLINEID;
                        if (syncRecord.ADDRECORDID != null) {
                            activity.addRecordId = syncRecord.ADDRECORDID;
                        }
                        updatedActivities.Add(activity);
                    }
                } else { // New record
                    ActivityDataClass activity = GetActivity();
                    activity.newRecord = true;
                    newActivities.Add(activity);
                }
                next = Next(1);
                if (next == -100) {
                    return Tuple.Create(newActivities, updatedActivities, existingIds, false);
                }
            }
            SetNameTypeIndexAndOpenRange((Byte)4); // expense
            int numExpenses = 0;
            BeforeFirst();
            next = Next(1);
            if (next == -100) { // No Expense records
                return Tuple.Create(newActivities, updatedActivities, existingIds, false);
            }
            while (next != 0) {
                // Expenses are counted as the loop walks them, while time records are counted with
                // GetNumRecords.
                numExpenses++;
                int recordId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
                int editCount = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));
                existingIds.Add(recordId);
                SyncDataClass syncRecord = DataSyncManager.Instance.FindSyncRecordByRecId("ACTIVITY", recordId);
                if (syncRecord != null) { // Existing record
                    if (syncRecord.EDITCOUNT != editCount)  { // Edited
                        ActivityDataClass activity = GetActivity();
                        activity.newRecord = false;
                        activity.onlineId = syncRecord.ONLINEID;
                        // A null or empty stored ADDRECORDID goes out as null on the activity.
                        if (syncRecord.ADDRECORDID != null && syncRecord.ADDRECORDID.Length > 0) {
                            activity.addRecordId = syncRecord.ADDRECORDID;
                        } else {
                            activity.addRecordId = null;
                        }
                        updatedActivities.Add(activity);
                    }
                } else { // New record
                    ActivityDataClass activity = GetActivity();
                    activity.newRecord = true;
                    activity.addRecordId = null;
                    newActivities.Add(activity);
                }
                next = Next(1);
                if (next == -100) {
                    return Tuple.Create(newActivities, updatedActivities, existingIds, false);
                }
            }
            this.numRecords = numTimes + numExpenses;

            // If either type had records last time and has none now, the pass is discarded. For
            // example, previousTimeCount 5 and numTimes 0 clears all three lists and returns
            // false. The stored counts stay at 5, so the next call checks again.
            if ((numTimes == 0 && previousTimeCount != 0) || (numExpenses == 0 && previousExpenseCount != 0)) {
                newActivities.Clear();
                updatedActivities.Clear();
                existingIds.Clear();
                return Tuple.Create(newActivities, updatedActivities, existingIds, false);
            }
            previousTimeCount = numTimes;
            previousExpenseCount = numExpenses;
            return Tuple.Create(newActivities, updatedActivities, existingIds, true);
        }

        private void CommonSetupActivity(ActivityDataClass activity) {
            
        }

        /// <summary>
        /// Only time activities get rates written, matching CommonGetActivity, which reads rates
        /// only for time.
        /// </summary>
        private void CommonSetupActivityJoinedTables(ActivityDataClass activity) {
            if (activity.ISEXP == "NO") { // activity is timespent
                SetRates(activity);
            }            
        }

        /// <summary>
        /// Creates a record named from NN1 through ApplyNameDefault, saves it, writes the rates and
        /// reads it back. The online and add-record IDs are carried over from the input because the
        /// table does not hold them. Returns null when NewRecord fails.
        /// </summary>
        public ActivityDataClass CreateActivity(ActivityDataClass activity) {
            if (NewRecord()) {
                ApplyNameDefault(activity.NN1);
                CommonSetupActivity(activity);
                SaveRecord();
                CommonSetupActivityJoinedTables(activity);
                
                ActivityDataClass result = GetActivity();
                result.onlineId = activity.onlineId;
                result.onlineIdRequested = activity.onlineIdRequested;
                result.addRecordId = activity.addRecordId;
                return result;
            }
            return null;
        }

        /// <summary>
        /// Failed creations are dropped, so the result can be shorter than the input and its
        /// positions need not match it.
        /// </summary>
        public List<ActivityDataClass> CreateActivities(List<ActivityDataClass> activities) {
            List<ActivityDataClass> newActivities = new List<ActivityDataClass>();
            foreach (ActivityDataClass activity in activities) {
                ActivityDataClass newActivity = CreateActivity(activity);
                if(newActivity != null) {
                    newActivities.Add(newActivity);
                }
            }
            return newActivities;
        }

        /// <summary>
        /// Finds the record by RECID with GotoRecordID's second argument 2 (reads use 1), saves and
        /// unlocks it, writes rates and reads it back. Returns null if the record is not found.
        /// </summary>
        public ActivityDataClass UpdateActivity(ActivityDataClass activity) {
            if (GotoRecordID(Convert.ToInt32(activity.RECID), 2)) {
                CommonSetupActivity(activity);
                SaveRecord();
                UnlockRecord();
                CommonSetupActivityJoinedTables(activity);
                ActivityDataClass result = GetActivity();
                result.onlineId = activity.onlineId;
                result.onlineIdRequested = activity.onlineIdRequested;
                result.addRecordId = activity.addRecordId;
                return result;
            }
            return null;
        }

        /// <summary>
        /// As with CreateActivities, only successful updates are returned.
        /// </summary>
        public List<ActivityDataClass> UpdateActivities(List<ActivityDataClass> activities) {
            List<ActivityDataClass> newActivies = new List<ActivityDataClass>();
            foreach (ActivityDataClass activity in activities) {
                ActivityDataClass newActivity = UpdateActivity(activity);
                if(newActivity != null) {
                    newActivies.Add(newActivity);
                }
            }
            return newActivies;
        }
    }
}
