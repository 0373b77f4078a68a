/*
 * Exercises WordPressClient.Instance against one local portal, started in a static field on a free
 * port, whose stored users and recorded requests the tests inspect. Every test goes through the
 * shared client and portal and registers new random emails, so tests do not clash over users. The
 * tests check registration, existence lookups, ids, and the portal's error messages.
 */
using System;
using System.Linq;

using lorneDex.Online.Networking;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace lorneDex.Tests
{
    public class ShopPortalTests
    {
        // Started, and SHOP_PORTAL_URL set, before WordPressClient.Instance is first touched.
        private static readonly ShopPortalStandIn portal = StartPortal();

        private static ShopPortalStandIn StartPortal()
        {
            ShopPortalStandIn standIn = new ShopPortalStandIn(TestEnvironment.FreePort());
            standIn.Start();
            Environment.SetEnvironmentVariable("SHOP_PORTAL_URL", standIn.Address);
            return standIn;
        }

        private static string NewEmail()
        {
            // Eight hex digits of a new GUID keep each address unique within the portal's user
            // list.
            return "user-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        }

        [Fact]
        public void ARegisteredUserExistsWithBothNamesSet()
        {
            WordPressClient client = WordPressClient.Instance;
            string email = NewEmail();
            Assert.False(client.UserExists(email));

            Assert.True(client.RegisterUser(email, "secret", "Ada", "Lovelace"));

            Assert.True(client.UserExists(email));
            int id = client.GetUserID(email);
            // Known users get a positive portal id; an unknown email gives -1, as the next test
            // shows.
            Assert.True(id > 0);
            JObject user = portal.Users.Single(x => (int)x["id"] == id);
            Assert.Equal(email, (string)user["email"]);
            Assert.Equal("Ada", (string)user["first_name"]);
            Assert.Equal("Lovelace", (string)user["last_name"]);
        }

        [Fact]
        public void GetUserIDIsMinusOneForAnUnknownEmail()
        {
            Assert.Equal(-1, WordPressClient.Instance.GetUserID(NewEmail()));
        }

        [Fact]
        public void AnErrorStatusRaisesNetworkExceptionWithThePortalsMessage()
        {
            string email = NewEmail();
            Assert.True(WordPressClient.Instance.RegisterUser(email, "secret", "Grace", "Hopper"));

            // The portal rejects a second registration of the same email, and the client raises
            // NetworkException carrying the portal's message text.
            NetworkException e = Assert.Throws<NetworkException>(() => WordPressClient.Instance.RegisterUser(email, "secret", "Grace", "Hopper"));
            Assert.Contains("Sorry, the email address " + email + " is already registered.", e.Message);
        }

        [Fact]
        public void TheTokenRequestKeepsTheCredentialsOutOfTheURL()
        {
            Assert.NotNull(WordPressClient.Instance.GetToken());
            // None of the requests the portal recorded may contain the service password.
            Assert.DoesNotContain(portal.Requests.ToList(), r => r.Contains(ShopPortalStandIn.ServicePassword));
        }

        [Fact]
        public void AnEmailWithAPlusSignIsFound()
        {
            // The plus sign must reach the portal intact; in a form-encoded URL an unescaped plus
            // could arrive as a space.
            string email = NewEmail().Replace("@", "+tag@");
            Assert.True(WordPressClient.Instance.RegisterUser(email, "secret", "Ada", "Lovelace"));
            Assert.True(WordPressClient.Instance.UserExists(email));
        }

        [Fact]
        public void RegisteringAnEmailInsideAnotherLeavesTheOtherUsersNames()
        {
            string email = NewEmail();
            // One email ends with the other, so a lookup matching by substring could hit the wrong
            // user; each user must keep its own first name.
            Assert.True(WordPressClient.Instance.RegisterUser("jo" + email, "secret", "Jo", "March"));
            Assert.True(WordPressClient.Instance.RegisterUser(email, "secret", "Amy", "March"));
            Assert.Equal("Jo", (string)portal.Users.Single(x => (string)x["email"] == "jo" + email)["first_name"]);
            Assert.Equal("Amy", (string)portal.Users.Single(x => (string)x["email"] == email)["first_name"]);
        }
    }
}
