/*
 * Tests the Settings XML file, the legacy text-file fallback, the database-type mapping, and the
 * device settings list. The settings round trip fills every public field by reflection, so a field
 * added to Settings is covered without changing the test. Another test trims a written file down
 * to the element count an older file had. The device tests cover writing and reading the list,
 * splitting addresses into host and port, and the retry and resync timing. Each test instance
 * works in its own new folder under TestEnvironment.Home.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using DeviceSettingClass;
using SettingsClass;
using TSAPIDatabase;
using Xunit;

namespace lorneDex.Tests
{
    public class SettingsTests
    {
        private readonly string folder;

        public SettingsTests()
        {
            TestEnvironment.Ensure();
            folder = Path.Combine(TestEnvironment.Home, "settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }

        [Fact]
        public void WriteThenReadKeepsEveryFieldWithEncryptedCredentials()
        {
            Settings written = new Settings();
            foreach (FieldInfo field in typeof(Settings).GetFields())
            {
                // Constants cannot be set, so they are skipped here; they still compare equal in
                // the check below.
                if (field.IsLiteral)
                    continue;
                // Each field gets a value unlike its default: strings get their name with quotes,
                // bools are flipped and ints go up by 7. A field the reader leaves at its default
                // therefore fails the comparison.
                if (field.FieldType == typeof(string))
                    field.SetValue(written, field.Name + " 'value'");
                else if (field.FieldType == typeof(bool))
                    field.SetValue(written, !(bool) field.GetValue(written));
                else if (field.FieldType == typeof(int))
                    field.SetValue(written, (int) field.GetValue(written) + 7);
            }
            // A password containing colons must still read back unchanged.
            written.adminOnlinePassword = "pass:with:colons";
            // A DateTime field, which the loop skips, is set by hand.
            written.onlyAfterDate = new DateTime(2024, 2, 29);
            string path = Path.Combine(folder, "settings.xml");

            written.WriteSettingsXML(path);
            Settings read = new Settings();
            read.ReadSettingsXML(path);

            foreach (FieldInfo field in typeof(Settings).GetFields())
            {
                Assert.Equal(field.GetValue(written), field.GetValue(read));
            }
            // Neither the password nor the tsPassword value may appear as plain text, and
            // adminOnlineEmail appears in neither element name nor value, yet each still reads
            // back equal above.
            string text = File.ReadAllText(path);
            Assert.DoesNotContain("pass:with:colons", text);
            Assert.DoesNotContain("tsPassword 'value'", text);
            Assert.DoesNotContain("adminOnlineEmail", text);
        }

        [Fact]
        public void AnOlderFileWithFewerElementsKeepsTheDefaults()
        {
            Settings written = new Settings();
            written.databasePath = "old.json";
            written.sendData = false;
            written.WriteSettingsXML(Path.Combine(folder, "full.xml"));
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, "full.xml"));
            XmlNode mainWindow = doc.ChildNodes[1].ChildNodes[0];
            // Keep only the elements up to the online database id, as an older version wrote.
            while (mainWindow.ChildNodes.Count > 7)
                mainWindow.RemoveChild(mainWindow.LastChild);
            doc.Save(Path.Combine(folder, "old.xml"));

            Settings read = new Settings();
            read.ReadSettingsXML(Path.Combine(folder, "old.xml"));

            // Elements cut from the file must read back as the constructor's defaults, and the
            // missing email as null.
            Settings defaults = new Settings();
            Assert.Equal("old.json", read.databasePath);
            Assert.False(read.sendData);
            Assert.Null(read.adminOnlineEmail);
            Assert.Equal(defaults.slipCheckLimit, read.slipCheckLimit);
            Assert.Equal(defaults.slipAllTSCheckDays, read.slipAllTSCheckDays);
            Assert.Equal(defaults.periodicCheck, read.periodicCheck);
            Assert.Equal(defaults.attachmentsPath, read.attachmentsPath);

            // Saved and read again, every later setting stays in its place.
            read.WriteSettingsXML(Path.Combine(folder, "again.xml"));
            Settings again = new Settings();
            again.ReadSettingsXML(Path.Combine(folder, "again.xml"));
            Assert.Equal(defaults.periodicCheck, again.periodicCheck);
            Assert.Equal(defaults.slipCheckLimit, again.slipCheckLimit);
        }

        [Fact]
        public void WithoutAnXmlFileTheLegacyTextFilesAreRead()
        {
            string[] names = { "db.txt", "isremdb.txt", "senddata.txt" };
            // The legacy files sit in the program folder; the XML path passed below does not
            // exist, and that is what sends the reader to them.
            File.WriteAllText(Path.Combine(Application.StartupPath, "db.txt"), "legacy.json");
            File.WriteAllText(Path.Combine(Application.StartupPath, "isremdb.txt"), "TRUE");
            File.WriteAllText(Path.Combine(Application.StartupPath, "senddata.txt"), "FALSE");
            try
            {
                Settings read = new Settings();
                read.sendData = false;
                read.ReadSettingsXML(Path.Combine(folder, "missing.xml"));

                // The database path comes from db.txt and the remote flag from isremdb.txt.
                Assert.Equal("legacy.json", read.databasePath);
                Assert.True(read.isRemote);
                Assert.True(read.sendData);
            }
            finally
            {
                // Deleted in finally, so no later Settings read falls back to these files.
                foreach (string name in names)
                    File.Delete(Path.Combine(Application.StartupPath, name));
            }
        }

        [Fact]
        public void DatabaseTypesMapToTheApiTypes()
        {
            Settings settings = new Settings();
            // A new Settings maps to BDE, each database-type constant maps to its API type, and an
            // unrecognised string falls back to BDE.
            Assert.Equal(DatabaseType.BDE, settings.GetTSAPIDatabaseType());
            settings.databaseType = Settings.cPremium;
            Assert.Equal(DatabaseType.ClientServer, settings.GetTSAPIDatabaseType());
            settings.databaseType = Settings.cPremiumLocal;
            Assert.Equal(DatabaseType.Local, settings.GetTSAPIDatabaseType());
            settings.databaseType = Settings.cRemote;
            Assert.Equal(DatabaseType.TSRemote, settings.GetTSAPIDatabaseType());
            settings.databaseType = "Unknown";
            Assert.Equal(DatabaseType.BDE, settings.GetTSAPIDatabaseType());
        }

        [Fact]
        public void DeviceSettingsWriteThenRead()
        {
            DeviceSettingArray written = new DeviceSettingArray();
            written.AddDevice("Phone A", "personal.abr", "127.0.0.1:5104");
            written.AddDevice("Phone B", "", "");
            written.WriteSettingsXML(Path.Combine(folder, "devices.xml"));

            DeviceSettingArray read = new DeviceSettingArray();
            // The stale entry shows that reading replaces the list rather than adding to it: the
            // count is 2, not 3.
            read.AddDevice("stale", "", "");
            read.ReadSettingsXML(Path.Combine(folder, "devices.xml"));

            Assert.Equal(2, read.Count);
            Assert.Equal("personal.abr", read.FindAbbrev("Phone A"));
            // An unknown device name gives an empty string, not null.
            Assert.Equal("", read.FindAbbrev("Phone C"));
            // Only Phone A has an address; once it is removed, Phone B's empty address makes the
            // check false.
            Assert.True(read.HaveIPAddresses());
            read.RemoveAt(0);
            Assert.False(read.HaveIPAddresses());
        }

        [Fact]
        public void DeviceAddressesSplitIntoHostAndPort()
        {
            DeviceSettingArray devices = new DeviceSettingArray();
            devices.AddDevice("Phone", "", "127.0.0.1:5104");
            devices.AddDevice("Short", "", "a:1");

            // A full address splits at the colon into host and port, while a short one such as a:1
            // is not split and gives an empty host and port 0.
            Assert.Equal("127.0.0.1", devices.GetJustAddress(0));
            Assert.Equal(5104, devices.GetPort(0));
            Assert.Equal("", devices.GetJustAddress(1));
            Assert.Equal(0, devices.GetPort(1));
        }

        [Fact]
        public void DevicesAreRetriedAfterTenSecondsAndResyncedAfterThirty()
        {
            DeviceSettingArray devices = new DeviceSettingArray();
            devices.AddDevice("Phone", "", "127.0.0.1:5104");
            // A device never attempted or synced is due for both.
            Assert.True(devices.EnoughTimeSinceAttempt(0));
            Assert.True(devices.EnoughTimeSinceSync(0));

            devices.AttemptedSync(0);
            devices.Synced(0);
            Assert.False(devices.EnoughTimeSinceAttempt(0));
            Assert.False(devices.EnoughTimeSinceSync(0));

            // 10.5 s after an attempt and 25 s after a sync are still too soon, while 12 s and 32
            // s are enough. The limits therefore lie between 10.5 and 12 seconds and between 25
            // and 32 seconds.
            devices.GetDevice(0).lastAttempt = DateTime.Now.AddSeconds(-10.5);
            devices.GetDevice(0).lastSync = DateTime.Now.AddSeconds(-25);
            Assert.False(devices.EnoughTimeSinceAttempt(0));
            Assert.False(devices.EnoughTimeSinceSync(0));

            devices.GetDevice(0).lastAttempt = DateTime.Now.AddSeconds(-12);
            devices.GetDevice(0).lastSync = DateTime.Now.AddSeconds(-32);
            Assert.True(devices.EnoughTimeSinceAttempt(0));
            Assert.True(devices.EnoughTimeSinceSync(0));
        }
    }
}
