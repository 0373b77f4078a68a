/*
 * Adds name-record behaviour to TSAPITable. It adds classification and name fields to the view and
 * limits browsing to one name type and classification through a native key lookup list. It also
 * copies the twenty rate values between a record's rate-level row and a NameBaseDataClass. The
 * instance owns the lookup handle in `lookup`: the handle is replaced on each range call and
 * disposed in ReleaseTable, so ReleaseTable should end every use. The rate methods open their own
 * rate-level table on the same database, keyed by the record's RECID, and release it before they
 * return.
 */
using System;
using TSAPIDatabase;
using lorneDex.DataModel;

namespace lorneDex.TimeslipsAPI
{
  public class NameTableBaseClass : TSAPITable
  {
    /// <summary>
    /// Native key lookup list used as the range bounds; IntPtr.Zero means no list has been created.
    /// </summary>
    private IntPtr lookup = IntPtr.Zero;

    public NameTableBaseClass(IntPtr database, ushort tableId) : base(database, tableId)
    {

    }

    public override bool ReleaseTable()
    {
      // Only a list that was actually created is disposed, so ReleaseTable also works before any
      // range was set.
      if (lookup != IntPtr.Zero)
      {
        DisposeKeyLookupList(lookup);
      }

      return base.ReleaseTable();
    }

    /// <summary>
    /// The view holds the base fields, then the classification field, then the run of fields from
    /// cFldNameType to cFldNickName2.
    /// </summary>
    public override void AddAllFieldsToView()
    {
      base.AddAllFieldsToView();

      AddFieldToView(base.tableId, TSAPIConst.cFldClssfctn);

      AddRangeOfFieldsToView(TSAPIConst.cFldNameType, TSAPIConst.cFldNickName2);
    }

    /// <summary>
    /// Adds the same fields as the override above, but base.AddAllFieldsToView calls TSAPITable's
    /// version directly, so an override of AddAllFieldsToView in a subclass is not run here.
    /// </summary>
    public void AddChangeFieldsToView()
    {
      base.AddAllFieldsToView();

      AddFieldToView(base.tableId, TSAPIConst.cFldClssfctn);

      AddRangeOfFieldsToView(TSAPIConst.cFldNameType, TSAPIConst.cFldNickName2);
    }

    public void SetNameTypeIndexAndOpenRange(byte nameType, byte nameClass)
    {
      // The previous native list is freed before a new one is built, so repeated calls do not
      // leave earlier handles allocated.
      if (lookup != IntPtr.Zero)
      {
        DisposeKeyLookupList(lookup);
      }

      // The index is switched first so that the key list fields (name type, then classification)
      // match the index order; each key is a single byte.
      SetIndex(TSAPIConst.cIdxIDNameClass);
      byte[] nameTypeBytes = new byte[1];
      nameTypeBytes[0] = nameType;
      lookup = NewKeyLookupList(TSAPIConst.cFldNameType, nameTypeBytes, 1);
      byte[] nameClassBytes = new byte[1];
      nameClassBytes[0] = nameClass;
      AddToKeyLookupList(lookup, TSAPIConst.cFldClssfctn, nameClassBytes, 1);
      // The same list is both the start and the end of the range, so only records whose name type
      // and classification both match are visited.
      SetRange(lookup, lookup);
    }

    public void SetNameTypeIndexAndOpenRange(byte nameType)
    {
      // Shortcut that uses classification 1; for example, SetNameTypeIndexAndOpenRange(3) behaves
      // like (3, 1).
      SetNameTypeIndexAndOpenRange(nameType, 1);
    }

    public bool ApplyNameDefault(string nickName1)
    {
      // The native defaults are applied to the current record for the given nickname, and the
      // error state is checked right after the call, before the result is returned.
      bool result = TSDBAP32Wrapper.DB_TSApplyNameDefaults(table, nickName1);
      TSError.CheckError(true);
      return result;
    }

    public void AddRates(int rateTableId)
    {
      // The rate fields are added to this table's view under the given table id, from
      // cFldRLvIDRate1 to cFldRLvIDRate20.
      AddRangeOfFieldsToView(rateTableId, TSAPIConst.cFldRLvIDRate1, TSAPIConst.cFldRLvIDRate20);
    }

    public void FillRates(NameBaseDataClass record, int tableId)
    {
      // A separate rate-level table handle is used so that this table's current position and view
      // are not disturbed.
      TSAPITable rateTable = new TSAPITable(database, TSAPIConst.cTblIDRateLevel);
      // The rate-level row has the same record id as the name record; if it is not found, R1 to
      // R20 keep their earlier values.
      if (rateTable.GotoRecordID(Convert.ToInt32(record.RECID), 1))
      {
        // The twenty rate fields are assumed to have consecutive ids, so Rn reads cFldRLvIDRate1 +
        // (n - 1): R5 reads cFldRLvIDRate1 + 4.
        record.R1 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1, 13);
        record.R2 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 1, 13);
        record.R3 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 2, 13);
        record.R4 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 3, 13);
        record.R5 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 4, 13);
        record.R6 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 5, 13);
        record.R7 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 6, 13);
        record.R8 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 7, 13);
        record.R9 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 8, 13);
        record.R10 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 9, 13);
        record.R11 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 10, 13);
        record.R12 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 11, 13);
        record.R13 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 12, 13);
        record.R14 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 13, 13);
        record.R15 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 14, 13);
        record.R16 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 15, 13);
        record.R17 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 16, 13);
        record.R18 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 17, 13);
        record.R19 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 18, 13);
        record.R20 = rateTable.GetFieldAsString(TSAPIConst.cFldRLvIDRate1 + 19, 13);
      }
      // The rate table is released whether or not the record was found.
      rateTable.ReleaseTable();
    }

    public void SetRates(NameBaseDataClass record)
    {
      TSAPITable rateTable = new TSAPITable(database, TSAPIConst.cTblIDRateLevel);
      // Opens the row in mode 2, as the other write paths in this code do, and writes nothing if
      // the row is missing; each Rn string goes to the same offset that FillRates reads it from.
      if (rateTable.GotoRecordID(Convert.ToInt32(record.RECID), 2))
      {
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1, record.R1);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 1, record.R2);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 2, record.R3);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 3, record.R4);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 4, record.R5);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 5, record.R6);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 6, record.R7);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 7, record.R8);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 8, record.R9);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 9, record.R10);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 10, record.R11);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 11, record.R12);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 12, record.R13);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 13, record.R14);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 14, record.R15);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 15, record.R16);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 16, record.R17);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 17, record.R18);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 18, record.R19);
        rateTable.SetFloatStringField(TSAPIConst.cFldRLvIDRate1 + 19, record.R20);
        rateTable.UnlockRecord();
        rateTable.SaveRecord();
      }
      rateTable.ReleaseTable();
    }
  }
}
