/*
 * Unit tests for the data model and its helpers, each run after TestEnvironment.Ensure. They cover
 * reading abbreviation files, JSON that leaves out bookkeeping fields, registry lookups of the
 * host version and login id, and copying the newest host library. They also cover device strings,
 * set equality with long ids, day-serial end dates, debug logging and second counts. Several tests
 * change shared process state: registry keys under the current user, the shared debug flag, and a
 * library in the program folder. The flag and the library copy are put back in finally blocks; the
 * registry keys are left as set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using lorneDex.DataModel;
using lorneDex.DataSync;
using lorneDex.Online.Networking;
using lorneDex.TimeslipsAPI;
using Microsoft.Win32;
using Newtonsoft.Json;
using RestSharp;
using Xunit;

namespace lorneDex.Tests
{
    public class ModelTests
    {
        public ModelTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>
        /// An abbreviation file as the host writes it: a preamble, then per entry a header, four
        /// bytes and the token, a separator, two bytes and the description.
        /// </summary>
        internal static string WriteAbbreviationFile(string name, params string[] tokensAndDescriptions)
        {
            byte[] header = { 0xD8, 0x27, 0x01, 0x00 };
            byte[] separator = { 0x00, 0x01, 0x00, 0xD0, 0x07 };
            List<byte> file = new List<byte>(Encoding.ASCII.GetBytes("file preamble"));
            // Arguments come in token/description pairs; an odd count throws
            // IndexOutOfRangeException on the last pair's description.
            for (int i = 0; i < tokensAndDescriptions.Length; i += 2)
            {
                file.AddRange(header);
                // These four bytes and the two before each description are filler; the token and
                // description asserts pass only if the reader skips them rather than taking them
                // as text.
                file.AddRange(new byte[] { 1, 2, 3, 4 });
                file.AddRange(Encoding.ASCII.GetBytes(tokensAndDescriptions[i]));
                file.AddRange(separator);
                file.AddRange(new byte[] { 9, 9 });
                file.AddRange(Encoding.ASCII.GetBytes(tokensAndDescriptions[i + 1]));
            }
            // The full path is returned so callers hand it straight to the loader.
            string path = Path.Combine(TestEnvironment.Home, name);
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        [Fact]
        public void AbbreviationFileEntriesAreReadWithRtfMadePlain()
        {
            // The second description is RTF, so the loader must strip the control words; the Trim
            // below absorbs any whitespace left around the text.
            string path = WriteAbbreviationFile("personal.abr", "mtg", "Meeting with client", "rsch", @"{\rtf1\ansi Legal research\par}");

            List<AbbreviationDataClass> abbreviations = AbbreviationFileManager.LoadAbbreviationFile(path);

            Assert.Equal(new[] { "mtg", "rsch" }, abbreviations.Select(a => a.TOKEN));
            Assert.Equal("Meeting with client", abbreviations[0].DESC);
            Assert.Equal("Legal research", abbreviations[1].DESC.Trim());
        }

        [Fact]
        public void JsonLeavesOutTheBookkeepingFieldsAndReadsRecordsBack()
        {
            UserDataClass user = new UserDataClass() { RECID = 7, NN1 = "Ann", EDITCOUNT = 3, onlineId = "on-7", addRecordId = "add", timestamp = DateTime.Now };
            // With this resolver the record keeps data fields such as RECID and NN1, while the
            // sync bookkeeping fields listed below are left out.
            JsonSerializerSettings settings = new JsonSerializerSettings() { ContractResolver = new IgnorableSerializerContractResolver() };

            string json = JsonConvert.SerializeObject(user, settings);

            Assert.Contains("\"RECID\":7", json);
            Assert.Contains("\"NN1\":\"Ann\"", json);
            foreach (string hidden in new[] { "EDITCOUNT", "onlineId", "addRecordId", "timestamp", "newRecord", "createDate" })
                Assert.DoesNotContain(hidden, json);

            // The RestSharp serializer must round-trip the same record type, and its body must not
            // mention the unset COMPNAME.
            NewtonsoftJsonSerializer serializer = NewtonsoftJsonSerializer.Default;
            string body = serializer.Serialize(new ClientDataClass() { RECID = 4, NN1 = "Acme" });
            ClientDataClass read = serializer.Deserialize<ClientDataClass>(new RestResponse() { Content = body });
            Assert.Equal(4, read.RECID);
            Assert.Equal("Acme", read.NN1);
            Assert.DoesNotContain("COMPNAME", body);
        }

        [Fact]
        public void HostVersionAndLoginIdComeFromTheRegistry()
        {
            // CreateSubKey opens keys that already exist, so repeated runs reuse them; v19 and v21
            // both exist, and the version reader must take the higher number and ignore the
            // Settings key.
            RegistryKey baseKey = Registry.CurrentUser.CreateSubKey(@"Software\Sage\Timeslips");
            baseKey.CreateSubKey("v19");
            RegistryKey station = baseKey.CreateSubKey("v21").CreateSubKey("Station");
            baseKey.CreateSubKey("Settings");

            Assert.Equal(21, TSAPIDLLManager.TimeslipsVersion());
            // A missing login id, or one not stored as a number, reads as zero.
            station.DeleteValue("UserLoginID", false);
            Assert.Equal(0, TSAPIDLLManager.GetUserLoginID());
            station.SetValue("UserLoginID", "7");
            Assert.Equal(0, TSAPIDLLManager.GetUserLoginID());
            // The value is written under the v21 Station key as an int, which the cast below
            // confirms.
            TSAPIDLLManager.SetUserLoginID(42);
            Assert.Equal(42, TSAPIDLLManager.GetUserLoginID());
            Assert.Equal(42, (int) baseKey.OpenSubKey(@"v21\Station").GetValue("UserLoginID"));
        }

        [Fact]
        public void TheNewestHostLibraryIsCopiedIntoTheProgramFolder()
        {
            string installPath = Path.Combine(TestEnvironment.Home, "host-install") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(installPath);
            // Any two libraries with file versions do: the install folder holds the newer one.
            File.Copy(typeof(JsonConvert).Assembly.Location, installPath + "TSDBAP32.DLL", true);
            // Without the host's registry branch only the system folders are searched.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Sage", false);
            new TSAPIDLLManager().FindMostRecentAPIDLLs();
            // The program-folder copy starts as a different library, so equal bytes afterwards
            // prove the search replaced it.
            string programCopy = Path.Combine(System.Windows.Forms.Application.StartupPath, "TSDBAP32.DLL");
            File.Copy(typeof(Assert).Assembly.Location, programCopy, true);
            // The search finds the install folder through this InstallPath value under a version
            // key.
            Registry.CurrentUser.CreateSubKey(@"Software\Sage\Timeslips\v21\General").SetValue("InstallPath", installPath);
            try
            {
                new TSAPIDLLManager().FindMostRecentAPIDLLs();

                Assert.Equal(File.ReadAllBytes(installPath + "TSDBAP32.DLL"), File.ReadAllBytes(programCopy));
            }
            finally
            {
                // Removed so the program folder is left without this copy.
                File.Delete(programCopy);
            }
        }

        [Fact]
        public void DevicesStringListsEachDeviceWithItsAppVersion()
        {
            CustomerDataClass customer = new CustomerDataClass();
            // A new customer, with devices unset, gives an empty string.
            Assert.Equal("", customer.devicesString());

            customer.devices = new List<DeviceDataClass>() { new DeviceDataClass() { OS = "iOS", appVer = "3.1" }, new DeviceDataClass() { OS = "Android" } };
            // Each device is its OS, plus its app version in parentheses when one is set, joined
            // by comma and space in list order.
            Assert.Equal("iOS (3.1), Android", customer.devicesString());
        }

        [Fact]
        public void ClientsAndUsersWithLongIdsAreFoundInASet()
        {
            // int.MaxValue + 1 does not fit in an int, so hashing and equality must use the full
            // long id; the third argument differs within each pair and must not affect equality.
            long id = int.MaxValue + 1L;
            Assert.Contains(new ClientObj("Acme", id, false), new HashSet<ClientObj>() { new ClientObj("Acme", id, true) });
            Assert.Contains(new UserObj("Alice", id, false), new HashSet<UserObj>() { new UserObj("Alice", id, true) });
        }

        [Fact]
        public void SlipEndDateIsADaySerial()
        {
            // GetEndDate reads the text as a day count, and these two pairs pin both its starting
            // point and its step.
            Assert.Equal(new DateTime(1900, 1, 1), new SlipDataClass() { EndDate = "2" }.GetEndDate());
            Assert.Equal(new DateTime(2023, 3, 15), new SlipDataClass() { EndDate = "45000" }.GetEndDate());
        }

        [Fact]
        public void DebugLogIsWrittenOnlyInDebugMode()
        {
            string logFile = Path.Combine(TestEnvironment.SettingsFolder, "log.txt");
            // File.Delete does nothing when the file is absent, so the first check starts with no
            // log.
            File.Delete(logFile);
            DebugClass.WriteLogEntry("not logged");
            Assert.False(File.Exists(logFile));

            DataSyncManager.Instance.settings.debugMode = true;
            try
            {
                DebugClass.WriteLogEntry("logged entry");
            }
            finally
            {
                // Reset in finally, because the settings object behind DataSyncManager.Instance is
                // shared by every test.
                DataSyncManager.Instance.settings.debugMode = false;
            }
            // The file was deleted above and the first call wrote nothing, so its whole text is
            // this one CRLF-ended entry.
            Assert.Equal("logged entry\r\n", File.ReadAllText(logFile));
        }

        [Fact]
        public void SecondsCountWholeSecondsFromYearOne()
        {
            // The 900 ms fraction must be truncated, not rounded up: the expected value is the
            // whole-second tick count divided by TicksPerSecond.
            DateTime date = new DateTime(2020, 1, 1, 0, 0, 1).AddMilliseconds(900);
            Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 1).Ticks / TimeSpan.TicksPerSecond, TimeDateClass.DateTimeToSeconds(date));
        }
    }
}
