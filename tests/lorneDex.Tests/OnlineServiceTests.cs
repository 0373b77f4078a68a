/*
 * Tests quaraTorNetworkClient.Instance against the online service set up by TestEnvironment, whose
 * stored abbreviations, published tables and publish log the tests read back through
 * TestEnvironment.Online. The client and the service data are shared by every test. Each test
 * therefore uses unique tokens, counts before and after, or flips the current value, so that
 * repeated runs still pass. The password test swaps the shared admin password and restores it in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using lorneDex.DataModel;
using lorneDex.DataSync;
using lorneDex.Online.Networking;
using Newtonsoft.Json.Linq;
using Xunit;

namespace lorneDex.Tests
{
    public class OnlineServiceTests
    {
        private readonly quaraTorNetworkClient client;

        public OnlineServiceTests()
        {
            TestEnvironment.Ensure();
            client = quaraTorNetworkClient.Instance;
        }

        [Fact]
        public void InfoReturnsTheCompanyRecordChangedSinceTheDate()
        {
            // A date long past returns the one company record; a date far ahead returns none.
            List<InfoOnlineContainerClass> infos = client.Info(new DateTime(1999, 1, 1, 1, 1, 0));

            InfoOnlineContainerClass info = Assert.Single(infos);
            Assert.Equal("db-1", info.db_id);
            Assert.Equal("YES", info.record_data.SEC_HIDESLIPS);
            Assert.Equal("NO", info.record_data.SEC_RATE);
            // getSettings turns the stored company fields into typed settings: here an increment
            // of 3 and decimal time on.
            Assert.Equal(3, info.record_data.getSettings().timeIncrement);
            Assert.True(info.record_data.getSettings().decimalTime);
            Assert.Empty(client.Info(new DateTime(2100, 1, 1)));
        }

        [Fact]
        public void CreateAbbreviationsStoresEachWithItsCustomerIdUnderANewId()
        {
            // A random prefix separates this run's abbreviations from any stored by earlier runs.
            string token = "t" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var abbreviations = new List<AbbreviationDataClass>()
            {
                new AbbreviationDataClass() { TOKEN = token + "a", DESC = "Attend meeting", customerId = "jane@example.com" },
                new AbbreviationDataClass() { TOKEN = token + "b", DESC = "Draft letter", customerId = "jane@example.com" }
            };

            client.CreateAbbreviations(abbreviations);

            List<JObject> stored = TestEnvironment.Online.Abbreviations.Where(x => ((string)x["record_data"]["TOKEN"]).StartsWith(token)).ToList();
            Assert.Equal(new[] { token + "a", token + "b" }, stored.Select(x => (string)x["record_data"]["TOKEN"]));
            Assert.All(stored, x => Assert.Equal("jane@example.com", (string)x["record_data"]["customerId"]));
            Assert.All(stored, x => Assert.Equal("db-1", (string)x["db_id"]));
            // Two distinct, non-empty ids show that each abbreviation was stored under its own new
            // id.
            Assert.Equal(2, stored.Select(x => (string)x["id"]).Where(id => !String.IsNullOrEmpty(id)).Distinct().Count());
        }

        [Fact]
        public void PublishTableChangedReachesTheService()
        {
            // Counted before and after, since AB may already have been published by other tests or
            // runs.
            int before = TestEnvironment.Online.PublishedTables.Count(x => x == "AB");

            DataSyncManager.Instance.PublishTableChanged("AB");

            Assert.Equal(before + 1, TestEnvironment.Online.PublishedTables.Count(x => x == "AB"));
            // The service also logs each publish as a line holding the database id and the table
            // name.
            Assert.Contains(" db-1 AB", File.ReadAllText(TestEnvironment.Online.PublishLogFile));
        }

        [Fact]
        public void ASavedAccountReadsBackChanged()
        {
            CustomerOnlineContainerClass customer = client.Customers().Single(x => x.email == "jane@example.com");
            // Both values are flipped from what is stored now: hideSlips is negated, and an
            // increment of 1 becomes 4 while any other becomes 1. The update must therefore change
            // them whatever earlier runs left.
            bool hideSlips = !customer.record_data.security.hideSlips;
            int timeIncrement = customer.record_data.settings.timeIncrement == 1 ? 4 : 1;
            customer.record_data.security.hideSlips = hideSlips;
            customer.record_data.settings.timeIncrement = timeIncrement;

            client.UpdateCustomer(customer);

            CustomerOnlineContainerClass saved = client.Customers().Single(x => x.email == "jane@example.com");
            Assert.Equal(hideSlips, saved.record_data.security.hideSlips);
            Assert.Equal(timeIncrement, saved.record_data.settings.timeIncrement);
            // The update must leave the customer's devices as they were.
            Assert.Equal(customer.record_data.devicesString(), saved.record_data.devicesString());
        }

        [Fact]
        public void AWrongPasswordRaisesNetworkExceptionWithTheServicesDescription()
        {
            string password = DataSyncManager.Instance.settings.adminOnlinePassword;
            DataSyncManager.Instance.settings.adminOnlinePassword = "wrong-password";
            try
            {
                // The exception message is the service's own description of the failure.
                NetworkException e = Assert.Throws<NetworkException>(() => client.Customers());
                Assert.Equal("The email address or password is incorrect.", e.Message);
            }
            finally
            {
                // Restored in finally, since every later online call reads this shared password.
                DataSyncManager.Instance.settings.adminOnlinePassword = password;
            }
        }
    }
}
