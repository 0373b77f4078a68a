/*
 * Works on the client reference table. It reads rows into ReferenceDataClass, lists references for
 * sync, and sorts rows into added or updated by comparing them with the sync records in
 * DataSyncManager. It also writes new and edited references back. Both GetReferences(true) and
 * GetChangedReferences read clientTemplateIDs, so SetupClientTemplateIDs has to succeed before
 * they run. Rows are skipped when they are inactive or when CLTID is "0". They are also skipped
 * when their client has no sync record and is not a template; that client id is then kept in
 * clientsToSkip so later rows for it are skipped without a new lookup.
 */
using System;
using System.Collections.Generic;
using TSAPIDatabase;
using lorneDex.DataModel;
using lorneDex.DataSync;

namespace lorneDex.TimeslipsAPI
{
  public class ReferenceTableClass : TSAPITable
  {
    /// <summary>
    /// Ids of template clients, filled by SetupClientTemplateIDs; null until that call. These ids
    /// let references to template clients pass even when the client has no sync record.
    /// </summary>
    private List<int> clientTemplateIDs;

    public ReferenceTableClass(IntPtr database) : base(database, TSAPIConst.cTblIDClientRef)
    {
    }

    /// <summary>
    /// Opens a temporary client table and returns true only when at least one template id was
    /// found. The finally block releases the client table on every path, including the rethrow
    /// after the message is written to the console. An invalid client table gives false and leaves
    /// clientTemplateIDs as it was.
    /// </summary>
    public bool SetupClientTemplateIDs()
    {
      ClientTableClass clientTable = new ClientTableClass(database);
      if (clientTable.Valid())
      {
        try
        {
          clientTemplateIDs = clientTable.GetTemplateIDs();
          return (clientTemplateIDs != null && clientTemplateIDs.Count > 0);
        }
        catch (Exception exception)
        {
          Console.WriteLine(exception.Message);
          throw exception;
        }
        finally
        {
          clientTable.ReleaseTable();
        }
      }
      else
      {
        return false;
      }
    }

    public ReferenceDataClass CommonGetReference()
    {
      ReferenceDataClass reference = new ReferenceDataClass();

      // Record id and edit count are read as strings and converted with Convert.ToInt32.
      reference.RECID = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
      reference.EDITCOUNT = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));
      reference.NN1 = GetFieldAsString(TSAPIConst.cFldCliRefName1, 16);
      reference.NN2 = GetFieldAsString(TSAPIConst.cFldCliRefName2, 16);
      reference.CLTID = GetFieldAsString(TSAPIConst.cFldCliRefID, 1);

      // duplicate keys don't work in dictionaries, so enforce RQRefNN being unique based on RecID
      if (reference.NN2 == null || reference.NN2.Length == 0)
      {
        // For example, a row with RECID 42 and an empty NN2 gets NN2 "42".
        reference.NN2 = reference.RECID.ToString();
      }

