/*
 * Tests the sync-database rows kept for each record type. The rows are inserted and then updated
 * either by record id or by token, and read back by record id or through SQL queries. Values
 * holding single and double quotes check that text survives the SQL unchanged. All tests share
 * DataSyncManager.Instance, so each uses its own id range, and the slip query filters to that
 * range.
 */
using System;
using System.Linq;

using lorneDex.DataModel;
using lorneDex.DataSync;
using Xunit;

namespace lorneDex.Tests
{
    public class SyncDatabaseTests
    {
        private readonly DataSyncManager manager;

        public SyncDatabaseTests()
        {
            TestEnvironment.Ensure();
            manager = DataSyncManager.Instance;
        }

        [Fact]
        public void NameTableRowsAreInsertedUpdatedAndFoundByRecId()
        {
            // Four name-table record types share one loop; record i goes to table i with record id
            // 9100 + i.
            BaseDataClass[] records = { new ClientDataClass(), new ActivityDataClass(), new ReferenceDataClass(), new InfoDataClass() };
            string[] tables = { "CLIENT", "ACTIVITY", "REFERENCE", "INFO" };
            for (int i = 0; i < records.Length; i++)
            {
                BaseDataClass record = records[i];
                record.RECID = 9100 + i;
                record.EDITCOUNT = 1;
                record.onlineId = "O'Brien " + i;
                ((dynamic) record).InsertIntoSyncDatabase();
                record.EDITCOUNT = 2;
                // Apostrophes in the online and add ids check that quoted text survives both the
                // insert and the update.
                record.addRecordId = "add 'quoted'";
                ((dynamic) record).UpdateSyncDatabaseByRecId();

                SyncDataClass row = manager.FindSyncRecordByRecId(tables[i], record.RECID);
                Assert.Equal(2, row.EDITCOUNT);
                Assert.Equal("O'Brien " + i, row.ONLINEID);
                Assert.Equal("add 'quoted'", row.ADDRECORDID);
            }
            // A record id never inserted gives null rather than a row.
            Assert.Null(manager.FindSyncRecordByRecId("CLIENT", 9199));
        }

        [Fact]
        public void UserRowsKeepTheApprovalFlag()
        {
            UserDataClass user = new UserDataClass() { RECID = 9200, EDITCOUNT = 5, onlineId = "u'1", REQAPPROVAL = 1 };
            user.InsertIntoSyncDatabase();
            // The approval flag is stored on insert and replaced on update.
            Assert.Equal(1, manager.FindUserSyncRecordByRecId(9200).REQAPPROVAL);

            user.REQAPPROVAL = 0;
            user.EDITCOUNT = 6;
            user.UpdateSyncDatabaseByRecId();

            SyncUserClass row = manager.FindUserSyncRecordByRecId(9200);
            Assert.Equal(0, row.REQAPPROVAL);
            Assert.Equal(6, row.EDITCOUNT);
            Assert.Equal("u'1", row.ONLINEID);
            Assert.Null(manager.FindUserSyncRecordByRecId(9299));
        }

        [Fact]
        public void SlipRowsKeepTheAttachmentFlagForTheAttachmentQuery()
        {
            SlipDataClass withPhoto = new SlipDataClass() { RECID = 9300, EDITCOUNT = 1, onlineId = "s'1", attachmentName = "s1.jpeg", timestamp = new DateTime(2024, 5, 6, 7, 8, 9) };
            SlipDataClass withoutPhoto = new SlipDataClass() { RECID = 9301, EDITCOUNT = 1, onlineId = "s2" };
            withPhoto.InsertIntoSyncDatabase();
            withoutPhoto.InsertIntoSyncDatabase();
            withoutPhoto.attachmentName = "later.jpeg";
            withoutPhoto.EDITCOUNT = 2;
            withoutPhoto.UpdateSyncDatabaseByRecId();
            withPhoto.attachmentName = null;
            // Clearing attachmentName on update clears the attachment flag, and setting it on
            // update sets the flag.
            withPhoto.UpdateSyncDatabaseByRecId();

            // The filter to this test's id range drops slips that other tests may have flagged.
            var flagged = manager.QuerySlipSyncTable("Select * FROM SLIP WHERE ATTACHMENT == 1").Where(s => s.RECID >= 9300 && s.RECID < 9400).ToList();

            SyncSlipClass row = Assert.Single(flagged);
            Assert.Equal(9301, row.RECID);
            Assert.Equal(2, row.EDITCOUNT);
            Assert.True(row.ATTACHMENT);
            SyncSlipClass unflagged = manager.QuerySlipSyncTable("Select * FROM SLIP WHERE RECID == 9300").Single();
            Assert.False(unflagged.ATTACHMENT);
            // The timestamp, whole seconds only, reads back unchanged.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), unflagged.TIMESTAMP);
            Assert.Equal("s'1", manager.FindSyncRecordByRecId("SLIP", 9300).ONLINEID);
        }

        [Fact]
        public void AbbreviationRowsAreUpdatedByToken()
        {
            AbbreviationDataClass abbreviation = new AbbreviationDataClass() { RECID = 9400, TOKEN = "it's", DESC = "say \"it's\"", onlineId = "a1" };
            abbreviation.InsertIntoSyncDatabase();
            // In SQL the double quotes name the DESC column, a keyword, and the doubled single
            // quote stands for the apostrophe in the value.
            manager.ExecuteSqlOnSyncDatabase("UPDATE ABBREVIATION SET EDITCOUNT = 5 WHERE \"DESC\" = 'say \"it''s\"'");
            Assert.Equal(5, manager.FindSyncRecordByRecId("ABBREVIATION", 9400).EDITCOUNT);
            abbreviation.RECID = 9401;
            abbreviation.DESC = "changed";
            // The row is found through its TOKEN and its record id rewritten, so id 9400 has no
            // row afterwards while the online id stays.
            abbreviation.UpdateSyncDatabaseByToken();

            Assert.Null(manager.FindSyncRecordByRecId("ABBREVIATION", 9400));
            Assert.Equal("a1", manager.FindSyncRecordByRecId("ABBREVIATION", 9401).ONLINEID);
        }
    }
}
