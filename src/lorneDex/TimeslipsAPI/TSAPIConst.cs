/*
 * Holds the numeric ids shared with the native table API. These cover table ids, per-table field
 * ids, slip-default flag bits, security right ids, index term and index ids, load modes, status
 * codes from Next, and the class and type codes stored in records. Field ids are unique only
 * within a table, so one number such as 100 names different fields in the name, rate level, client
 * info, user info and notes tables. Code therefore always passes a field id together with its
 * table id, as UserTableClass does with AddFieldToView and GetFieldAsString. Most values are
 * public static fields rather than const, so they can be reassigned at run time and cannot be used
 * as switch case labels or attribute arguments.
 */
namespace lorneDex.TimeslipsAPI
{

    public class TSAPIConst
    {
        //Table Field Definitions
        public static ushort cTblIDName = 20;
        /// <summary>
        /// Table ids are not contiguous: 32 to 34, 37, 40 and others are absent from this list, so
        /// no table can be found by stepping through a range.
        /// </summary>
        public static ushort cTblIDUserName = 21;
        public static ushort cTblIDClientName = 22;
        public static ushort cTblIDActivityName = 23;

        /// <summary>
        /// Time and expense activities each have their own table id, while cNameTypeTimeActy and
        /// cNameTypeExpActy below mark the same split inside the name table.
        /// </summary>
        public static ushort cTblIDTimeActyName = 24;
        public static ushort cTblIDExpActyName = 25;

        public static ushort cTblIDUserCustom = 26;
        public static ushort cTblIDClientCustom = 27;
        public static ushort cTblIDActyCustom = 28;

        public static ushort cTblIDUserInfo = 29;
        public static ushort cTblIDClientInfo = 30;
        public static ushort cTblIDActyExpInfo = 31;

        public static ushort cTblIDRateExc = 35;
        public static ushort cTblIDClientMsg = 36;
        public static ushort cTblIDBudgetEntry = 38;
        public static ushort cTblIDAgedBal = 39;

        public static ushort cTblIDRateLevel = 41;
        public static ushort cTblIDRateLevelU = 42;
        public static ushort cTblIDRateLevelC = 43;
        public static ushort cTblIDRateLevelA = 44;

        public static ushort cTblIDClientRef = 45;
        public static ushort cTblIDRefSetup = 46;

        public static ushort cTblIDSlips = 60;
        public static ushort cTblIDSlipExtra = 62;

        public static ushort cTblIDAbbreviations = 80;
        public static ushort cTblIDNotes = 84;

        /// <summary>
        /// Field ids 1 and 2 are read from every table here: the record id and the edit count.
        /// GetChangedUsers compares the edit count with the one stored in the sync record to decide
        /// whether a user changed.
        /// </summary>
        public static ushort cFldAllIDRecord = 1;
        public static ushort cFldAllEditCount = 2;

        //Define Name Fields
        public static ushort cFldNameType = 100;
        public static ushort cFldNickName1 = 101;
        public static ushort cFldNickName2 = 102;
        public static ushort cFldFullName = 103;

        /// <summary>
        /// Ids 105 and 107 have no constant here, so name-table field ids are not contiguous.
        /// </summary>
        public static ushort cFldClssfctn = 104;
        public static ushort cFldOverheadOnly = 106;
        public static ushort cFldDefaultNoCharge = 108;

        /// <summary>
        /// Rate level fields reuse 100 and 102 from the name fields, which is safe only because
        /// they are paired with a rate level table id. cFldRLvIDRate1 to cFldRLvIDRate20 span 10001
        /// to 10020, and cFldPriceLevel1 to cFldPriceLevel20 span 101 to 120, giving twenty ids
        /// each.
        /// </summary>
        public static ushort cFldRLvIDNameType = 100;
        public static ushort cFldRLvIDRateType = 102;
        public static ushort cFldRLvIDRate1 = 10001;
        public static ushort cFldRLvIDRate20 = 10020;
        public static ushort cFldPriceLevel1 = 101;
        public static ushort cFldPriceLevel20 = 120;

        /// <summary>
        /// The count field 99 sits just below the exception list field 100 of the same rate
        /// exception table.
        /// </summary>
        public static ushort cFldRateExcCount = 99;
        public static ushort cFldRateExceptions = 100;
        public static ushort cFldRateExcDefCltID = 101;
        public static ushort cFldRateExcDefRtSrc = 102;
        public static ushort cFldRateExcDefRtLvl = 103;
        public static ushort cFldRateExcDefCltName = 104;

