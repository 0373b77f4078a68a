/*
 * Drives the main window end to end. A PhoneStandIn on a free port serves a slips file tagged with
 * a unique description, and the devices file points the sync manager at its address. The window is
 * then shown and its sync button pressed. The test checks the account list row, the final status
 * text and font, the button caption, and that exactly one host slip carries the description. Form
 * and phone are stopped in finally, so a failed assert still closes both.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using lorneDex.DataSync;
using Stubs;
using Xunit;

namespace lorneDex.Tests
{
    public class MainFormTests
    {
        public MainFormTests()
        {
            TestEnvironment.Ensure();
        }

        [Fact]
        public void TheMainWindowListsTheAccountsAndSyncsThePhone()
        {
            // A new description per run lets HostSlipsWith pick out only the slip this run synced.
            string description = "Main window " + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(TestEnvironment.Home, "main-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "slips.json"), DataSyncManagerTests.PhoneSlipsJson(DataSyncManager.Instance.timeslipsDatabaseManager.databaseId, description));
            PhoneStandIn phone = new PhoneStandIn(TestEnvironment.FreePort(), Path.Combine(folder, "slips.json"), folder, "Main Phone");
            phone.Start();
            // Must be written before LoadDeviceSettings reads it; the device ID and name match the
            // name PhoneStandIn was given.
            File.WriteAllText(Path.Combine(TestEnvironment.SettingsFolder, "devices.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><DeviceSettings><Device ID=\"Main Phone\"><Name>Main Phone</Name><AbbrevFile></AbbrevFile><IPAddress>"
                + phone.Address + "</IPAddress></Device></DeviceSettings>");
            WifiSyncManager.Instance.LoadDeviceSettings();
            MainForm form = new MainForm();
            try
            {
                form.Show();
                ListView accounts = Ui.Find<ListView>(form, "accountsListView");
                ListViewItem jane = accounts.Items.Cast<ListViewItem>().Single(item => item.Text == "jane@example.com");
                // SubItems[1] holds the account's devices in the OS (version) form that
                // devicesString produces.
                Assert.Equal("Android (3.0), iOS", jane.SubItems[1].Text);

                Label status = Ui.Find<Label>(form, "syncStatusLabel");
                Button sync = Ui.Find<Button>(form, "syncButton");
                // The fixed-address loop runs inside the first press; a second press ends it.
                WifiSyncManager.Instance.syncStatus += (text, bold, syncing) =>
                {
                    // Only the success message triggers the second press, so the asserts below run
                    // after at least one completed sync.
                    if (text != null && text.StartsWith("Data synced successfully"))
                        sync.PerformClick();
                };
                sync.PerformClick();

                // After the loop stops, the label keeps the success text with the slip count and
                // the caption is back to Sync.
                Assert.Equal("Data synced successfully!    1 slips", status.Text);
                Assert.True(status.Font.Bold);
                Assert.Equal("Sync", sync.Text);
                Assert.Single(DataSyncManagerTests.HostSlipsWith(description));
            }
            finally
            {
                form.Close();
                phone.Stop();
            }
        }
    }
}
