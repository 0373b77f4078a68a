/*
 * Reads and writes billing slips in the Timeslips slips table and keeps two side tables in step
 * with them: a slip-extra table that holds the attachment link and include-on-bill flag, and an
 * optional notes table used only when note syncing is on. Reads turn the current record into a
 * SlipDataClass through CommonGetSlip, and writes fill the record buffer through CommonSetupSlip
 * before saving. The date filters turn a DateTime into a day number by counting days from 1/1/1900
 * and adding 2, then compare it with the slip's stored end date. When a positive slip limit is
 * enabled, the ranged index searches hand off to the 2017 methods, which instead scan only the
 * last slipLimit records by physical position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace lorneDex.TimeslipsAPI
{
    public class SlipTableClass : TSAPIDatabase.TSAPITable
    {
        /// <summary>
        /// Side table keyed by slip record id; it is always created in the constructor, so extra
        /// lookups and deletes need no settings check.
        /// </summary>
        SlipExtraTableClass slipExtraTable;
        /// <summary>
        /// Created only when syncNotes is on, so every use here is guarded by that same setting,
        /// either directly or by the caller.
        /// </summary>
        SlipNotesTableClass slipNotesTable;
        /// <summary>
        /// Single-byte key values for the billed field in GetChangedSlips' from-key and to-key;
        /// they are refilled with cBillStatUnbilled on each call.
        /// </summary>
        byte[] startBilledBuffer = new byte[1];
        byte[] endBilledBuffer = new byte[1];
        /// <summary>
        /// Number of most recent records the 2017 scans look at; it is used only when useSlipLimit
        /// is true and the value is above zero.
        /// </summary>
        int slipLimit = 0;
        bool useSlipLimit = false;

        /// <summary>
        /// The record count and slip-limit settings are read once here. The 2017 scans later use
        /// numRecords to place their window, so the count reflects the table as it was when this
        /// object was built.
        /// </summary>
        public SlipTableClass(IntPtr database) : base(database, TSAPIConst.cTblIDSlips) {
            numRecords = GetNumRecords();
            slipLimit = DataSync.DataSyncManager.Instance.settings.slipCheckLimit;
            useSlipLimit = DataSync.DataSyncManager.Instance.settings.useSlipCheckLimit;
            slipExtraTable = new SlipExtraTableClass(database);
            if (DataSync.DataSyncManager.Instance.settings.syncNotes)
            {
                slipNotesTable = new SlipNotesTableClass(database);
            }
        }

        /// <summary>
        /// Releases the side tables before this one, repeating the syncNotes check because the
        /// notes table exists only when that setting was on.
        /// </summary>
        public override bool ReleaseTable()
        {
            slipExtraTable.ReleaseTable();
            if (DataSync.DataSyncManager.Instance.settings.syncNotes)
            {
                slipNotesTable.ReleaseTable();
            }

            return base.ReleaseTable();
        }

        /// <summary>
        /// Adds the billed flag, the slip fields from user id through adjustment, the custom field
        /// and the description to the base view. GetSlips and GetChangedSlips call it before
        /// reading records so that CommonGetSlip can reach those fields.
        /// </summary>
        public override void AddAllFieldsToView() {
            base.AddAllFieldsToView();
            AddFieldToView(tableId, TSAPIConst.cFldTransTblBilled);
            AddRangeOfFieldsToView(TSAPIConst.cFldSlpTblUserID, TSAPIConst.cFldSlpTblAdjustment);
            AddFieldToView(tableId, TSAPIConst.cFldSlpTblCustom);
            AddFieldToView(tableId, TSAPIConst.cFldTransTblDescription);
        }

        /// <summary>
        /// Passes the flag set to the native slip-defaults call on the open table handle and runs
        /// TSError.CheckError straight after it. With no table handle it returns false without
        /// calling into the native library.
        /// </summary>
        public bool ApplySlipDefaults(int flags)
        {
            IntPtr dbTable = table;
            if (dbTable != IntPtr.Zero) {
                bool ret = TSAPIDatabase.TSDBAP32Wrapper.DB_TSApplySlipDefaults(dbTable, flags);
                TSAPIDatabase.TSError.CheckError();
                return ret;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Builds a slip from the record the table is currently on, so the caller must position the
        /// table first. Expense slips get quantity and price; time slips get time, timer, rate and
        /// rate fields. The attachment flag comes from the extra table and, when syncing is on, the
        /// notes come from the notes table, both looked up by RECID.
        /// </summary>
        public DataModel.SlipDataClass CommonGetSlip() {
            DataModel.SlipDataClass slip = new DataModel.SlipDataClass();
            slip.RECID = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
            slip.EDITCOUNT = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));
            slip.TID = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldTransTblTransID, 1));
            byte slipType = GetFieldAsByte(TSAPIConst.cFldTransTblTransType);
            slip.IsExpense = (slipType == TSAPIConst.cTransTypeExp);
            slip.UserID = GetFieldAsInt(TSAPIConst.cFldSlpTblUserID);
            slip.ClientID = GetFieldAsInt(TSAPIConst.cFldTransTblClientID);
            slip.ReferenceID = GetFieldAsInt(TSAPIConst.cFldSlpTblReferenceID);
            slip.ActivityID = GetFieldAsInt(TSAPIConst.cFldSlpTblActyExpID);
            // Dates are kept as the stored day-number strings; GetChangedSlips and the 2017
            // methods later int.Parse EndDate and compare it with their start day number.
            slip.Extra = GetFieldAsString(TSAPIConst.cFldSlpTblCustom, 16);
            slip.Desc = GetFieldAsString(TSAPIConst.cFldTransTblDescription, 17);
            slip.StartDate = GetFieldAsString(TSAPIConst.cFldTransTblDate, 19);
            slip.EndDate = GetFieldAsString(TSAPIConst.cFldSlpTblEndDate, 19);
            int defaults = GetFieldAsInt(TSAPIConst.cFldSlpTblDefaults);

            // Each Ch flag is true when its bit in the defaults field is clear. For example, if
            // defaults holds cSlpDfltDescription, the masked value equals that constant and ChDesc
            // is false.
            slip.ChDesc = ((defaults & TSAPIConst.cSlpDfltDescription) != TSAPIConst.cSlpDfltDescription);

            if (slip.IsExpense)
            {
                slip.Quantity = GetFieldAsFloat(TSAPIConst.cFldSlpTblQuantity, 9);
                slip.Price = GetFieldAsFloat(TSAPIConst.cFldSlpTblPrice, 13);
                slip.ChQuantity = ((defaults & TSAPIConst.cSlpDfltQuantity) != TSAPIConst.cSlpDfltQuantity);
                slip.ChPrice = ((defaults & TSAPIConst.cSlpDfltPrice) != TSAPIConst.cSlpDfltPrice);
            }
            else
            {
                slip.Time = GetFieldAsInt(TSAPIConst.cFldSlpTblTimeSpent);
                slip.UnbillableTime = GetFieldAsInt(TSAPIConst.cFldSlpTblTimeUnBillable);
                slip.TimerDateTime = GetFieldAsInt(TSAPIConst.cFldSlpTblStartTime);
                slip.Rate = GetFieldAsFloat(TSAPIConst.cFldSlpTblRateValue, 13);
                slip.RateSource = GetFieldAsByte(TSAPIConst.cFldSlpTblRateSource);
                // The stored rate source is one higher than the slip model's value;
                // CommonSetupSlip adds the 1 back. For example, a stored 3 becomes 2 here and is
                // written back as 3.
                slip.RateSource = (byte)(slip.RateSource - 1); // just def on slip to wd api def ...
                slip.RateType = GetFieldAsByte(TSAPIConst.cFldSlpTblRateType);
                slip.TimerOn = false;

                slip.ChRate = ((defaults & TSAPIConst.cSlpDfltRateValue) != TSAPIConst.cSlpDfltRateValue);

                // All three rate flags come from the single rate-rule bit, so after a read they
                // always hold the same value.
                slip.ChRateSource = ((defaults & TSAPIConst.cSlpDfltRateRule) != TSAPIConst.cSlpDfltRateRule);
                slip.ChRateLevel = ((defaults & TSAPIConst.cSlpDfltRateRule) != TSAPIConst.cSlpDfltRateRule);
                slip.ChRateType = ((defaults & TSAPIConst.cSlpDfltRateRule) != TSAPIConst.cSlpDfltRateRule);
            }

            // Rate level is read for both slip kinds, but CommonSetupSlip writes it only for time
            // slips.
            slip.RateLevel = GetFieldAsByte(TSAPIConst.cFldSlpTblRateLevel);

            slip.Hold = GetFieldAsBoolean(TSAPIConst.cFldSlpTblHold);
            slip.Recurring = GetFieldAsBoolean(TSAPIConst.cFldSlpTblRecurring);
            slip.BillingStatus = GetFieldAsByte(TSAPIConst.cFldSlpTblBillStatus);
            slip.Billed(GetFieldAsBoolean(TSAPIConst.cFldTransTblBilled));

            var slipExtra = GetSlipExtra(slip);
            if (slipExtra != null) {
                slip.attachmentOnBill = slipExtra.includeOnBill;
            }

            if (DataSync.DataSyncManager.Instance.settings.syncNotes)
            {
                var slipNotes = GetSlipNotes(slip);
                if (slipNotes != null) {
                    slip.notes = slipNotes.notes;
                }
            }
            return slip;
        }


        /// <summary>
        /// Reads whatever record the table is on; callers such as CreateSlip and UpdateSlip call it
        /// right after saving that record.
        /// </summary>
        public DataModel.SlipDataClass GetSlip() {
            return CommonGetSlip();
        }


        /// <summary>
        /// Moves to the record with an exact id match and reads it; returns null when no record
        /// with that id can be reached. The long id is narrowed with Convert.ToInt32, which throws
        /// if it is out of int range.
        /// </summary>
        public DataModel.SlipDataClass GetSlipById(long recordId) {
            if (!GotoRecordID(Convert.ToInt32(recordId), TSAPIConst.cRecGoEqual)) {
                return null;
            }
            else
            {
                return CommonGetSlip();
            }
        }

        /// <summary>
        /// A missing record counts as not unbilled, so this returns false both for billed slips and
        /// for unknown ids.
        /// </summary>
        public bool SlipUnbilledById(long recordId)
        {
            DataModel.SlipDataClass slip = GetSlipById(recordId);
            if(slip == null)
            {
                return false;
            }
            return !slip.WasBilled();
        }

        /// <summary>
        /// True only when the slip exists, is not billed, and its end date is on or after backDate;
        /// a slip ending exactly on backDate is synced.
        /// </summary>
        public bool SlipShouldBeSynced(long recordId, DateTime backDate)
        {
            DataModel.SlipDataClass slip = GetSlipById(recordId);
            if (slip == null)
            {
                return false;
            }
            
            if(slip.WasBilled())
            {
                return false;
            }

            DateTime endDate = slip.GetEndDate();
            if(endDate >= backDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns unbilled billing slips whose date falls in the index range from startDate to
        /// endDate. When the slip limit is active, the limited scan is used instead, and it filters
        /// only by billed state and end date against startDate.
        /// </summary>
        public List<DataModel.SlipDataClass> GetSlips(DateTime startDate, DateTime endDate)
        {
            AddAllFieldsToView();

            if (useSlipLimit && slipLimit > 0)
            {
                return GetSlips2017(startDate, endDate);
            }
            
            // The billed index is ordered by classification, billed state and date, so one key
            // range from (slip, unbilled, start) to (slip, unbilled, end) picks out the wanted
            // records.
            SetIndex(TSAPIConst.cIdxIDTrnsTblBilled);

            byte[] classificationValue = new byte[1];
            classificationValue[0] = TSAPIConst.cClassBillingSlip;
            IntPtr fromKeyHandle = NewKeyLookupList(TSAPIConst.cFldTransTblClassification,
                        classificationValue, 1);

            byte[] billedValue = new byte[1];
            billedValue[0] = TSAPIConst.cBillStatUnbilled;

            AddToKeyLookupList(fromKeyHandle, TSAPIConst.cFldTransTblBilled, billedValue, 1);

            // Day number is days since 1/1/1900 plus 2; for example, 1/11/1900 is 10 days on and
            // gives 12. The int is written as 4 raw bytes for the key.
            TimeSpan difference = (startDate - DateTime.Parse("1/1/1900"));
            int startDateInt = difference.Days + 2;
            byte[] startDateBuffer = BitConverter.GetBytes(startDateInt);


            AddToKeyLookupList(fromKeyHandle, TSAPIConst.cFldTransTblDate, startDateBuffer, 4);

            TimeSpan endDateTimespan = (endDate - DateTime.Parse("1/1/1900"));
            int dateInt = endDateTimespan.Days + 2;
            byte[] toBilledValue = new byte[1];
            toBilledValue[0] = TSAPIConst.cBillStatUnbilled;
            byte[] endDateBuffer = BitConverter.GetBytes(dateInt);


            IntPtr toKeyHandle = NewKeyLookupList(TSAPIConst.cFldTransTblClassification,
                        classificationValue, 1);

            AddToKeyLookupList(toKeyHandle, TSAPIConst.cFldTransTblBilled, toBilledValue, 1);
            AddToKeyLookupList(toKeyHandle, TSAPIConst.cFldTransTblDate, endDateBuffer, 4);

            // Both key lists must be fully built before SetRange, since the range is fixed from
            // them.
            SetRange(fromKeyHandle, toKeyHandle);

            List<DataModel.SlipDataClass> slips = new List<DataModel.SlipDataClass>();

            BeforeFirst();

            // BeforeFirst puts the cursor ahead of the first record in range, so the first Next
            // lands on it; the loop keeps going while Next returns a status greater than
            // cStatusEOF.
            while (Next() > TSAPIConst.cStatusEOF)
            {
                DataModel.SlipDataClass slip = CommonGetSlip();

                slips.Add(slip);
            }

            // Key lists are disposed only after the scan has finished using the range.
            DisposeKeyLookupList(fromKeyHandle);
            DisposeKeyLookupList(toKeyHandle);
           
            return slips;
        }


        /// <summary>
        /// Returns new slips, edited slips, the record ids of every unbilled slip in range, and a
        /// success flag. The flag is false as soon as any table step fails, and the lists then hold
        /// only what was gathered up to that point.
        /// </summary>
        public Tuple<List<DataModel.SlipDataClass>, List<DataModel.SlipDataClass>, List<int>, bool> GetChangedSlips(DateTime startDate, DateTime endDate)
        {
            if (useSlipLimit && slipLimit > 0)
            {
                return GetChangedSlips2017(startDate, endDate);
            }
            
            List<DataModel.SlipDataClass> newSlips = new List<DataModel.SlipDataClass>();
            List<DataModel.SlipDataClass> updatedSlips = new List<DataModel.SlipDataClass>();
            List<int> allUnbilled = new List<int>();

            AddAllFieldsToView();

            // Valid is checked after every table call, because the view, index, keys and range
            // each depend on the step before them.
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }
            SetIndex(TSAPIConst.cIdxIDTrnsTblBilled);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }
            byte[] classificationValue = new byte[1];
            classificationValue[0] = TSAPIConst.cClassBillingSlip;
            IntPtr fromKeyHandle = NewKeyLookupList(TSAPIConst.cFldTransTblClassification,
                        classificationValue, 1);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }
            startBilledBuffer[0] = TSAPIConst.cBillStatUnbilled;
            AddToKeyLookupList(fromKeyHandle, TSAPIConst.cFldTransTblBilled, startBilledBuffer, 1);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }
            // Same day-number rule as GetSlips; startDateInt is also the cut-off for slip end
            // dates further down.
            TimeSpan difference = (startDate - DateTime.Parse("1/1/1900"));
            int startDateInt = difference.Days + 2;
            byte[] startDateBuffer = BitConverter.GetBytes(startDateInt);
            AddToKeyLookupList(fromKeyHandle, TSAPIConst.cFldTransTblDate, startDateBuffer, 4);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }

            TimeSpan endDateTimespan = (endDate - DateTime.Parse("1/1/1900"));
            int endDateInt = endDateTimespan.Days + 2;
            IntPtr toKeyHandle = NewKeyLookupList(TSAPIConst.cFldTransTblClassification, classificationValue, 1);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }

            endBilledBuffer[0] = TSAPIConst.cBillStatUnbilled;
            AddToKeyLookupList(toKeyHandle, TSAPIConst.cFldTransTblBilled, endBilledBuffer, 1);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }
            byte[] endDateBuffer = BitConverter.GetBytes(endDateInt);
            AddToKeyLookupList(toKeyHandle, TSAPIConst.cFldTransTblDate, endDateBuffer, 4);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }

            SetRange(fromKeyHandle, toKeyHandle);
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }

            BeforeFirst();
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }

            // The first Next is taken on its own so that an error on the first record fails the
            // call, while EOF means an empty range and gives empty lists with true.
            var status = Next();
            if (status == TSAPIConst.cStatusError)
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }
            else if (status != TSAPIConst.cStatusEOF && !Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }
            while (status != TSAPIConst.cStatusEOF)
            {
                // Only the record id and edit count are read at first; the full slip is built only
                // when the record has to be returned.
                int recId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
                int editCount = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));

                // Every unbilled slip in range goes into this list, even if it is unchanged or its
                // end date falls before the cut-off.
                allUnbilled.Add(recId); // gather list of all unbilled slips

                // A sync record for this id means the slip was sent before; a different edit count
                // means it has changed since.
                DataModel.SyncDataClass dbSlip = DataSync.DataSyncManager.Instance.FindSyncRecordByRecId("SLIP", recId);
                if (dbSlip != null) // already sync so see if modified
                {
                    if (dbSlip.EDITCOUNT != editCount)
                    {
                        // check enddate is with backdate
                        DataModel.SlipDataClass slip = GetSlip();
                        // EndDate holds a day number as text; for example, with startDateInt 45000
                        // a slip ending on day 44999 is left out and one ending on 45000 is kept.
                        int slipEndDate = int.Parse(slip.EndDate);
                        if (slipEndDate >= startDateInt)
                        {
                            slip.newRecord = false;
                            slip.onlineId = dbSlip.ONLINEID;
                            // An empty or null add-record id from the sync record is stored on the
                            // slip as null.
                            if (dbSlip.ADDRECORDID != null && dbSlip.ADDRECORDID.Length > 0)
                            {
                                slip.addRecordId = dbSlip.ADDRECORDID;
                            }
                            else
                            {
                                slip.addRecordId = null;
                            }
                            updatedSlips.Add(slip);
                        }
                    }
                    // else unedited no need to sync
                }
                else // new record
                {
                    // check enddate is with backdate
                    DataModel.SlipDataClass slip = GetSlip();
                    int slipEndDate = int.Parse(slip.EndDate);
                    if (slipEndDate >= startDateInt)
                    {
                        slip.newRecord = true;
                        slip.addRecordId = null;
                        newSlips.Add(slip);
                    }
                }

                // Only an error stops the loop early; EOF ends it normally and leads to the true
                // result.
                status = Next();
                if (status == TSAPIConst.cStatusError)
                {
                    return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
                }
            }

            DisposeKeyLookupList(fromKeyHandle);
            DisposeKeyLookupList(toKeyHandle);

            return Tuple.Create(newSlips, updatedSlips, allUnbilled, true);
        }


        /// <summary>
        /// Fills the current record buffer from the slip; the caller must already be on a new or
        /// locked record and save it afterwards. Null text or date fields leave the existing values
        /// alone. It also builds the defaults flag set passed to ApplySlipDefaults.
        /// </summary>
        void CommonSetupSlip(DataModel.SlipDataClass slip)
        {
            SetIntField(TSAPIConst.cFldSlpTblUserID, slip.UserID);
            SetIntField(TSAPIConst.cFldTransTblClientID, slip.ClientID);
            SetIntField(TSAPIConst.cFldSlpTblReferenceID, slip.ReferenceID);
            SetIntField(TSAPIConst.cFldSlpTblActyExpID, slip.ActivityID);
            if(slip.Extra != null)
            {
                SetStringField(TSAPIConst.cFldSlpTblCustom, slip.Extra);
            }
            if(slip.Desc != null)
            {
                SetStringField(TSAPIConst.cFldTransTblDescription, slip.Desc);
            }
            if(slip.StartDate != null)
            {
                // StartDate and EndDate must be numeric day-number strings; Convert.ToInt32 throws
                // on other text.
                SetIntField(TSAPIConst.cFldTransTblDate, Convert.ToInt32(slip.StartDate));
            }
            if(slip.EndDate != null)
            {
                SetIntField(TSAPIConst.cFldSlpTblEndDate, Convert.ToInt32(slip.EndDate));
            }
            // Classification is always set to billing slip, which keeps created slips inside the
            // key range that GetSlips and GetChangedSlips search.
            SetByteField(TSAPIConst.cFldTransTblClassification, TSAPIConst.cClassBillingSlip);
            SetByteField(TSAPIConst.cFldSlpTblBillStatus, slip.BillingStatus);
            SetBooleanField(TSAPIConst.cFldSlpTblHold, slip.Hold);
            SetBooleanField(TSAPIConst.cFldSlpTblRecurring, slip.Recurring);

            // Set defaults to record what has been manually modified
            int defaults = TSAPIConst.cSlpDfltDate + TSAPIConst.cSlpDfltEndDate + 
                TSAPIConst.cSlpDfltBillStatus + TSAPIConst.cSlpDfltHold + TSAPIConst.cSlpDfltRecurring;

            if(slip.IsExpense)
            {
                SetByteField(TSAPIConst.cFldTransTblTransType, TSAPIConst.cTransTypeExp);
                // Quantity and price are cast to float before storing, so any precision past float
                // is lost.
                SetFloatField(TSAPIConst.cFldSlpTblQuantity, (float)slip.Quantity, 9);
                SetFloatField(TSAPIConst.cFldSlpTblPrice, (float)slip.Price, 13);
                // The quantity and price flags are added only for non-zero values; a zero quantity
                // leaves its flag out.
                if(slip.Quantity != 0)
                {
                    defaults += TSAPIConst.cSlpDfltQuantity;
                }
                if (slip.Price != 0)
                {
                    defaults += TSAPIConst.cSlpDfltPrice;
                }
            }
            else
            {
                SetByteField(TSAPIConst.cFldTransTblTransType, TSAPIConst.cTransTypeSlip);
                SetIntField(TSAPIConst.cFldSlpTblTimeSpent, slip.Time);
                SetIntField(TSAPIConst.cFldSlpTblTimeUnBillable, slip.UnbillableTime);
                SetIntField(TSAPIConst.cFldSlpTblStartTime, slip.TimerDateTime);
                // Adds 1 to undo the minus one applied when reading; a RateSource of 255 would
                // overflow Convert.ToByte and throw.
                SetByteField(TSAPIConst.cFldSlpTblRateSource, Convert.ToByte(slip.RateSource + 1));
                SetByteField(TSAPIConst.cFldSlpTblRateLevel, slip.RateLevel);
                SetByteField(TSAPIConst.cFldSlpTblRateType, slip.RateType);
                SetFloatField(TSAPIConst.cFldSlpTblRateValue, slip.Rate, 13);
                defaults += TSAPIConst.cSlpDfltSpent;
                // The start-time flag is added only when a timer value above zero is set.
                if(slip.TimerDateTime > 0)
                {
                    defaults += TSAPIConst.cSlpDfltStartTime;
                }

                // Any changed rate flag adds both the rate-rule and rate-value flags together.
                if(slip.ChRateSource || slip.ChRateLevel || slip.ChRateType || slip.ChRate)
                {
                    defaults += TSAPIConst.cSlpDfltRateRule + TSAPIConst.cSlpDfltRateValue;
                }
                else if (slip.ChRate)
                {
                    defaults += TSAPIConst.cSlpDfltRateValue;
                }
            }
            // The description flag is added for every slip, whether expense or time.
            defaults += TSAPIConst.cSlpDfltDescription;
            ApplySlipDefaults(defaults);
            
            // not sure why this is needed again after applying slip defaults, but it is for val to track slip if
            // input by us, we get a different reference id without it
            SetIntField(TSAPIConst.cFldSlpTblReferenceID, slip.ReferenceID);
        }

        /// <summary>
        /// Returns null when a new record cannot be started. After saving, it reads the record back
        /// through GetSlip and copies over sync-only fields such as online ids, timestamps,
        /// attachment data and addresses, which CommonGetSlip does not read from the table.
        /// </summary>
        public DataModel.SlipDataClass CreateSlip(DataModel.SlipDataClass slip)
        {
            if(!NewRecord()) {
                return null;
            }
            CommonSetupSlip(slip);
            SaveRecord();
            DataModel.SlipDataClass toReturn = GetSlip();
            toReturn.onlineId = slip.onlineId;
            toReturn.onlineIdRequested = slip.onlineIdRequested;
            toReturn.addRecordId = slip.addRecordId;
            toReturn.createDate = slip.createDate;
            toReturn.timestamp = slip.timestamp;
            toReturn.attachmentName = slip.attachmentName;
            toReturn.attachmentOnBill = slip.attachmentOnBill;
            toReturn.attachmentTimestamp = slip.attachmentTimestamp;
            toReturn.StartingAddress = slip.StartingAddress;
            toReturn.EndingAddress = slip.EndingAddress;
            toReturn.RoundTrip = slip.RoundTrip;
            toReturn.TimerOn = slip.TimerOn;
            // Side tables are written after the main record is saved, keyed by the new record's id.
            slip.RECID = toReturn.RECID;
            SetSlipsExtra(slip);
            SetSlipsNotes(slip);
            return toReturn;
        }

        /// <summary>
        /// Slips that fail to create are dropped, so the result keeps input order but may be
        /// shorter than the input.
        /// </summary>
        public List<DataModel.SlipDataClass> CreateSlips(List<DataModel.SlipDataClass> slips)
        {
            List<DataModel.SlipDataClass> toReturn = new List<DataModel.SlipDataClass>();
            foreach(DataModel.SlipDataClass slip in slips)
            {
                DataModel.SlipDataClass validSlip = CreateSlip(slip);
                if(validSlip != null)
                {
                    toReturn.Add(validSlip);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Locks the record for the given RECID, writes and saves it, then unlocks it before
        /// reading it back. Returns null without writing anything when the record cannot be reached
        /// or locked.
        /// </summary>
        public DataModel.SlipDataClass UpdateSlip(DataModel.SlipDataClass slip)
        {
            if(!GotoRecordID(Convert.ToInt32(slip.RECID), TSAPIConst.cRecGoLock)) {
                return null;
            }

            CommonSetupSlip(slip);
            SaveRecord();
            UnlockRecord();
            DataModel.SlipDataClass toReturn = GetSlip();
            toReturn.onlineId = slip.onlineId;
            toReturn.onlineIdRequested = slip.onlineIdRequested;
            toReturn.addRecordId = slip.addRecordId;
            toReturn.createDate = slip.createDate;
            toReturn.timestamp = slip.timestamp;
            toReturn.attachmentName = slip.attachmentName;
            toReturn.attachmentOnBill = slip.attachmentOnBill;
            toReturn.StartingAddress = slip.StartingAddress;
            toReturn.EndingAddress = slip.EndingAddress;
            toReturn.RoundTrip = slip.RoundTrip;
            // Side tables are written after the unlock, keyed by the slip's existing RECID.
            SetSlipsExtra(slip);
            SetSlipsNotes(slip);
            return toReturn;
        }


        /// <summary>
        /// Slips that cannot be locked are skipped, so the result lists only the slips that were
        /// updated.
        /// </summary>
        public List<DataModel.SlipDataClass> UpdateSlips(List<DataModel.SlipDataClass> slips)
        {
            List<DataModel.SlipDataClass> toReturn = new List<DataModel.SlipDataClass>();
            foreach (DataModel.SlipDataClass slip in slips)
            {
                DataModel.SlipDataClass validSlip = UpdateSlip(slip);
                if(validSlip != null)
                {
                    toReturn.Add(validSlip);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Deletes the slip, then its extra row, which shares the slip's id, and its notes row,
        /// which has its own recId found by slip id. The return value is the main delete's result
        /// alone.
        /// </summary>
        override public bool DeleteRecordByID(int recordId)
        {
            bool ret = base.DeleteRecordByID(recordId);

            var slip = slipExtraTable.GetSlipExtraById(recordId);
            if (slip != null)
            {
                slipExtraTable.DeleteRecordByID(recordId);
            }

            if (DataSync.DataSyncManager.Instance.settings.syncNotes)
            {
                var slipNotes = slipNotesTable.GetSlipNotesBySlipId(recordId);
                if (slipNotes != null)
                {
                    slipNotesTable.DeleteRecordByID(slipNotes.recId);
                }
            }

            return ret;
        }

        //
        // --------------------------------------------
        // slip extra fields for API5.3+
        //

        public DataModel.SlipExtraDataClass GetSlipExtra(DataModel.SlipDataClass slip)
        {
            // The extra row is looked up by the slip's RECID, so the slip must already have a
            // saved record id.
            return slipExtraTable.GetSlipExtraById(slip.RECID);
        }

        /*
         Just create/update to slip extra table for data use
             */
        public void SetSlipsExtra(DataModel.SlipDataClass slip)
        {

            // if no slip extra data - stop
            if (slip.attachmentName == null || slip.attachmentName.Length == 0)
            {
                return;
            }

            // find existing slip extra
            bool newRecord = false;
            var slipExtra = GetSlipExtra(slip);
            if (slipExtra == null)
            {
                newRecord = true;
                slipExtra = new DataModel.SlipExtraDataClass();
            }

            // set chenged slip extra fields
            slipExtra.recId = (int)slip.RECID;
            // The stored link is whatever path AttachmentManager builds for this slip, not the
            // attachment name itself.
            slipExtra.attachmentLink = DataSync.AttachmentManager.filePathForSlip(slip);
            slipExtra.includeOnBill = slip.attachmentOnBill;

            // save / create		
            if (newRecord)
            {
                // A new extra row is created only when no row exists for this RECID; otherwise the
                // existing row is updated in place.
                slipExtraTable.CreateSlipExtra(slipExtra);
            }
            else
            {
                slipExtraTable.UpdateSlipExtra(slipExtra);
            }
        }

        //
        // Slip Notes
        //
        public DataModel.SlipNotesDataClass GetSlipNotes(DataModel.SlipDataClass slip)
        {
            // Uses the notes table, which exists only when syncNotes was on at construction, so
            // callers check that setting before calling.
            return slipNotesTable.GetSlipNotesBySlipId(slip.RECID);
        }

        /*
         Just create/update to slipnotes table and allow api to decide whats what
             */
        public void SetSlipsNotes(DataModel.SlipDataClass slip)
        {
            // An empty or null note returns here, so an empty note never clears a stored note.
            if (!DataSync.DataSyncManager.Instance.settings.syncNotes || slip.notes == null || slip.notes.Length == 0)
            {
                return; // sync notes not enabled
            }

            // find existing slip notes
            bool newRecord = false;
            var slipNotes = GetSlipNotes(slip);
            if (slipNotes == null)
            {
                newRecord = true;
                slipNotes = new DataModel.SlipNotesDataClass();
            }

            if (newRecord && (slip.notes == null || slip.notes.Length == 0))
            {
                return; // new record no data so no need to create
            }

            // set chenged slip notes fields
            slipNotes.slipId = (int)slip.RECID;
            if (!newRecord && (slip.notes == null || slip.notes.Length == 0))
            {
                slipNotes.notes = "";
            }

            // Whatever existing text the row held is replaced by the slip's notes before saving.
            slipNotes.notes = slip.notes;

            // save / create		
            if (newRecord)
            {
                slipNotesTable.CreateSlipNotes(slipNotes);
            }
            else
            {
                slipNotesTable.UpdateSlipNotes(slipNotes);
            }
        }


        /*** Key Lookup / Physical Record Order Limiting *****/

        public List<DataModel.SlipDataClass> GetSlips2017(DateTime startDate, DateTime endDate)
        {
            // Limited scan: it reads at most the last slipLimit records by physical position and
            // keeps the unbilled ones whose end day number is on or after the start day.
            TimeSpan difference = (startDate - DateTime.Parse("1/1/1900"));
            int startDateInt = difference.Days + 2;

            List<DataModel.SlipDataClass> slips = new List<DataModel.SlipDataClass>();

            // Set the limit....
            int recordPositionStartLimit = 1;
            // Window start example: with 500 records and a limit of 100, the start is 500 - 100 +
            // 1 = 401, so positions 401 to 500 are read. With 80 records it stays at position 1.
            if (numRecords > slipLimit)
            {
                recordPositionStartLimit = numRecords - slipLimit;
                recordPositionStartLimit++;
            }

            int status = 0;
            // Without a reachable start position the scan does not run and the list is empty.
            if (SetPosition(recordPositionStartLimit, TSAPIConst.cRecGoEqual))
            {
                // A do-while is used because SetPosition already lands on the first record, so it
                // is read before Next is called.
                do
                {
                    DataModel.SlipDataClass slip = CommonGetSlip();

                    // A billed slip is skipped and the scan goes on to the end of the window, as in
                    // GetChangedSlips2017.
                    if (!slip.WasBilled())
                    {
                        int slipEndDate = int.Parse(slip.EndDate);
                        if (slipEndDate >= startDateInt)
                            slips.Add(slip);
                    }

                    // The scan ends on EOF or on an error; an error still returns the slips
                    // gathered so far.
                    status = Next();
                } while (status != TSAPIConst.cStatusEOF && status != TSAPIConst.cStatusError);
            }

            return slips;
        }

        /*
        * Slip limit search: looks at the last X slips only and returns the new and
        * updated unbilled slips, plus the record ids of all unbilled slips seen.
        */
        Tuple<List<DataModel.SlipDataClass> /*newSlips*/, List<DataModel.SlipDataClass> /*updatedSlips*/, List<int> /*allUnbilled*/, bool /*Success?*/> GetChangedSlips2017(DateTime startDate, DateTime endDate)
        {
            List<DataModel.SlipDataClass> newSlips = new List<DataModel.SlipDataClass>();
            List<DataModel.SlipDataClass> updatedSlips = new List<DataModel.SlipDataClass>();
            List<int> allUnbilled = new List<int>();

            AddAllFieldsToView();
            if (!Valid())
            {
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }

            TimeSpan difference = (startDate - DateTime.Parse("1/1/1900"));
            int startDateInt = difference.Days + 2;


            // Set the limit....
            int recordPositionStartLimit = 1;
            // Same window rule as GetSlips2017: the last slipLimit records, or all of them when
            // the table holds no more than that.
            if (numRecords > slipLimit)
            {
                recordPositionStartLimit = numRecords - slipLimit;
                recordPositionStartLimit++;
            }

            int status = 0;
            if (SetPosition(recordPositionStartLimit, TSAPIConst.cRecGoEqual))
            {
                if (!Valid())
                {
                    return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
                }
                do
                {
                    int recId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
                    int editCount = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));
                    // The billed flag is read straight from the record, so a full slip is built
                    // only for unbilled records that need to be returned.
                    bool billed = GetFieldAsBoolean(TSAPIConst.cFldTransTblBilled);

                    // A billed record is skipped here and the scan continues to the end of the
                    // window.
                    if (!billed)
                    {
                        allUnbilled.Add(recId); // gather list of all unbilled slips

                        // Same new-or-changed test as GetChangedSlips: no sync record means new,
                        // and a different edit count means updated.
                        DataModel.SyncDataClass dbSlip = DataSync.DataSyncManager.Instance.FindSyncRecordByRecId("SLIP", recId);
                        if (dbSlip != null) // already sync so see if modified
                        {
                            if (dbSlip.EDITCOUNT != editCount)
                            {
                                // check enddate is with backdate
                                DataModel.SlipDataClass slip = GetSlip();
                                int slipEndDate = int.Parse(slip.EndDate);
                                if (slipEndDate >= startDateInt)
                                {
                                    slip.newRecord = false;
                                    slip.onlineId = dbSlip.ONLINEID;
                                    if (dbSlip.ADDRECORDID != null && dbSlip.ADDRECORDID.Length > 0)
                                    {
                                        slip.addRecordId = dbSlip.ADDRECORDID;
                                    }
                                    else
                                    {
                                        slip.addRecordId = null;
                                    }
                                    updatedSlips.Add(slip);
                                }
                            }
                            // else unedited no need to sync
                        }
                        else // new record
                        {
                            // check enddate is with backdate
                            DataModel.SlipDataClass slip = GetSlip();
                            int slipEndDate = int.Parse(slip.EndDate);
                            if (slipEndDate >= startDateInt)
                            {
                                slip.newRecord = true;
                                slip.addRecordId = null;
                                newSlips.Add(slip);
                            }
                        }
                    }

                    status = Next();
                    if (status == TSAPIConst.cStatusError)
                    {
                        return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
                    }

                    // After a non-EOF move the table must still be valid, or the call returns
                    // false with the partial lists.
                    if (status != TSAPIConst.cStatusEOF && !Valid())
                    {
                        return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
                    }

                } while (status != TSAPIConst.cStatusEOF);

            }
            else
            {
                // Failing to reach the window start is reported as failure, unlike GetSlips2017,
                // which just returns an empty list.
                return Tuple.Create(newSlips, updatedSlips, allUnbilled, false);
            }


            return Tuple.Create(newSlips, updatedSlips, allUnbilled, true);
        }
    }
}