        /// <summary>
        /// Address lines, city, state, zip and the four phones use the consecutive range 100 to
        /// 110, while the referral and email fields sit apart at 150 and 322.
        /// </summary>
        public static ushort cFldCltInfAdrLin1 = 100;
        public static ushort cFldCltInfAdrLin2 = 101;
        public static ushort cFldCltInfAdrLin3 = 102;
        public static ushort cFldCltInfAdrLin4 = 103;
        public static ushort cFldCltInfCity = 104;
        public static ushort cFldCltInfState = 105;
        public static ushort cFldCltInfZip = 106;
        public static ushort cFldCltInfPhone1 = 107;
        public static ushort cFldCltInfPhone2 = 108;
        public static ushort cFldCltInfPhone3 = 109;
        public static ushort cFldCltInfPhone4 = 110;
        public static ushort cFldCltInfInRefTo = 150;
        public static ushort cFldCltInfEmail = 322;


        public static ushort cFldCliRefID = 1001;
        public static ushort cFldCliRefName1 = 1002;
        public static ushort cFldCliRefName2 = 1003;

        /// <summary>
        /// Expense and time activity info fields share one table, so 107 and 108 are time defaults
        /// and 109 and 110 are expense defaults in the same id space as the shared 100 to 105 and
        /// 114.
        /// </summary>
        public static ushort cFldActExpInfUseMarkUp = 100;
        public static ushort cFldActExpInfMarkUpVal = 101;
        public static ushort cFldActExpInfDfltBllSt = 103;
        public static ushort cFldActExpInfDfltHold = 104;
        public static ushort cFldActExpInfDfltDesc = 105;

        public static ushort cFldActInfDfltTimeSpent = 107;
        public static ushort cFldActInfDfltTimeEst = 108;

        public static ushort cFldExpInfDfltQuantity = 109;
        public static ushort cFldExpInfDfltPrice = 110;

        public static ushort cFldActExpInfDfltDescFmt = 114;

        public static ushort cFldRefSetupDefClientID = 1001;
        public static ushort cFldRefSetupNextNNCode = 1002;
        public static ushort cFldRefSetupDefRefID = 1003;
        public static ushort cFldRefSetupRequired = 1004;



        /// <summary>
        /// User info fields are read together with cTblIDUserInfo by UserTableClass to fill the
        /// initials and email of a user.
        /// </summary>
        public static ushort cFldUserInitials = 100;
        public static ushort cFldUserEmail = 104;

        public static ushort cFldAbbTblToken = 10;
        public static ushort cFldAbbTblDescription = 11;
        public static ushort cFldAbbTblDescriptionFmt = 12;

        /// <summary>
        /// Transaction fields use the 1001 to 1014 range and slip fields 2001 to 2025, so one
        /// record can carry both sets without their ids clashing.
        /// </summary>
        public static ushort cFldTransTblClassification = 1001;
        public static ushort cFldTransTblTransID = 1002;
        public static ushort cFldTransTblDate = 1003;
        public static ushort cFldTransTblClientID = 1004;
        public static ushort cFldTransTblTransType = 1005;
        public static ushort cFldTransTblBilled = 1006;

        public static ushort cFldTransTblInvoiceId = 1008;
        public static ushort cFldTransTblInvoiceDate = 1010;
        public static ushort cFldTransTblExported = 1012;

        public static ushort cFldTransTblValue = 1013;
        public static ushort cFldTransTblDescription = 1014;


