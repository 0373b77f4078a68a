/*
 * Exercises the host table wrappers against the database already opened by the shared sync
 * manager: users, clients, activities, references, abbreviations, slips, the info record and a raw
 * table. Each test builds a table object on the one shared database handle, calls it and releases
 * it. The change-scan tests first write rows straight into the sync database with Track and
 * Untrack, so the scan compares host edit counts against a known state. Settings shared through
 * the manager are changed only inside try/finally blocks, so later tests see the old values again.
 * Records a test creates are deleted by that test before it releases its table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using lorneDex.DataModel;
using lorneDex.DataSync;
using lorneDex.TimeslipsAPI;
using TSAPIDatabase;
using Xunit;

namespace lorneDex.Tests
{
    /// <summary>
    /// The host tables read and written through the table classes on the database DataSyncManager
    /// opened (a copy of the sample database). Each test sets the sync rows it relies on.
    /// </summary>
    public class HostTablesTests
    {
        /// <summary>
        /// The process-wide singleton, so settings changed here are seen by every test that shares
        /// it.
        /// </summary>
        private readonly DataSyncManager manager;
        /// <summary>
        /// Native handle of the open host database; every table object in these tests is built on
        /// it.
        /// </summary>
        private readonly IntPtr database;

        public HostTablesTests()
        {
            // Runs before the singleton is read, so the manager and its database handle come from
            // the prepared test environment.
            TestEnvironment.Ensure();
            manager = DataSyncManager.Instance;
            database = manager.timeslipsDatabaseManager.database;
        }

        private static string Day(int year, int month, int day)
        {
            // Counts whole days from 1900-01-01 and adds 2, giving the day number the slip date
            // fields hold. Example: 2024-01-01 is 124*365 + 30 leap days = 45290 days on, and
            // 2024-03-04 is 63 more, 45353, so Day(2024, 3, 4) returns "45355".
            return ((new DateTime(year, month, day) - new DateTime(1900, 1, 1)).Days + 2).ToString();
        }

        /// <summary>
        /// Makes the sync database hold one row for the record, with the given edit count.
        /// </summary>
        private void Track(string table, long recId, int editCount, string onlineId)
        {
            // Removing any old row first keeps the insert from leaving two rows for one record.
            Untrack(table, recId);
            // The USER table has an extra REQAPPROVAL column, which gets 0 in the value list
            // below.
            string approval = (table == "USER") ? ", REQAPPROVAL" : "";
            // Values are pasted into the SQL text. Track("CLIENT", 11, 1, "c-11") runs INSERT INTO
            // CLIENT (RECID, EDITCOUNT, ONLINEID, ADDRECORDID) VALUES (11, 1, 'c-11', '').
            manager.ExecuteSqlOnSyncDatabase("INSERT INTO " + table + " (RECID, EDITCOUNT, ONLINEID, ADDRECORDID" + approval + ") VALUES ("
                + recId + ", " + editCount + ", '" + onlineId + "', ''" + ((table == "USER") ? ", 0" : "") + ")");
        }

        private void Untrack(string table, params long[] recIds)
        {
            // The ids are joined with commas, so Untrack("CLIENT", 11, 12) runs DELETE FROM CLIENT
            // WHERE RECID IN (11,12).
            manager.ExecuteSqlOnSyncDatabase("DELETE FROM " + table + " WHERE RECID IN (" + string.Join(",", recIds) + ")");
        }

        private static List<long> Ids<T>(IEnumerable<T> records) where T : BaseDataClass
        {
            // Reduces records to their ids so tests can check which records a call returned.
            return records.Select(r => r.RECID).ToList();
        }

        /// <summary>
        /// Saves the note-sync and slip-limit settings, sets them for the action, returns the
        /// action's result and restores the saved values in finally. The restore also runs when an
        /// assertion inside the action throws.
        /// </summary>
        private T WithSlipSettings<T>(bool useLimit, int limit, Func<T> action)
        {
            bool oldNotes = manager.settings.syncNotes;
            bool oldUseLimit = manager.settings.useSlipCheckLimit;
            int oldLimit = manager.settings.slipCheckLimit;
            // Notes are always synced inside the action; the slip tests check the notes field.
            manager.settings.syncNotes = true;
            manager.settings.useSlipCheckLimit = useLimit;
            manager.settings.slipCheckLimit = limit;
            try
            {
                return action();
            }
            finally
            {
                manager.settings.syncNotes = oldNotes;
                manager.settings.useSlipCheckLimit = oldUseLimit;
                manager.settings.slipCheckLimit = oldLimit;
            }
        }

        [Fact]
        public void UsersComeBackWithTheirInfoAndRates()
        {
            // Each test makes its own table object and releases it. The returned list is still
            // read after ReleaseTable, so the records hold their values once the call returns.
            UserTableClass table = new UserTableClass(database);
            List<UserDataClass> users = table.GetUsers();
            table.ReleaseTable();

            UserDataClass alice = users.Single(u => u.NN1 == "AB");
            Assert.Equal("Alice Brown", alice.NAME);
            Assert.Equal("AB", alice.INITIALS);
            Assert.Equal("alice@example.com", alice.EMAIL);
            // Rates come back as text with two decimals. A rate level with no value gives null, as
            // R4 shows.
            Assert.Equal("125.00", alice.R1);
            Assert.Equal("95.00", alice.R2);
            Assert.Null(alice.R4);
            // An empty second nickname is replaced by the record id; inactive users are left out.
            Assert.Equal("2", users.Single(u => u.NN1 == "CD").NN2);
            Assert.DoesNotContain(users, u => u.NN1 == "EF");
        }

        [Fact]
        public void ClientsComeBackWithInfoRatesAndReferenceSetup()
        {
            ClientTableClass table = new ClientTableClass(database);
            List<ClientDataClass> clients = table.GetClients();
            // Only the template client's id, 10, is returned, as the last assertion checks.
            List<int> templates = table.GetTemplateIDs();
            table.ReleaseTable();

            ClientDataClass acme = clients.Single(c => c.NN1 == "Acme");
            Assert.Equal("Acme Corporation", acme.COMPNAME);
            Assert.Equal("1 Main Street", acme.ADD1);
            Assert.Equal("Suite 200", acme.ADD2);
            Assert.Equal("Springfield", acme.CITY);
            Assert.Equal("62701", acme.ZIP);
            Assert.Equal("555-0101", acme.PHONE2);
            Assert.Equal("billing@acme.example", acme.EMAIL);
            Assert.Equal("150.00", acme.R1);
            Assert.Equal("120.00", acme.R2);
            // Reference and rate defaults come back as strings, with YES and NO for flags.
            Assert.Equal("10", acme.TEMPLATEID);
            Assert.Equal("30", acme.REFDEF);
            Assert.Equal("YES", acme.REFRQ);
            Assert.Equal("2", acme.DEFRATESRC);
            Assert.Equal("1", acme.DEFRATELVL);
            Assert.Equal("NO", acme.DEFNOCHARGE);
            // Overhead is a bool; Gamma is the overhead client.
            Assert.False(acme.Overhead);

            Assert.Equal("YES", clients.Single(c => c.NN1 == "Beta").DEFNOCHARGE);
            Assert.Null(clients.Single(c => c.NN1 == "Beta").EMAIL);
            Assert.True(clients.Single(c => c.NN1 == "Gamma").Overhead);
            // The template and the closed client are not open clients.
            Assert.DoesNotContain(clients, c => c.NN1 == "TEMPLATE" || c.NN1 == "Delta");
            Assert.Equal(new List<int>() { 10 }, templates);
        }

        [Fact]
        public void TimeAndExpenseActivitiesComeBackWithDefaultsAndRates()
        {
            // The activity table id is passed in; time and expense activities come back from one
            // call, told apart by ISEXP.
            ActivityTableClass table = new ActivityTableClass(database, TSAPIConst.cTblIDActivityName);
            List<ActivityDataClass> activities = table.GetActivities();
            table.ReleaseTable();

            ActivityDataClass consult = activities.Single(a => a.NN1 == "CONSULT");
            Assert.Equal("NO", consult.ISEXP);
            Assert.Equal("Consultation with client", consult.DEFDSC);
            Assert.Equal("1", consult.DEFBS);
            Assert.Equal("0", consult.DEFHOLD);
            Assert.Equal("1:00:00", consult.DEFTIME);
            Assert.Equal("1", consult.RATETYPE);
            Assert.Equal("125.00", consult.R1);
            Assert.Equal("100.00", consult.R2);
            // A formatted (RTF) default description is turned into its text.
            Assert.Equal("Research and analysis", activities.Single(a => a.NN1 == "RESEARCH").DEFDSC.Trim());

            ActivityDataClass mileage = activities.Single(a => a.NN1 == "MILEAGE");
            Assert.Equal("YES", mileage.ISEXP);
            Assert.Equal("Mileage", mileage.DEFDSC);
            // Expense defaults use three decimals, while rates use two.
            Assert.Equal("1.000", mileage.DEFQTY);
            Assert.Equal("0.650", mileage.DEFPRICE);
            // An expense activity has no R1 rate, so it is null.
            Assert.Null(mileage.R1);
            Assert.Contains(activities, a => a.NN1 == "COPIES" && a.ISEXP == "YES");
        }

        [Fact]
        public void ReferencesLeaveOutInactiveClientlessAndUnsyncedClients()
        {
            ReferenceTableClass table = new ReferenceTableClass(database);
            // Must run before GetReferences, which keeps template references only once the
            // template client ids are known.
            Assert.True(table.SetupClientTemplateIDs());
            List<ReferenceDataClass> all = table.GetReferences(false);

            // CLTID is the owning client's record id; 11 is Acme.
            Assert.Equal("11", all.Single(r => r.NN1 == "ACME-WEB").CLTID);
            Assert.Equal("Annual audit", all.Single(r => r.NN1 == "BETA-AUDIT").NN2);
            // GENERAL's second nickname reads "32", which is its record id in the reference change
            // scan below.
            Assert.Equal("32", all.Single(r => r.NN1 == "GENERAL").NN2);
            Assert.DoesNotContain(all, r => r.NN1 == "NOCLIENT" || r.NN1 == "ACME-OLD");

            // Online, only references of synced clients and of templates are kept.
            Track("CLIENT", 11, 1, "c-11");
            // Client 11 is put in the sync database and client 12 taken out, so only Beta's
            // reference should drop out of the online list.
            Untrack("CLIENT", 12);
            List<ReferenceDataClass> online = table.GetReferences(true);
            table.ReleaseTable();
            Assert.Contains(online, r => r.NN1 == "ACME-WEB");
            Assert.Contains(online, r => r.NN1 == "GENERAL");
            Assert.DoesNotContain(online, r => r.NN1 == "BETA-AUDIT");
        }

        [Fact]
        public void AbbreviationsComeBackWithPlainAndFormattedDescriptions()
        {
            AbbreviationTableClass table = new AbbreviationTableClass(database);
            List<AbbreviationDataClass> abbreviations = table.GetAbbreviations();
            table.ReleaseTable();

            Assert.Equal("Meeting with", abbreviations.Single(a => a.TOKEN == "mtg").DESC);
            Assert.Equal("Telephone call", abbreviations.Single(a => a.TOKEN == "tc").DESC.Trim());
            Assert.Equal(2, abbreviations.Single(a => a.TOKEN == "tc").RECID);
        }

        [Fact]
        public void InfoClassReportsTheDatabaseIdRightsAndTerminology()
        {
            // Passed by ref and overwritten. It starts as the client e-mail field id and comes
            // back as the Phone4 field id, because the terminology for Phone4 is "E-mail" in this
            // database.
            int altEmailFieldId = TSAPIConst.cFldCltInfEmail;
            InfoDataClass info = InfoClass.GetInfoClass(manager.timeslipsDatabaseManager, ref altEmailFieldId);

            Assert.Equal("12345", info.DBID);
            Assert.Equal("YES", info.SEC_RATE);
            Assert.Equal("NO", info.SEC_RATESET);
            Assert.Equal("Client", info.TRM_CLIENT);
            Assert.Equal("Clients", info.TRM_CLIENTS);
            Assert.Equal("References", info.TRM_REFS);
            Assert.Equal("E-mail", info.TRM_PHONE4);
            Assert.Equal(TSAPIConst.cFldCltInfPhone4, altEmailFieldId);
            // The same marker comes back as privateText when the database is opened directly at
            // the end of this class.
            Assert.Equal("~", info.PTI);
        }

        [Fact]
        public void ClientSyncFiltersIncludeAndExcludeClients()
        {
            // Sets the filter string on the shared settings and returns the names GetClients
            // yields under it. The finally block restores the old string.
            Func<string, List<string>> included = filters =>
            {
                manager.settings.clientSyncFilters = filters;
                return manager.GetClients().Select(c => c.NN1).ToList();
            };
            string oldFilters = manager.settings.clientSyncFilters;
            try
            {
                // An empty filter string leaves every open client in, Gamma included.
                Assert.Contains("Gamma", included(""));

                // Each filter is field, negate flag, match mode and value. Here NN1 must start
                // with A.
                List<string> startingWithA = included("NN1,False,Start,A");
                Assert.Contains("Acme", startingWithA);
                Assert.DoesNotContain("Beta", startingWithA);

                // With the negate flag True, clients whose NN2 contains INT are left out, and only
                // Gamma is among them.
                List<string> notInternal = included("NN2,True,Contains,INT");
                Assert.Contains("Acme", notInternal);
                Assert.Contains("Beta", notInternal);
                Assert.DoesNotContain("Gamma", notInternal);

                // Filters joined by | must all hold. Only Acme starts with A and has no INT in
                // NN2. The Where keeps any other clients in the database out of the comparison.
                Assert.Equal(new List<string>() { "Acme" }, included("NN1,False,Start,A|NN2,True,Contains,INT").Where(n => n == "Acme" || n == "Beta" || n == "Gamma").ToList());

                // The changed-client scan leaves out the clients the filters leave out.
                manager.settings.clientSyncFilters = "NN1,False,Start,A";
                // Both clients are untracked, so without filters both would be new. The filter
                // then keeps 11 and drops 12.
                Untrack("CLIENT", 11, 12);
                ClientTableClass table = new ClientTableClass(database);
                // Reads the current filter string into the table object; it must come before
                // GetChangedClients.
                table.SetupFilters();
                var changed = table.GetChangedClients();
                table.ReleaseTable();
                Assert.Contains(11L, Ids(changed.Item1));
                Assert.DoesNotContain(12L, Ids(changed.Item1));
                // Item3 holds plain int ids, while the record lists hold long RECIDs, hence 12
                // here and 12L above.
                Assert.DoesNotContain(12, changed.Item3);
            }
            finally
            {
                manager.settings.clientSyncFilters = oldFilters;
            }
        }

        [Fact]
        public void GetSlipsReturnsTheUnbilledSlipsStartingInTheRange()
        {
            List<SlipDataClass> slips = WithSlipSettings(false, 0, () =>
            {
                SlipTableClass table = new SlipTableClass(database);
                // Both bounds are dates, and slips are picked by start date within them.
                List<SlipDataClass> found = table.GetSlips(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));
                table.ReleaseTable();
                return found;
            });

            List<long> ids = Ids(slips);
            Assert.Contains(3L, ids);
            Assert.Contains(4L, ids);
            Assert.Contains(5L, ids);
            Assert.DoesNotContain(1L, ids); // billed
            Assert.DoesNotContain(6L, ids); // April

            SlipDataClass time = slips.Single(s => s.RECID == 3);
            Assert.False(time.IsExpense);
            Assert.Equal(Day(2024, 3, 4), time.StartDate);
            Assert.Equal("Kick-off meeting", time.Desc);
            // Time and UnbillableTime are kept separately as whole numbers; 600 of this slip is
            // unbillable.
            Assert.Equal(5400, time.Time);
            Assert.Equal(600, time.UnbillableTime);
            Assert.Equal(150f, time.Rate);
            Assert.Equal(1, time.RateSource);
            Assert.Equal(11, time.ClientID);
            Assert.Equal(30, time.ReferenceID);
            Assert.False(time.WasBilled());

            SlipDataClass expense = slips.Single(s => s.RECID == 4);
            Assert.True(expense.IsExpense);
            // Expense slips carry quantity and price instead of time.
            Assert.Equal(42.5f, expense.Quantity);
            Assert.Equal(0.65f, expense.Price);

            SlipDataClass withExtras = slips.Single(s => s.RECID == 5);
            // Attachment flag, notes and Extra come from rows outside the slip row. Notes are read
            // because WithSlipSettings turns note sync on.
            Assert.True(withExtras.attachmentOnBill);
            Assert.Equal("Discussed the audit plan with the finance team.", withExtras.notes);
            Assert.Equal("Room 4", withExtras.Extra);
            Assert.True(withExtras.Hold);
        }

        [Fact]
        public void SlipLimitModeLooksOnlyAtTheLastSlips()
        {
            // A raw table is opened only to count the slips, so the limit can be set against the
            // real total.
            TSAPITable counter = new TSAPITable(database, TSAPIConst.cTblIDSlips);
            int total = counter.numRecords;
            counter.ReleaseTable();
            DateTime from = new DateTime(2024, 1, 1);
            DateTime to = new DateTime(2024, 12, 31);

            // The whole table: both scans skip the billed first slips and go on.
            var whole = WithSlipSettings(true, total, () =>
            {
                SlipTableClass table = new SlipTableClass(database);
                // The same table object serves both scans, so they run with one limit setting.
                var result = Tuple.Create(table.GetSlips(from, to), table.GetChangedSlips(from, to));
                table.ReleaseTable();
                return result;
            });
            Assert.Contains(3L, Ids(whole.Item1));
            Assert.Contains(6L, Ids(whole.Item1));
            Assert.DoesNotContain(1L, Ids(whole.Item1));
            // Item4 of a change scan reports that the scan ran without a table error.
            Assert.True(whole.Item2.Item4);
            Assert.Contains(3, whole.Item2.Item3);
            Assert.Contains(6, whole.Item2.Item3);
            Assert.DoesNotContain(1, whole.Item2.Item3);

            // The window starting at the fifth slip leaves out slips 3 and 4.
            List<long> recent = Ids(WithSlipSettings(true, total - 4, () =>
            {
                SlipTableClass table = new SlipTableClass(database);
                List<SlipDataClass> found = table.GetSlips(from, to);
                table.ReleaseTable();
                return found;
            }));
            Assert.Contains(5L, recent);
            Assert.Contains(6L, recent);
            Assert.DoesNotContain(3L, recent);
            Assert.DoesNotContain(4L, recent);
        }

        [Fact]
        public void GetChangedUsersReportsNewUpdatedAndSeenUsers()
        {
            UserTableClass table = new UserTableClass(database);
            List<UserDataClass> users = table.GetUsers();
            // Sets up three cases. User 1 has no sync row and counts as new. User 2's stored count
            // is one above the host's, so it counts as changed. User 4's count matches, so it is
            // unchanged.
            Untrack("USER", 1);
            Track("USER", 2, users.Single(u => u.RECID == 2).EDITCOUNT + 1, "u-2");
            Track("USER", 4, users.Single(u => u.RECID == 4).EDITCOUNT, "u-4");

            // The result holds new records in Item1, changed records in Item2, the scanned ids in
            // Item3 and success in Item4.
            var changed = table.GetChangedUsers();
            table.ReleaseTable();

            Assert.True(changed.Item4);
            Assert.True(changed.Item1.Single(u => u.RECID == 1).newRecord);
            // Changed records carry the online id from their sync row.
            Assert.Equal("u-2", changed.Item2.Single(u => u.RECID == 2).onlineId);
            Assert.DoesNotContain(4L, Ids(changed.Item1.Concat(changed.Item2)));
            // xUnit's Subset checks that the first set lies within the second, so the scanned ids
            // may only be 1, 2 and 4.
            Assert.Subset(new HashSet<int>(changed.Item3), new HashSet<int>() { 1, 2, 4 });
            // Record 3 is not among the scanned ids.
            Assert.DoesNotContain(3, changed.Item3);
        }

        [Fact]
        public void GetChangedClientsReportsNewUpdatedAndSeenClients()
        {
            ClientTableClass table = new ClientTableClass(database);
            List<ClientDataClass> clients = table.GetClients();
            Untrack("CLIENT", 11);
            // Same three cases as the user scan: 11 new, 12 changed by edit count, 13 unchanged.
            Track("CLIENT", 12, clients.Single(c => c.RECID == 12).EDITCOUNT + 1, "c-12");
            Track("CLIENT", 13, clients.Single(c => c.RECID == 13).EDITCOUNT, "c-13");

            var changed = table.GetChangedClients();
            table.ReleaseTable();

            Assert.True(changed.Item4);
            Assert.Equal("Acme Corporation", changed.Item1.Single(c => c.RECID == 11).COMPNAME);
            Assert.Equal("c-12", changed.Item2.Single(c => c.RECID == 12).onlineId);
            Assert.DoesNotContain(13L, Ids(changed.Item1.Concat(changed.Item2)));
            Assert.Subset(new HashSet<int>(changed.Item3), new HashSet<int>() { 11, 12, 13 });
            // The template client 10 is never among the scanned client ids.
            Assert.DoesNotContain(10, changed.Item3);
        }

        [Fact]
        public void GetChangedActivitiesReportsTimeAndExpenseActivities()
        {
            ActivityTableClass table = new ActivityTableClass(database, TSAPIConst.cTblIDActivityName);
            List<ActivityDataClass> activities = table.GetActivities();
            // Two activities become new and two changed. Activity 23 is an expense activity, so
            // the scan covers both kinds.
            Untrack("ACTIVITY", 20, 22);
            Track("ACTIVITY", 21, activities.Single(a => a.RECID == 21).EDITCOUNT + 1, "a-21");
            Track("ACTIVITY", 23, activities.Single(a => a.RECID == 23).EDITCOUNT + 1, "a-23");

            var changed = table.GetChangedActivities();
            table.ReleaseTable();

            Assert.True(changed.Item4);
            // Here Subset checks that every new record id is 20 or 22.
            Assert.Subset(new HashSet<long>(Ids(changed.Item1)), new HashSet<long>() { 20, 22 });
            Assert.Equal("a-21", changed.Item2.Single(a => a.RECID == 21).onlineId);
            Assert.Equal("YES", changed.Item2.Single(a => a.RECID == 23).ISEXP);
            Assert.Subset(new HashSet<int>(changed.Item3), new HashSet<int>() { 20, 21, 22, 23 });
        }

        [Fact]
        public void GetChangedReferencesReportsReferencesOfSyncedClientsAndTemplates()
        {
            ReferenceTableClass table = new ReferenceTableClass(database);
            // Template ids are set up before the scan, as GetReferences needs them too.
            table.SetupClientTemplateIDs();
            Track("CLIENT", 11, 1, "c-11");
            // Client 12 is left out of the sync database, so its reference 31 falls out of the
            // scan.
            Untrack("CLIENT", 12);
            Untrack("REFERENCE", 32);
            // Reference 30 is tracked with edit count 0 and comes back as changed, with its online
            // id.
            Track("REFERENCE", 30, 0, "r-30");

            var changed = table.GetChangedReferences();
            table.ReleaseTable();

            Assert.True(changed.Item4);
            Assert.True(changed.Item1.Single(r => r.RECID == 32).newRecord);
            Assert.Equal("r-30", changed.Item2.Single(r => r.RECID == 30).onlineId);
            Assert.Contains(30, changed.Item3);
            Assert.Contains(32, changed.Item3);
            Assert.DoesNotContain(31, changed.Item3);
            Assert.DoesNotContain(33, changed.Item3);
            Assert.DoesNotContain(34, changed.Item3);
        }

        [Fact]
        public void GetChangedSlipsReportsNewUpdatedAndUnbilledSlips()
        {
            var changed = WithSlipSettings(false, 0, () =>
            {
                SlipTableClass table = new SlipTableClass(database);
                // Slip 3 gets a matching edit count (unchanged) and slip 4 a higher one (changed).
                // Slip 5 is untracked and so new.
                Track("SLIP", 3, table.GetSlipById(3).EDITCOUNT, "s-3");
                Track("SLIP", 4, table.GetSlipById(4).EDITCOUNT + 1, "s-4");
                Untrack("SLIP", 5);
                var result = table.GetChangedSlips(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));
                table.ReleaseTable();
                return result;
            });

            Assert.True(changed.Item4);
            Assert.True(changed.Item1.Single(s => s.RECID == 5).newRecord);
            Assert.Equal("s-4", changed.Item2.Single(s => s.RECID == 4).onlineId);
            Assert.DoesNotContain(3L, Ids(changed.Item1.Concat(changed.Item2)));
            Assert.Subset(new HashSet<int>(changed.Item3), new HashSet<int>() { 3, 4, 5 });
            // Slip 1 is billed and slip 6 starts in April, so neither is scanned in the March
            // range.
            Assert.DoesNotContain(1, changed.Item3);
            Assert.DoesNotContain(6, changed.Item3);
        }

        [Fact]
        public void GetChangedReportsFalseWhenTheTableFails()
        {
            // A handle the database API does not know makes every call on the table, Next
            // included, report an error.
            Func<TSAPITable, Func<bool>, bool> broken = (table, scan) =>
            {
                // The real handle is saved, and put back before ReleaseTable, so the release acts
                // on the real table and not the made-up one.
                IntPtr handle = table.table;
                table.table = new IntPtr(int.MaxValue);
                bool result = scan();
                table.table = handle;
                table.ReleaseTable();
                return result;
            };
            UserTableClass users = new UserTableClass(database);
            // Each change scan must report the error through Item4 being false.
            Assert.False(broken(users, () => users.GetChangedUsers().Item4));
            ClientTableClass clients = new ClientTableClass(database);
            Assert.False(broken(clients, () => clients.GetChangedClients().Item4));
            ActivityTableClass activities = new ActivityTableClass(database, TSAPIConst.cTblIDActivityName);
            Assert.False(broken(activities, () => activities.GetChangedActivities().Item4));
            ReferenceTableClass references = new ReferenceTableClass(database);
            references.SetupClientTemplateIDs();
            Assert.False(broken(references, () => references.GetChangedReferences().Item4));
            // The slip scan runs inside WithSlipSettings, like the other slip tests.
            Assert.False(WithSlipSettings(false, 0, () =>
            {
                SlipTableClass slips = new SlipTableClass(database);
                return broken(slips, () => slips.GetChangedSlips(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)).Item4);
            }));
        }

        [Fact]
        public void CreateAndUpdateRoundTripATimeSlipWithExtraAndNotes()
        {
            WithSlipSettings(false, 0, () =>
            {
                SlipTableClass table = new SlipTableClass(database);
                // CreateSlip returns the record with its new RECID, which the read below uses. The
                // 2031 dates keep it outside the 2024 ranges other tests scan.
                SlipDataClass created = table.CreateSlip(new SlipDataClass()
                {
                    UserID = 1, ClientID = 11, ReferenceID = 30, ActivityID = 20,
                    Desc = "Drafted the proposal", Extra = "Desk 2",
                    StartDate = Day(2031, 5, 6), EndDate = Day(2031, 5, 7),
                    Time = 4500, UnbillableTime = 300, TimerDateTime = 32400, Rate = 150f, RateSource = 1, RateLevel = 2, RateType = 1,
                    BillingStatus = 1, Hold = true,
                    attachmentName = "photo.jpeg", attachmentOnBill = true, notes = "Asked for a second draft."
                });
                // Reading back by id shows what was stored, not the object that was passed in.
                SlipDataClass read = table.GetSlipById(created.RECID);

                Assert.Equal(Day(2031, 5, 6), read.StartDate);
                Assert.Equal(Day(2031, 5, 7), read.EndDate);
                Assert.Equal("Drafted the proposal", read.Desc);
                Assert.Equal("Desk 2", read.Extra);
                Assert.Equal(4500, read.Time);
                Assert.Equal(300, read.UnbillableTime);
                Assert.Equal(32400, read.TimerDateTime);
                Assert.Equal(150f, read.Rate);
                Assert.Equal(1, read.RateSource);
                Assert.Equal(2, read.RateLevel);
                Assert.Equal(20, read.ActivityID);
                Assert.True(read.Hold);
                Assert.False(read.IsExpense);
                Assert.True(read.attachmentOnBill);
                Assert.Equal("Asked for a second draft.", read.notes);

                read.Desc = "Drafted and sent the proposal";
                read.Time = 5400;
                read.notes = "Second draft sent.";
                read.attachmentName = "photo.jpeg";
                read.attachmentOnBill = false;
                // UpdateSlips returns the stored records; the edit count check below compares
                // against the created one.
                SlipDataClass updated = table.UpdateSlips(new List<SlipDataClass>() { read }).Single();
                SlipDataClass reread = table.GetSlipById(created.RECID);

                // Each update raises the host edit count, which the change scans compare with the
                // sync rows.
                Assert.True(updated.EDITCOUNT > created.EDITCOUNT);
                Assert.Equal("Drafted and sent the proposal", reread.Desc);
                Assert.Equal(5400, reread.Time);
                Assert.Equal("Second draft sent.", reread.notes);
                Assert.False(reread.attachmentOnBill);
                // Deleting the slip keeps it out of the slip count and scans in other tests.
                table.DeleteRecordByID((int)created.RECID);
                table.ReleaseTable();
                return true;
            });
        }

        [Fact]
        public void CreateAndUpdateRoundTripAnExpenseSlip()
        {
            WithSlipSettings(false, 0, () =>
            {
                SlipTableClass table = new SlipTableClass(database);
                SlipDataClass created = table.CreateSlip(new SlipDataClass()
                {
                    IsExpense = true, UserID = 2, ClientID = 12, ReferenceID = 31, ActivityID = 22,
                    Desc = "Train fare", StartDate = Day(2031, 6, 2), EndDate = Day(2031, 6, 2),
                    Quantity = 12.5f, Price = 0.65f, BillingStatus = 1, notes = "Return ticket."
                });
                SlipDataClass read = table.GetSlipById(created.RECID);

                Assert.True(read.IsExpense);
                Assert.Equal(12.5f, read.Quantity);
                Assert.Equal(0.65f, read.Price);
                Assert.Equal("Train fare", read.Desc);
                Assert.Equal(12, read.ClientID);
                Assert.Equal("Return ticket.", read.notes);

                read.Quantity = 20f;
                read.Price = 1.25f;
                // The single-record update; notes were not changed and must survive it, as checked
                // below.
                table.UpdateSlip(read);
                SlipDataClass reread = table.GetSlipById(created.RECID);

                Assert.Equal(20f, reread.Quantity);
                Assert.Equal(1.25f, reread.Price);
                Assert.Equal("Return ticket.", reread.notes);
                table.DeleteRecordByID((int)created.RECID);
                table.ReleaseTable();
                return true;
            });
        }

        [Fact]
        public void DeleteRecordByIdRemovesTheSlipItsExtraRowAndNotes()
        {
            WithSlipSettings(false, 0, () =>
            {
                SlipTableClass table = new SlipTableClass(database);
                SlipDataClass created = table.CreateSlip(new SlipDataClass()
                {
                    UserID = 1, ClientID = 11, ActivityID = 20, Desc = "To be deleted",
                    StartDate = Day(2031, 7, 1), EndDate = Day(2031, 7, 1), Time = 60,
                    attachmentName = "photo.jpeg", attachmentOnBill = true, notes = "Gone soon."
                });
                int id = (int)created.RECID;
                SlipExtraTableClass extras = new SlipExtraTableClass(database);
                SlipNotesTableClass notes = new SlipNotesTableClass(database);
                // The slip was given attachment fields, so an extra row exists before the delete.
                Assert.NotNull(extras.GetSlipExtraById(id));

                // One delete call removes the slip row, its extra row and its notes row, as the
                // three null checks show.
                Assert.True(table.DeleteRecordByID(id));

                Assert.Null(table.GetSlipById(id));
                Assert.Null(extras.GetSlipExtraById(id));
                Assert.Null(notes.GetSlipNotesBySlipId(id));
                extras.ReleaseTable();
                notes.ReleaseTable();
                table.ReleaseTable();
                return true;
            });
        }

        [Fact]
        public void CreateClientWritesTheInfoAndRateRows()
        {
            ClientTableClass table = new ClientTableClass(database);
            // Rates are given as "175" and "140.5" and read back as "175.00" and "140.50".
            ClientDataClass created = table.CreateClient(new ClientDataClass()
            {
                NN1 = "Zeta", NN2 = "ZETA-900", COMPNAME = "Zeta Holdings",
                ADD1 = "9 Quay Street", CITY = "Wellington", ZIP = "6011", PHONE1 = "555-0900",
                EMAIL = "accounts@zeta.example", DEFRATESRC = "1", DEFRATELVL = "3", R1 = "175", R2 = "140.5"
            });
            table.ReleaseTable();

            // A new table object reads the client, so the values come from the database rather
            // than the first object.
            ClientTableClass fresh = new ClientTableClass(database);
            ClientDataClass read = fresh.GetClientById(created.RECID);
            List<ClientDataClass> clients = fresh.GetClients();

            Assert.Equal("Zeta Holdings", read.COMPNAME);
            Assert.Equal("9 Quay Street", read.ADD1);
            Assert.Equal("Wellington", read.CITY);
            Assert.Equal("555-0900", read.PHONE1);
            Assert.Equal("accounts@zeta.example", read.EMAIL);
            Assert.Equal("175.00", read.R1);
            Assert.Equal("140.50", read.R2);
            Assert.Equal("1", read.DEFRATESRC);
            Assert.Equal("3", read.DEFRATELVL);
            // The record CreateClient returns still carries the input fields.
            Assert.Equal("9 Quay Street", created.ADD1);
            Assert.Contains(clients, c => c.RECID == created.RECID);

            fresh.DeleteRecordByID((int)created.RECID);
            fresh.ReleaseTable();
        }

        [Fact]
        public void ATableReportsEditCountsLocksAndTimes()
        {
            TSAPITable table = new TSAPITable(database, TSAPIConst.cTblIDName);
            // Every field is put in the view before the sync records are read.
            table.AddAllFieldsToView();
            // Record 1 of this table has host edit count 3.
            Assert.Equal(3, table.GetSQLSyncRecords().Single(r => r.RECID == 1).EDITCOUNT);

            // Moves to record 1 first, since locking acts on the current record.
            table.GotoRecordID(1, TSAPIConst.cTBLdLoad);
            table.LockRecord(false);
            Assert.True(table.IsLockedRecord());
            table.UnlockRecord();
            Assert.False(table.IsLockedRecord());

            // 45296 is 12*3600 + 34*60 + 56, so with the time format it reads back as "12:34:56".
            table.SetIntField(100, 45296);
            Assert.Equal("12:34:56", table.GetFieldAsString(100, TSAPITable.cFDTTime));
            table.ReleaseTable();
        }

        [Fact]
        public void AbbreviationsAreCreatedAndUpdatedWithTheirText()
        {
            AbbreviationTableClass table = new AbbreviationTableClass(database);
            AbbreviationDataClass created = table.CreateAbbreviation(new AbbreviationDataClass() { TOKEN = "inv", DESC = "Invoice sent" });
            Assert.Equal("inv", created.TOKEN);
            Assert.Equal("Invoice sent", created.DESC);

            created.DESC = "Invoice sent by post";
            // UpdateAbbreviation returns the stored record, and a fresh list read gives the same
            // text.
            Assert.Equal("Invoice sent by post", table.UpdateAbbreviation(created).DESC);
            Assert.Equal("Invoice sent by post", table.GetAbbreviations().Single(a => a.TOKEN == "inv").DESC);
            table.DeleteRecordByID((int)created.RECID);
            table.ReleaseTable();
        }

        [Fact]
        public void LookupsByAnUnknownIdGiveNull()
        {
            UserTableClass users = new UserTableClass(database);
            // 999 is not a record id in the sample database, so each lookup returns null.
            Assert.Null(users.GetUserById(999));
            users.ReleaseTable();
            ClientTableClass clients = new ClientTableClass(database);
            Assert.Null(clients.GetClientById(999));
            clients.ReleaseTable();
            ReferenceTableClass references = new ReferenceTableClass(database);
            Assert.Null(references.GetReferenceById(999));
            references.ReleaseTable();
        }

        [Fact]
        public void UpdatingUsersClientsAndActivitiesReturnsTheStoredRecords()
        {
            UserTableClass users = new UserTableClass(database);
            // An update with no changes still returns the stored record with the same id.
            Assert.Equal(1, users.UpdateUsers(new List<UserDataClass>() { users.GetUserById(1) }).Single().RECID);
            users.ReleaseTable();
            ActivityTableClass activities = new ActivityTableClass(database, TSAPIConst.cTblIDActivityName);
            Assert.Equal(20, activities.UpdateActivities(new List<ActivityDataClass>() { activities.GetActivityById(20) }).Single().RECID);
            activities.ReleaseTable();

            // An empty default rate source leaves the stored one.
            ClientTableClass clients = new ClientTableClass(database);
            ClientDataClass acme = clients.GetClientById(11);
            acme.DEFRATESRC = "";
            // The client comes back with its stored source, "2", not the empty one that was sent.
            Assert.Equal("2", clients.UpdateClients(new List<ClientDataClass>() { acme }).Single().DEFRATESRC);
            clients.ReleaseTable();
        }

        [Fact]
        public void OpenDatabaseReportsAMissingFileAndSetsTheIdOfAGoodOne()
        {
            // A separate manager, not the shared one, so opening and disposing it leaves the other
            // tests' database open.
            TSAPIDatabaseManager databaseManager = new TSAPIDatabaseManager();
            Tuple<int, int, string> missing = databaseManager.OpenDatabase(Path.Combine(TestEnvironment.Home, "no-such-database.json"), IntPtr.Zero);
            // A missing file gives -1 in both result numbers and leaves databaseId empty.
            Assert.Equal(-1, missing.Item1);
            Assert.Equal(-1, missing.Item2);
            Assert.Equal("", databaseManager.databaseId);

            Tuple<int, int, string> opened = databaseManager.OpenDatabase(TestEnvironment.HostDatabasePath, IntPtr.Zero);
            Assert.Equal(0, opened.Item1);
            Assert.Equal(0, opened.Item2);
            // A good open gives 0 and 0 and sets the id to the one the info record reports.
            Assert.Equal("12345", databaseManager.databaseId);
            Assert.Equal('~', databaseManager.privateText);
            // Disposed here because nothing else holds this manager.
            databaseManager.Dispose();
        }
    }
}
