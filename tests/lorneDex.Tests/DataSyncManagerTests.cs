/*
 * Tests DataSyncManager against the shared test host database. The cases are importing a phone's
 * slips JSON, exporting host data to a file with and without user details, and the first start of
 * the program on an empty home folder. PhoneSlipsJson builds a one-slip file from the first host
 * user, the first client and the first non-expense activity. HostSlipsWith finds host slips near
 * today by a description made unique with a GUID. AttachmentTests uses both helpers. The
 * fresh-start test runs lorneDex.exe under mono as a separate process with its own HOME.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using lorneDex.DataModel;
using lorneDex.DataSync;
using lorneDex.TimeslipsAPI;
using Newtonsoft.Json;
using Xunit;

namespace lorneDex.Tests
{
    public class DataSyncManagerTests
    {
        private readonly DataSyncManager manager;

        public DataSyncManagerTests()
        {
            TestEnvironment.Ensure();
            manager = DataSyncManager.Instance;
        }

        /// <summary>
        /// A phone's slips file with one time slip for existing host names.
        /// </summary>
        internal static string PhoneSlipsJson(string dbid, string description, string attachmentName = null)
        {
            DataSyncManager manager = DataSyncManager.Instance;
            ActivityTableClass activityTable = new ActivityTableClass(manager.timeslipsDatabaseManager.database, TSAPIConst.cTblIDActivityName);
            // Takes the first activity not marked as an expense, so the slip is a time slip.
            long activityId = activityTable.GetActivities().First(a => a.ISEXP != "YES").RECID;
            activityTable.ReleaseTable();
            // Counts the days since 1 January 1900 and adds 2. For example, a today 10 days after
            // that date gives "12".
            string today = ((DateTime.Today - new DateTime(1900, 1, 1)).Days + 2).ToString();
            SlipDataClass slip = new SlipDataClass()
            {
                TID = 8000 + description.Length, UserID = (int) manager.GetUsers().First().RECID, ClientID = (int) manager.GetClients().First().RECID,
                ActivityID = (int) activityId, Desc = description, StartDate = today, EndDate = today, Time = 1800, attachmentName = attachmentName
            };
            // ImportSlipsJSON compares DBID with the host database's id before creating anything.
            return JsonConvert.SerializeObject(new FileSlipClass() { DBINFO = new SlipFileDatabaseClass() { DBID = dbid }, SLIPS = new List<SlipDataClass>() { slip } });
        }

        internal static List<SlipDataClass> HostSlipsWith(string description)
        {
            SlipTableClass slipTable = new SlipTableClass(DataSyncManager.Instance.timeslipsDatabaseManager.database);
            // Searching from yesterday to tomorrow takes in the slip dated today, and the unique
            // description picks out only this test's slip.
            List<SlipDataClass> slips = slipTable.GetSlips(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)).Where(s => s.Desc == description).ToList();
            slipTable.ReleaseTable();
            return slips;
        }

        [Fact]
        public void ImportSlipsJsonCreatesThePhonesSlipsOnlyForItsOwnDatabase()
        {
            string description = "Imported " + Guid.NewGuid().ToString("N");

            // A file for another database returns -1 and creates no slip.
            Assert.Equal(-1, manager.ImportSlipsJSON(PhoneSlipsJson("another-db", description), false));
            Assert.Empty(HostSlipsWith(description));

            Assert.Equal(1, manager.ImportSlipsJSON(PhoneSlipsJson(manager.timeslipsDatabaseManager.databaseId, description), true));
            SlipDataClass created = Assert.Single(HostSlipsWith(description));
            Assert.Equal(1800, created.Time);
            // The import must also record the new slip in the sync database, with the same
            // EDITCOUNT as the host slip.
            Assert.Equal(created.EDITCOUNT, manager.FindSyncRecordByRecId("SLIP", created.RECID).EDITCOUNT);
        }

        [Fact]
        public void ExportedFileHoldsTheHostNamesAndAbbreviationsWithThePersonalOnes()
        {
            // Writes a personal abbreviation file with token "pers", which the export should add
            // after the host abbreviations.
            string abbrevFile = ModelTests.WriteAbbreviationFile("export.abr", "pers", "Personal abbreviation");
            string path = Path.Combine(TestEnvironment.Home, "export.json");

            manager.ExportDataToFile(path, true, abbrevFile);
            FileDatabaseClass exported = JsonConvert.DeserializeObject<FileDatabaseClass>(File.ReadAllText(path));

            Assert.Equal(manager.timeslipsDatabaseManager.databaseId, exported.GENERAL.DBID);
            Assert.Equal(manager.GetUsers().Select(u => u.NN1), exported.USERS.Select(u => u.NN1));
            Assert.Equal(manager.GetClients().Select(c => c.NN1), exported.CLIENTS.Select(c => c.NN1));
            Assert.NotEmpty(exported.REFERENCES);
            Assert.Contains(exported.ACTIVITIES, a => a.ISEXP == "YES");
            Assert.Contains(exported.ACTIVITIES, a => a.ISEXP != "YES");
            Assert.True(exported.ABBREV.Count > 1);
            // Host abbreviations come first and the personal one is added last, which is why the
            // count is over one.
            Assert.Equal("Personal abbreviation", exported.ABBREV.Last().DESC);
            // EDITCOUNT must not appear anywhere in the exported JSON.
            Assert.DoesNotContain("EDITCOUNT", File.ReadAllText(path));

            // Passing false and an empty abbreviation file name leaves USERS out and adds no
            // personal abbreviations.
            manager.ExportDataToFile(path, false, "");
            exported = JsonConvert.DeserializeObject<FileDatabaseClass>(File.ReadAllText(path));
            Assert.Null(exported.USERS);
            Assert.DoesNotContain(exported.ABBREV, a => a.TOKEN == "pers");
        }

        [Fact]
        public void OnAFreshHomeTheProgramCreatesItsFoldersSettingsAndSyncDatabase()
        {
            // A new folder for each run ensures the program finds no files from earlier runs.
            string home = Path.Combine(TestEnvironment.Home, "fresh-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lorneDex.exe") + "\"");
            start.UseShellExecute = false;
            start.EnvironmentVariables["HOME"] = home;
            // MONO_IOMAP=all lets mono resolve Windows-style backslash paths and case differences
            // in file names on this file system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            string settings = Path.Combine(home, "iSlips Sync", "Settings");

            using (Process program = Process.Start(start))
            {
                // sync.db is treated as the last of the checked files to be written, so once it
                // appears the program is killed. Only the files it created are asserted.
                Ui.WaitFor(() => File.Exists(Path.Combine(settings, "sync.db")), 60);
                program.Kill();
            }

            Assert.True(Directory.Exists(Path.Combine(home, "iSlips Sync", "Temp")));
            Assert.True(File.Exists(Path.Combine(settings, "settings.xml")));
            Assert.True(File.Exists(Path.Combine(settings, "sync.db")));
        }
    }
}