        public static ushort cFldSlpTblUserID = 2001;
        public static ushort cFldSlpTblActyExpID = 2002;
        public static ushort cFldSlpTblReferenceID = 2003;
        public static ushort cFldSlpTblEndDate = 2004;
        public static ushort cFldSlpTblTimeSpent = 2005;
        public static ushort cFldSlpTblTimeEstimated = 2006;
        public static ushort cFldSlpTblTimeUnBillable = 2007;
        public static ushort cFldSlpTblStartTime = 2008;
        public static ushort cFldSlpTblQuantity = 2009;
        public static ushort cFldSlpTblPrice = 2010;
        public static ushort cFldSlpTblBillStatus = 2011;
        public static ushort cFldSlpTblHold = 2012;
        public static ushort cFldSlpTblRecurring = 2013;
        public static ushort cFldSlpTblRateSource = 2014;
        public static ushort cFldSlpTblRateLevel = 2015;
        public static ushort cFldSlpTblRateValue = 2016;
        public static ushort cFldSlpTblRateType = 2017;
        public static ushort cFldSlpTblMarkupValue = 2018;
        public static ushort cFldSlpTblAdjustment = 2019;
        public static ushort cFldSlpTblTimerOnTime = 2023;
        public static ushort cFldSlpTblDefaults = 2024;
        public static ushort cFldSlpTblCustom = 2025;
        /// <summary>
        /// Each slip default is a single bit, so several are combined with bitwise or. For example,
        /// spent plus quantity is 4 | 16 = 20, and a mask can be tested with (mask &amp;
        /// cSlpDfltHold) != 0.
        /// </summary>
        public static int cSlpDfltDate = 1;
        public static int cSlpDfltEndDate = 2;
        public static int cSlpDfltSpent = 4;
        public static int cSlpDfltEstimated = 8;
        public static int cSlpDfltQuantity = 16;
        public static int cSlpDfltPrice = 32;
        public static int cSlpDfltBillStatus = 64;
        public static int cSlpDfltHold = 128;
        public static int cSlpDfltRecurring = 256;
        public static int cSlpDfltRateRule = 512;
        public static int cSlpDfltRateValue = 1024;
        public static int cSlpDfltAdjustment = 2048;
        public static int cSlpDfltMarkup = 4096;
        public static int cSlpDfltDescription = 8192;
        public static int cSlpDfltStartTime = 16384;
        /// <summary>
        /// 32767 is 2^15 - 1, every one of the fifteen single-bit flags above set at once.
        /// </summary>
        public static int cSlpDfltAllFields = 32767;
        /// <summary>
        /// Bill statuses run from 0 to 4 as plain ints. cBillStatUnbilled, a byte const, is a
        /// separate key for the billed state, not one of these statuses.
        /// </summary>
        public static int cBillStatNone = 0;
        public static int cBillStatBillable = 1;
        public static int cBillStatDoNotBill = 2;
        public static int cBillStatNoCharge = 3;
        public static int cBillStatAddToFF = 4;
        /// <summary>
        /// The billed key of a slip that has not been billed yet.
        /// </summary>
        public const byte cBillStatUnbilled = 0;

        /// <summary>
        /// Slip extra fields start at 101 within table cTblIDSlipExtra, apart from the 2000-range
        /// slip fields in the slip table.
        /// </summary>
        public static ushort cFldSlpExtraCalendarId = 101;
        public static ushort cFldSlpExtraAttachmentLink = 102;
        public static ushort cFldSlpExtraIncludeOnBill = 103;
        public static ushort cFldSlpExtraBillIncludedOn = 104;

        /// <summary>
        /// Notes records point back to the record they annotate through a table id plus a record
        /// id; cIdxIDNotesTblTableID indexes the first of these.
        /// </summary>
        public static ushort cFldNotesTableID = 100;
        public static ushort cFldNotesTableRecordID = 101;
        public static ushort cFldNotesNotes = 102;



        //Define Security Right IDs
        public static int cSecRightIDNew = 1;
        /// <summary>
        /// Right ids 8 to 20 and 30 to 141 are not defined here, so the list cannot be walked as a
        /// range.
        /// </summary>
        public static int cSecRightIDOpen = 2;
        public static int cSecRightIDEdit = 3;
        public static int cSecRightIDDelete = 4;
        public static int cSecRightIDReports = 5;
        public static int cSecRightIDExport = 6;
        public static int cSecRightIDReplaceAll = 7;
        public static int cSecRightIDEditTimeSpentOnNewSlip = 21;
        public static int cSecRightIDEditTimeSpentOnOldSlip = 22;
        public static int cSecRightIDRateSettings = 23;
        public static int cSecRightIDTimerOnOff = 24;
        public static int cSecRightIDStopAllTimers = 25;
        public static int cSecRightIDViewOtherUserSlip = 26;
        public static int cSecRightIDClose = 27;
        public static int cSecRightIDReopen = 28;
        public static int cSecRightIDEditBilledSlips = 29;
        public static int cSecRightIDRates = 142;

