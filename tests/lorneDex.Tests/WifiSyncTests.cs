/*
 * Tests WiFi sync by pointing the WifiSyncManager singleton at PhoneStandIn servers on loopback.
 * xUnit builds a new instance per test, so the constructor resets the singleton's shared fields
 * and starts a fresh status list and phone folder each time. StartPhone writes a slips JSON from
 * the host's first user, client and activity, with descriptions made unique per test. Those
 * descriptions let the host database, whose copy persists through the process, be counted for
 * exactly this test's slips. Each test drives FindDevicesAndSync or DoSync, then checks the
 * recorded statuses, host slip counts and the files the phone received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using lorneDex.DataModel;
using lorneDex.DataSync;
using lorneDex.TimeslipsAPI;
using Newtonsoft.Json;
using Stubs;
using Xunit;

namespace lorneDex.Tests
{
    /// <summary>
    /// WiFi sync with the phone stand-in on 127.0.0.1: by fixed address from devices.xml, by the
    /// Bonjour stand-in, a phone of another database, and demo mode.
    /// </summary>
    public class WifiSyncTests
    {
        /// <summary>
        /// The singleton outlives test instances, so the constructor re-sets its fields; the demo
        /// and Bonjour tests change isDemo and parentForm and put them back in finally.
        /// </summary>
        private readonly WifiSyncManager manager;
        private readonly List<string> statuses = new List<string>();
        private readonly string folder;

        public WifiSyncTests()
        {
            TestEnvironment.Ensure();
            // The test phones register where only this test run looks, so a phone stand-in running
            // elsewhere on this machine is not found, and a program browsing there does not find these.
            Environment.SetEnvironmentVariable("ZEROCONF_REGISTRY", Path.Combine(TestEnvironment.Home, "zeroconf-services"));
            manager = WifiSyncManager.Instance;
            manager.parentForm = null;
            manager.isDemo = false;
            manager.sendNames = true;
            // Assigned rather than added to, which drops handlers left by earlier tests; null
            // texts are skipped and the other two arguments ignored.
            manager.syncStatus = (text, bold, syncing) =>
            {
                if (text != null)
                {
                    statuses.Add(text);
                }
            };
            // A GUID-named folder keeps this test's slips.json and received uploads apart from
            // others.
            folder = Path.Combine(TestEnvironment.Home, "phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }

        private static string HostDatabaseId
        {
            get { return DataSyncManager.Instance.timeslipsDatabaseManager.databaseId; }
        }

        /// <summary>
        /// A phone whose slips file holds one time and one expense slip with the given
        /// descriptions, for existing host names.
        /// </summary>
        private PhoneStandIn StartPhone(string dbid, string deviceName, string[] descriptions)
        {
            DataSyncManager data = DataSyncManager.Instance;
            ActivityTableClass activityTable = new ActivityTableClass(data.timeslipsDatabaseManager.database, TSAPIConst.cTblIDActivityName);
            // Only the first activity's RECID is needed, and the table is released right after
            // reading it.
            long activityId = activityTable.GetActivities().First().RECID;
            activityTable.ReleaseTable();
            // A day count from 1 January 1900 plus 2; for 2 January 1900 it gives 1 + 2 = 3,
            // written as text in both date fields.
            int today = (DateTime.Today - new DateTime(1900, 1, 1)).Days + 2;

            // The DBID here is what the mismatch test varies against the host's id.
            FileSlipClass slips = new FileSlipClass() { DBINFO = new SlipFileDatabaseClass() { DBID = dbid }, SLIPS = new List<SlipDataClass>() };
            // Odd indexes become expenses, so NewDescriptions' two entries give one time slip
            // (index 0) and one expense (index 1), each with Time 1800, Quantity 2 and Price 12.5.
            for (int i = 0; i < descriptions.Length; i++)
            {
                slips.SLIPS.Add(new SlipDataClass()
                {
                    UserID = (int) data.GetUsers().First().RECID,
                    ClientID = (int) data.GetClients().First().RECID,
                    ActivityID = (int) activityId,
                    Desc = descriptions[i],
                    StartDate = today.ToString(),
                    EndDate = today.ToString(),
                    IsExpense = i % 2 == 1,
                    Time = 1800,
                    Quantity = 2,
                    Price = 12.5f,
                });
            }
            string slipsFile = Path.Combine(folder, "slips.json");
            File.WriteAllText(slipsFile, JsonConvert.SerializeObject(slips));

            // The phone stores uploads under "received", which is where Received reads them back.
            PhoneStandIn phone = new PhoneStandIn(TestEnvironment.FreePort(), slipsFile, Path.Combine(folder, "received"), deviceName);
            phone.Start();
            return phone;
        }

        private static string[] NewDescriptions()
        {
            // Eight GUID characters make the descriptions unique across tests sharing the one host
            // database copy.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            return new[] { "Phone time " + tag, "Phone expense " + tag };
        }

        /// <summary>
        /// Writes devices.xml (one device per name/address pair) and has the manager read it.
        /// </summary>
        private void UseDevices(params string[] nameAndAddress)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><DeviceSettings>";
            // Arguments are taken in name/address pairs, the name serving as both ID and Name;
            // called with none it writes an empty DeviceSettings, leaving only browsing.
            for (int i = 0; i < nameAndAddress.Length; i += 2)
            {
                xml += "<Device ID=\"" + nameAndAddress[i] + "\"><Name>" + nameAndAddress[i] + "</Name><AbbrevFile></AbbrevFile><IPAddress>" + nameAndAddress[i + 1] + "</IPAddress></Device>";
            }
            File.WriteAllText(Path.Combine(TestEnvironment.SettingsFolder, "devices.xml"), xml + "</DeviceSettings>");
            // Reloaded after writing so the manager sees this test's devices, not the previous
            // test's.
            manager.LoadDeviceSettings();
        }

        private static int HostSlipsWith(string description)
        {
            return DataSyncManagerTests.HostSlipsWith(description).Count;
        }

        private static void WaitForUploads(PhoneStandIn phone, params string[] fileNames)
        {
            // WaitFor gives up after 30 seconds without failing; the sorted comparison then fails
            // on any missing or extra upload.
            Ui.WaitFor(() => fileNames.All(name => phone.ReceivedFiles.Contains(name)));
            Assert.Equal(fileNames.OrderBy(n => n), phone.ReceivedFiles.OrderBy(n => n));
        }

        private string Received(string fileName)
        {
            return File.ReadAllText(Path.Combine(folder, "received", fileName));
        }

        [Fact]
        public void FixedAddressLoopImportsSlipsAndUploadsHostNamesUntilStopped()
        {
            string[] descriptions = NewDescriptions();
            PhoneStandIn phone = StartPhone(HostDatabaseId, "Fixed Phone", descriptions);
            // Stops the loop once a sync has finished, or after a minute if none does.
            manager.syncStatus += (text, bold, syncing) =>
            {
                if (text != null && text.StartsWith("Data synced successfully"))
                {
                    manager.FindDevicesAndSync();
                }
            };
            Timer giveUp = new Timer() { Interval = 60000 };
            // Stopped first so the backstop acts only once.
            giveUp.Tick += (sender, e) => { giveUp.Stop(); manager.FindDevicesAndSync(); };
            try
            {
                UseDevices("Fixed Phone", phone.Address);
                giveUp.Start();

                manager.FindDevicesAndSync();

                // The asserts expect the sync finished and the loop stopped by the time the call
                // at 293 returns.
                Assert.False(manager.browsing);
                Assert.Contains("Device Fixed Phone Found", statuses);
                // The final status carries the count of the two slips StartPhone wrote.
                Assert.Equal("Data synced successfully!    2 slips", statuses.Last());
                Assert.All(descriptions, d => Assert.Equal(1, HostSlipsWith(d)));

                WaitForUploads(phone, "datatoislips.json", "msgstoislips.json");
                FileDatabaseClass sent = JsonConvert.DeserializeObject<FileDatabaseClass>(Received("datatoislips.json"));
                Assert.Equal(HostDatabaseId, sent.GENERAL.DBID);
                // The uploaded names must match the host's users and clients in the same order.
                Assert.Equal(DataSyncManager.Instance.GetUsers().Select(u => u.NN1), sent.USERS.Select(u => u.NN1));
                Assert.Equal(DataSyncManager.Instance.GetClients().Select(c => c.NN1), sent.CLIENTS.Select(c => c.NN1));
                Assert.NotEmpty(sent.ACTIVITIES);
                Assert.NotNull(JsonConvert.DeserializeObject<LegacyMsgsClass>(Received("msgstoislips.json")).MSGS);

                // The uploads gave their connections back, so the phone can be synced again; its slips came once.
                manager.syncStatus = (text, bold, syncing) => { };
                // Counts still equal to 1 after a second sync show the phone's slips were not
                // imported twice.
                Assert.True(manager.DoSync(phone.Address, "Fixed Phone"));
                Assert.All(descriptions, d => Assert.Equal(1, HostSlipsWith(d)));
            }
            finally
            {
                giveUp.Dispose();
                phone.Stop();
            }
        }

        [Fact]
        public void APhoneOfAnotherDatabaseGivesTheMismatchStatusAndImportsNothing()
        {
            string[] descriptions = NewDescriptions();
            // The "not-" prefix guarantees the phone's DBID differs from the host's.
            PhoneStandIn phone = StartPhone("not-" + HostDatabaseId, "Other Phone", descriptions);
            List<string> messages = new List<string>();
            // Closes message boxes the mismatch raises and collects their texts.
            Timer closer = Ui.CloseMessageBoxes(messages);
            try
            {
                bool synced = manager.DoSync(phone.Address, "Other Phone");

                Assert.False(synced);
                Assert.Equal("Database mismatch issue.", statuses.Last());
                // The message box shows the mismatch first (its text is drawn, not a control).
                Assert.Single(messages);
                // A mismatch imports none of the slips and uploads nothing to the phone.
                Assert.All(descriptions, d => Assert.Equal(0, HostSlipsWith(d)));
                Assert.Empty(phone.ReceivedFiles);
            }
            finally
            {
                closer.Dispose();
                phone.Stop();
            }
        }

        [Fact]
        public void WithoutFixedAddressesBonjourFindsTheRegisteredPhoneAndSyncs()
        {
            string[] descriptions = NewDescriptions();
            PhoneStandIn phone = StartPhone(HostDatabaseId, "Bonjour Phone", descriptions);
            Form form = new Form();
            try
            {
                UseDevices();
                // Reading Handle creates the form's window before the manager is given the form.
                IntPtr handle = form.Handle;
                manager.parentForm = form;

                manager.FindDevicesAndSync();
                // With no fixed devices the first call returns while browsing; the call at 360
                // ends browsing after a sync has reported success.
                Assert.True(manager.browsing);
                // Waits up to 60 seconds, pumping messages so the sync can progress.
                Ui.WaitFor(() => statuses.Any(s => s.StartsWith("Data synced successfully")), 60);
                manager.FindDevicesAndSync();

                Assert.False(manager.browsing);
                Assert.Contains("Device Bonjour Phone Found", statuses);
                Assert.Equal("Data synced successfully!    2 slips", statuses.Last());
                Assert.All(descriptions, d => Assert.Equal(1, HostSlipsWith(d)));
                WaitForUploads(phone, "datatoislips.json", "msgstoislips.json");
            }
            finally
            {
                manager.parentForm = null;
                form.Dispose();
                phone.Stop();
            }
        }

        [Fact]
        public void DemoModeSendsDemoDataAndCountsSlipsWithoutImporting()
        {
            // The program reads BaseDirectory + "demodata.json"; the test host's BaseDirectory has
            // no trailing separator (the program's own has), so a copy goes where that path points.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "demodata.json");
            string read = AppDomain.CurrentDomain.BaseDirectory + "demodata.json";
            if (read != shipped)
            {
                // Copied only when the two paths differ, so the shipped file is never overwritten
                // by itself.
                File.Copy(shipped, read, true);
            }
            string[] descriptions = NewDescriptions();
            PhoneStandIn phone = StartPhone(HostDatabaseId, "Demo Phone", descriptions);
            try
            {
                // Restored in finally because the singleton is shared with later tests.
                manager.isDemo = true;

                Assert.True(manager.DoSync(phone.Address, "Demo Phone"));

                Assert.Equal("Data synced successfully!    2 slips", statuses.Last());
                // Demo mode reports the two slips yet imports neither.
                Assert.All(descriptions, d => Assert.Equal(0, HostSlipsWith(d)));
                WaitForUploads(phone, "datatoislips.json", "msgstoislips.json");
                // The upload must be the shipped demo file byte for byte, not host data.
                Assert.Equal(File.ReadAllText(shipped), Received("datatoislips.json"));
                Assert.NotEmpty(JsonConvert.DeserializeObject<FileDatabaseClass>(Received("datatoislips.json")).USERS);
            }
            finally
            {
                manager.isDemo = false;
                phone.Stop();
                // Deletes only the copy made above, never the shipped file.
                if (read != shipped)
                {
                    File.Delete(read);
                }
            }
        }
    }
}
