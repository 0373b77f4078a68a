/*
 * Reads and writes slip-extra rows, which hold a record id, an attachment link and an
 * include-on-bill flag. The constructor stores the record count in numRecords once. Creating a row
 * takes two passes: a new record is saved, opened again by the id it now has, and written again
 * with the caller's recId before being read back. Updates open the row in mode 2 and unlock it
 * after saving.
 */
using System;
using TSAPIDatabase;
using lorneDex.DataModel;

namespace lorneDex.TimeslipsAPI
{
  public class SlipExtraTableClass : TSAPITable
  {
    public SlipExtraTableClass(IntPtr database) : base(database, TSAPIConst.cTblIDSlipExtra)
    {
      // Counted once, when the table is built; the create method below does not update it.
      numRecords = GetNumRecords();
    }

    public override void AddAllFieldsToView()
    {
      // Only these three fields are in the view, and the base field set is not added.
      AddFieldToView(tableId, TSAPIConst.cFldAllIDRecord);
      AddFieldToView(tableId, TSAPIConst.cFldSlpExtraAttachmentLink);
      AddFieldToView(tableId, TSAPIConst.cFldSlpExtraIncludeOnBill);
    }

    public SlipExtraDataClass CommonGetSlipExtra()
    {
      SlipExtraDataClass slipExtra = new SlipExtraDataClass();

      slipExtra.recId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
      slipExtra.attachmentLink = GetFieldAsString(TSAPIConst.cFldSlpExtraAttachmentLink, 16);
      slipExtra.includeOnBill = GetFieldAsBoolean(TSAPIConst.cFldSlpExtraIncludeOnBill);

      return slipExtra;
    }

    public SlipExtraDataClass GetSlipExtraById(Int64 recordId)
    {
      if (!GotoRecordID(Convert.ToInt32(recordId), 1))
      {
        return null;
      }

      return CommonGetSlipExtra();
    }

    private void CommonSetupSlipExtra(SlipExtraDataClass slipExtra)
    {
      SetIntField(TSAPIConst.cFldAllIDRecord, slipExtra.recId);

      // A null attachment link leaves the stored link unchanged; include-on-bill is always
      // written.
      if (slipExtra.attachmentLink != null)
      {
        SetStringField(TSAPIConst.cFldSlpExtraAttachmentLink, slipExtra.attachmentLink);
      }

      SetBooleanField(TSAPIConst.cFldSlpExtraIncludeOnBill, slipExtra.includeOnBill);
    }

    public SlipExtraDataClass CreateSlipExtra(SlipExtraDataClass slipExtra)
    {
      if (NewRecord())
      {
        // The caller's recId is kept before the first write so that it can be written again on the
        // second pass, after the row has been reopened by the id it was saved under.
        int recordId = slipExtra.recId;
        CommonSetupSlipExtra(slipExtra);
        SaveRecord();
        SlipExtraDataClass createdSlipExtra = CommonGetSlipExtra();
        // The result is null when NewRecord fails or the saved row cannot be reopened.
        if (GotoRecordID(Convert.ToInt32(createdSlipExtra.recId), 2))
        {
          slipExtra.recId = recordId;
          CommonSetupSlipExtra(slipExtra);
          SaveRecord();
          UnlockRecord();
          
          return CommonGetSlipExtra();
        }
      }

      return null;
    }

    public SlipExtraDataClass UpdateSlipExtra(SlipExtraDataClass slipExtra)
    {
      if (GotoRecordID(Convert.ToInt32(slipExtra.recId), 2))
      {
        CommonSetupSlipExtra(slipExtra);
        bool saved = SaveRecord();
        UnlockRecord();

        // The unlock happens before this check; a failed save gives null instead of a row read
        // back from the table.
        return saved ? CommonGetSlipExtra() : null;
      }

      return null;
    }
  }
}