      return reference;
    }

    public ReferenceDataClass GetReference()
    {
      return CommonGetReference();
    }

    public ReferenceDataClass GetReferenceById(Int64 recordId)
    {
      // Convert.ToInt32 throws OverflowException for ids outside the int range; if the record is
      // not found, the result is null.
      if (!GotoRecordID(Convert.ToInt32(recordId), 1))
      {
        return null;
      }
      return CommonGetReference();
    }

    public List<ReferenceDataClass> GetReferences(bool onlineSync)
    {
      AddAllFieldsToView();
      List<String> clientsToSkip = new List<String>();
      List<ReferenceDataClass> references = new List<ReferenceDataClass>();
      // Rows are read in table order from the first one; the loop stops when Next returns 0 or
      // less.
      if (BeforeFirst())
      {
        if (First(1) != 0)
        {
          do
          {
            // "1" is the default, so a row whose active field cannot be read (the read throws) is
            // treated as active.
            String Active = "1";
            try
            {
              Active = GetFieldAsString(1004, 3);
            }
            catch
            {
            }
            if (Active.Equals("1"))
            {
              ReferenceDataClass reference = CommonGetReference();
              if (!reference.CLTID.Equals("0"))
              {
                // Without online sync, every active row with a nonzero client id is returned; with
                // online sync, only rows whose client is synced or is a template are returned.
                if (onlineSync)
                {
                  if (!clientsToSkip.Contains(reference.CLTID))
                  {
                    // int.Parse throws if CLTID is not numeric.
                    int templateIDTest = int.Parse(reference.CLTID);
                    SyncDataClass client = DataSyncManager.Instance.FindSyncRecordByRecId("CLIENT", templateIDTest);
                    // Only rejected clients are cached, so an accepted client is looked up again
                    // for each of its references.
                    if (client == null && !clientTemplateIDs.Contains(templateIDTest))
                    {
                      clientsToSkip.Add(reference.CLTID);
                    }
                    else
                    {
                      references.Add(reference);
                    }
                  }
                }
                else
                {
                  references.Add(reference);
                }
              }
            }
          }
          while (Next(1) > 0);
        }
      }
      return references;
    }

    /// <summary>
    /// Returns (added, updated, accepted record ids, success). The third list holds the id of every
    /// accepted row, changed or not. Success is false when the table is invalid or Next returns
    /// -100, and the lists then hold only the rows gathered up to that point.
    /// </summary>
    public Tuple<List<ReferenceDataClass>, List<ReferenceDataClass>, List<int>, bool> GetChangedReferences()
    {
      List<ReferenceDataClass> addReferences = new List<ReferenceDataClass>();
      List<ReferenceDataClass> updateReferences = new List<ReferenceDataClass>();
      List<int> deleteReferences = new List<int>();
      List<String> clientsToSkip = new List<String>();

      AddAllFieldsToView();
      if (!Valid())
      {
        return Tuple.Create(addReferences, updateReferences, deleteReferences, false);
      }

      BeforeFirst();
      if (!Valid())
      {
        return Tuple.Create(addReferences, updateReferences, deleteReferences, false);
      }

      int status = Next(1);
      // -100 is treated as failure, 0 as the end of the table, and any other value as a row to
      // process.
      if (status == -100)
      {
        return Tuple.Create(addReferences, updateReferences, deleteReferences, false);
      }

      while (status != 0)
      {
        String Active = "1";
        try
        {
          Active = GetFieldAsString(1004, 3);
        }
        catch
        {
        }
        if (Active.Equals("1"))
        {

          ReferenceDataClass reference = GetReference();
          if (!Valid())
          {
            return Tuple.Create(addReferences, updateReferences, deleteReferences, false);
          }

          if (!reference.CLTID.Equals("0"))
          {
            int recId = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
            int editCount = Convert.ToInt32(GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));
            if (!clientsToSkip.Contains(reference.CLTID))
            {
              int templateIDTest = int.Parse(reference.CLTID);
              SyncDataClass client = DataSyncManager.Instance.FindSyncRecordByRecId("CLIENT", templateIDTest);
              if (client == null && !clientTemplateIDs.Contains(templateIDTest))
              {
                clientsToSkip.Add(reference.CLTID); // avoid badly formed clients
              }
              else
              {
                deleteReferences.Add(recId); // to check for deletes
                SyncDataClass dataSync = DataSyncManager.Instance.FindSyncRecordByRecId("REFERENCE", recId);
                if (dataSync != null)
                {
                  // A row counts as updated only when its edit count differs from the one stored
                  // in its sync record; for example, stored 3 and current 4 gives an update. When
                  // the counts are equal, the row appears only in the id list.
                  if (dataSync.EDITCOUNT != editCount)
                  {
                    reference.newRecord = false;
                    reference.onlineId = dataSync.ONLINEID;
                    // An empty ADDRECORDID is turned into null, so callers only need to test for
                    // null.
                    if (dataSync.ADDRECORDID != null && dataSync.ADDRECORDID.Length > 0)
                    {
                      reference.addRecordId = dataSync.ADDRECORDID;
                    }
                    else
                    {
                      reference.addRecordId = null;
                    }
                    updateReferences.Add(reference);
                  }
                }
                else
                {
                  // A row with no REFERENCE sync record is reported as new.
                  reference.newRecord = true;
                  reference.addRecordId = null;
                  addReferences.Add(reference);
                }
              }
            }
          }
        }
        status = Next(1);
        if (status == -100)
        {
          return Tuple.Create(addReferences, updateReferences, deleteReferences, false);
        }
      }

      return Tuple.Create(addReferences, updateReferences, deleteReferences, true);
    }

    private void CommonSetupReference(ReferenceDataClass reference)
    {
      SetStringField(TSAPIConst.cFldCliRefName1, reference.NN1);
      SetStringField(TSAPIConst.cFldCliRefName2, reference.NN2);
      // Convert.ToInt32 on a string: a null CLTID becomes 0, and text that is not numeric throws
      // FormatException.
      SetIntField(TSAPIConst.cFldCliRefID, Convert.ToInt32(reference.CLTID));
    }

    private void CommonSetupReferenceJoinedTables(ReferenceDataClass reference)
    {
    }

    /// <summary>
    /// The saved row is read back so that RECID and EDITCOUNT come from the database. The online
    /// fields are then copied over from the input because CommonSetupReference does not write them.
    /// The result is null when NewRecord or SaveRecord fails.
    /// </summary>
    public ReferenceDataClass CreateReference(ReferenceDataClass reference)
    {
      if (NewRecord())
      {
        CommonSetupReference(reference);
        if (SaveRecord())
        {
          CommonSetupReferenceJoinedTables(reference);
          ReferenceDataClass addReference = GetReference();
          addReference.onlineId = reference.onlineId;
          addReference.onlineIdRequested = reference.onlineIdRequested;
          addReference.addRecordId = reference.addRecordId;
          return addReference;
        }
      }

      return null;
    }

    public List<ReferenceDataClass> CreateReferences(List<ReferenceDataClass> references)
    {
      List<ReferenceDataClass> addedReferences = new List<ReferenceDataClass>();
      // References that could not be created are left out without notice, so the result can be
      // shorter than the input and does not say which ones failed.
      foreach (ReferenceDataClass reference in references)
      {
        ReferenceDataClass addedReference = CreateReference(reference);
        if (addedReference != null)
        {
          addedReferences.Add(addedReference);
        }
      }
      return addedReferences;
    }

    public ReferenceDataClass UpdateReference(ReferenceDataClass reference)
    {
      // Opens the row in mode 2 and unlocks it after saving whether or not the save worked. The
      // result is null when the row is missing or the save fails; otherwise it is the row as read
      // back, with the input's online fields.
      if (GotoRecordID(Convert.ToInt32(reference.RECID), 2))
      {
        CommonSetupReference(reference);
        bool saved = SaveRecord();
        UnlockRecord();
        if (!saved)
        {
          return null;
        }

        CommonSetupReferenceJoinedTables(reference);

        ReferenceDataClass updateReference = GetReference();
        updateReference.onlineId = reference.onlineId;
        updateReference.onlineIdRequested = reference.onlineIdRequested;
        updateReference.addRecordId = reference.addRecordId;
        return updateReference;
      }

      return null;
    }

    public List<ReferenceDataClass> UpdateReferences(List<ReferenceDataClass> references)
    {
      List<ReferenceDataClass> updatedReferences = new List<ReferenceDataClass>();
      foreach (ReferenceDataClass reference in references)
      {
        // As with CreateReferences, failed updates are left out of the result.
        ReferenceDataClass updatedReference = UpdateReference(reference);
        if (updatedReference != null)
        {
          updatedReferences.Add(updatedReference);
        }
      }
      return updatedReferences;
    }
  }
}
