/*
 * Reads and writes note rows attached to slips. Each row stores the owning table id, which this
 * code always sets to cTblIDSlips, and the slip's record id. To find the notes for one slip, the
 * code builds start and end key lookup lists on cIdxIDNotesTblTableID, each holding that table id
 * and slip id. The instance owns both native handles: it disposes them before rebuilding them, in
 * ReleaseTable, and after each lookup.
 */
using System;
using System.Text;
using TSAPIDatabase;
using lorneDex.DataModel;

namespace lorneDex.TimeslipsAPI
{
  public class SlipNotesTableClass : TSAPITable
  {
    /// <summary>
    /// Native range bounds; IntPtr.Zero means that no list is held.
    /// </summary>
    private IntPtr startLookup = IntPtr.Zero;
    private IntPtr endLookup = IntPtr.Zero;

    public SlipNotesTableClass(IntPtr database) : base(database, TSAPIConst.cTblIDNotes)
    {

    }

    public override bool ReleaseTable()
    {
      if (startLookup != IntPtr.Zero)
      {
        DisposeKeyLookupList(startLookup);
      }

      if (endLookup != IntPtr.Zero)
      {
        DisposeKeyLookupList(endLookup);
      }

      return base.ReleaseTable();
    }

    public void SetSlipIdRange(int slipId)
    {
      // Old lists are disposed before new ones are built, so calling this again does not leave
      // earlier handles allocated.
      if (startLookup != IntPtr.Zero)
      {
        DisposeKeyLookupList(startLookup);
      }

      if (endLookup != IntPtr.Zero)
      {
        DisposeKeyLookupList(endLookup);
      }

      SetIndex(TSAPIConst.cIdxIDNotesTblTableID);
      // The table id is passed as 4 bytes and the slip id as all the bytes BitConverter returns,
      // in the machine's byte order.
      byte[] tableIdBytes = BitConverter.GetBytes(TSAPIConst.cTblIDSlips);
      startLookup = NewKeyLookupList(TSAPIConst.cFldNotesTableID, tableIdBytes, 4);
      byte[] slipIdBytes = BitConverter.GetBytes(slipId);
      AddToKeyLookupList(startLookup, TSAPIConst.cFldNotesTableRecordID, slipIdBytes, slipIdBytes.Length);
      endLookup = NewKeyLookupList(TSAPIConst.cFldNotesTableID, tableIdBytes, 4);
      AddToKeyLookupList(endLookup, TSAPIConst.cFldNotesTableRecordID, slipIdBytes, slipIdBytes.Length);
      // Start and end carry the same two keys, so the range covers only notes whose table id and
      // slip id both match; for example, slip 57 gives (cTblIDSlips, 57) at both ends.
      SetRange(startLookup, endLookup);
    }

    public override void AddAllFieldsToView()
    {
      AddFieldToView(tableId, TSAPIConst.cFldAllIDRecord);
      AddFieldToView(tableId, TSAPIConst.cFldNotesTableID);
      AddFieldToView(tableId, TSAPIConst.cFldNotesTableRecordID);
      AddFieldToView(tableId, TSAPIConst.cFldNotesNotes);
    }

    public SlipNotesDataClass CommonGetSlipNotes()
    {
      SlipNotesDataClass slipNotes = new SlipNotesDataClass();

      slipNotes.recId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
      // The slip id is read from the record-id field in the notes table, not from a field of the
      // slip.
      slipNotes.slipId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldNotesTableRecordID, 1));
      slipNotes.notes = GetFieldAsString(TSAPIConst.cFldNotesNotes, 17);

      return slipNotes;
    }

    /// <summary>
    /// Returns only the first note for the slip, or null. The lookups are freed here and their
    /// fields cleared, so a later SetSlipIdRange or ReleaseTable does not dispose them again.
    /// </summary>
    public SlipNotesDataClass GetSlipNotesBySlipId(Int64 slipId)
    {
      AddAllFieldsToView();
      // The slip id is narrowed to int, and Convert.ToInt32 throws if it does not fit.
      SetSlipIdRange(Convert.ToInt32(slipId));
      BeforeFirst();

      if (First(1) != 0)
      {
        SlipNotesDataClass slipNotes = CommonGetSlipNotes();
        DisposeKeyLookupList(startLookup);
        DisposeKeyLookupList(endLookup);
        startLookup = endLookup = IntPtr.Zero;
        return slipNotes;
      }
      else
      {
        DisposeKeyLookupList(startLookup);
        DisposeKeyLookupList(endLookup);
        startLookup = endLookup = IntPtr.Zero;
        return null;
      }
    }

    private void CommonSetupSlipNotes(SlipNotesDataClass slipNotes)
    {
      SetIntField(TSAPIConst.cFldAllIDRecord, slipNotes.recId);
      // Every row written here is tagged as a slip note, whatever table the caller had in mind.
      SetIntField(TSAPIConst.cFldNotesTableID, TSAPIConst.cTblIDSlips);
      SetIntField(TSAPIConst.cFldNotesTableRecordID, slipNotes.slipId);

      // Notes are written only when they are not empty, so saving with null or "" leaves the
      // stored text unchanged.
      if (slipNotes.notes != null && slipNotes.notes.Length > 0)
      {
        SetStringField(TSAPIConst.cFldNotesNotes, slipNotes.notes);
      }
    }

    public SlipNotesDataClass CreateSlipNotes(SlipNotesDataClass slipNotes)
    {
      if (NewRecord())
      {
        // First pass: the row is saved and read back to learn its record id, then reopened in mode
        // 2 and written again. The second write uses the read-back values with the caller's
        // slipId. The result is null when NewRecord fails or the row cannot be reopened.
        CommonSetupSlipNotes(slipNotes);
        SaveRecord();
        SlipNotesDataClass createdslipNotes = CommonGetSlipNotes();
        if (GotoRecordID(Convert.ToInt32(createdslipNotes.recId), 2))
        {
          createdslipNotes.slipId = slipNotes.slipId;
          CommonSetupSlipNotes(createdslipNotes);
          SaveRecord();
          UnlockRecord();
          return CommonGetSlipNotes();
        }
      }

      return null;
    }

    public SlipNotesDataClass UpdateSlipNotes(SlipNotesDataClass slipNotes)
    {
      // Returns the row as read back after saving and unlocking; the result is null only when the
      // record cannot be opened in mode 2.
      if (GotoRecordID(Convert.ToInt32(slipNotes.recId), 2))
      {
        CommonSetupSlipNotes(slipNotes);
        SaveRecord();
        UnlockRecord();

        return CommonGetSlipNotes();
      }

      return null;
    }
  }
}