        //Define Index Term Indices
        public static int cTermUser = 0;
        /// <summary>
        /// Term indices are zero-based and contiguous, from 0 for users to 13 for category.
        /// </summary>
        public static int cTermClient = 1;
        public static int cTermTimeActy = 2;
        public static int cTermExpense = 3;
        public static int cTermActyExp = 4;
        public static int cTermReference = 5;
        public static int cTermProject = 6;
        public static int cTermSlipText = 7;
        public static int cTermPhone1 = 8;
        public static int cTermPhone2 = 9;
        public static int cTermPhone3 = 10;
        public static int cTermPhone4 = 11;
        public static int cTermAddress5 = 12;
        public static int cTermCategory = 13;

        //Define Index IDs
        public static int cIdxIDRecordID = 1;
        /// <summary>
        /// Index ids are derived from cIdxIDRecordID, so each table numbers its own indexes from 2.
        /// For example, cIdxIDNameNick1 and cIdxIDTrnsTblTransID both equal 1 + 1 = 2 and only
        /// differ by the table they are used on.
        /// </summary>
        public static int cIdxIDRefNick1 = (cIdxIDRecordID + 1);
        public static int cIdxIDRefNick2 = (cIdxIDRecordID + 2);
        public static int cIdxIDNameNick1 = (cIdxIDRecordID + 1);
        public static int cIdxIDNameNick2 = (cIdxIDRecordID + 2);
        public static int cIdxIDNameClass = (cIdxIDRecordID + 3);
        public static int cIdxIDNameClss2 = (cIdxIDRecordID + 4);
        public static int cIdxIDTrnsTblTransID = (cIdxIDRecordID + 1);
        public static int cIdxIDTrnsTblDate = (cIdxIDRecordID + 2);
        public static int cIdxIDTrnsTblClientID = (cIdxIDRecordID + 3);
        public static int cIdxIDTrnsTblBilled = (cIdxIDRecordID + 4);
        public static int cIdxIDNotesTblTableID = (cIdxIDRecordID + 1);

        //get and set value Definitions
        public const int cTBLdLoad = 1;
        public const int cTBLdLockLoad = 2;
        public const int cTBLdLockOnly = 3;
        /// <summary>
        /// cRecGoEqual and cRecGoLock are aliases of the load and lock-load modes, so changing
        /// cTBLdLoad or cTBLdLockLoad changes them too.
        /// </summary>
        public const int cRecGoEqual = cTBLdLoad;
        public const int cRecGoLock = cTBLdLockLoad;

        // Results of TSAPITable.Next: the end of the range, and an error from the API.
        public const int cStatusEOF = 0;
        public const int cStatusError = -100;


        //Transaction Definitions
        public const byte cTrnClassOpen = 1;
        public const byte cTrnClassClosed = 2;
        public const byte cTrnClassTemporary = 3;
        public const byte cTrnClassInactive = 4;
        /// <summary>
        /// A billing slip is stored with the open transaction class, not a separate code.
        /// </summary>
        public const byte cClassBillingSlip = cTrnClassOpen;

        /// <summary>
        /// No name type 2 is defined here; users are 0, clients 1 and the two activity kinds 3 and
        /// 4.
        /// </summary>
        public const byte cNameTypeUser = 0;
        public const byte cNameTypeClient = 1;
        public const byte cNameTypeTimeActy = 3;
        public const byte cNameTypeExpActy = 4;


        public const byte cNameClassOpen = 1;
        public const byte cNameClassInactive = 2;
        public const byte cNameClassClosed = 3;
        /// <summary>
        /// The template class jumps to 10, leaving 4 to 9 undefined.
        /// </summary>
        public const byte cNameClassTemplate = 10;

        public const byte cSlipTypeTime = 1;
        public const byte cSlipTypeExpense = 2;
        /// <summary>
        /// Transaction types alias the slip types, so a time slip is type 1 and an expense type 2
        /// in either naming.
        /// </summary>
        public const byte cTransTypeSlip = cSlipTypeTime;
        public const byte cTransTypeExp = cSlipTypeExpense;

        /// <summary>
        /// Receivable transaction types are the consecutive codes 1 to 10.
        /// </summary>
        public const byte cARTypePayment = 1;
        public const byte cARTypeCredit = 2;
        public const byte cARTypeWriteOff = 3;
        public const byte cARTypeRefund = 4;
        public const byte cARTypeInvoice = 5;
        public const byte cARTypeISF = 6;
        public const byte cARTypeTransferAR = 7;
        public const byte cARTypeTransferFunds = 8;
        public const byte cARTypeDiscount = 9;
        public const byte cARTypeSpecialCredit = 10;
    }
}
