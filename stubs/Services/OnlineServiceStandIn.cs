// Stand-in for the online service that quaraTorNetworkClient talks to: sign-in, the company Info
// records, the accounts list, personal abbreviations and the notice that a table changed. It is
// seeded from a JSON file (online-seed.json) and keeps its records in memory; every published
// change is also appended to published-changes.log so a person can see it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class OnlineServiceStandIn : StandInServer
    {
        public readonly List<JObject> Accounts;
        public readonly List<JObject> Infos;
        public readonly List<JObject> Customers;
        public readonly List<JObject> Abbreviations;
        // Each published table name, in the order received.
        public readonly List<string> PublishedTables = new List<string>();
        public readonly string PublishLogFile;
        // access token -> signed-in account
        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();

        /// <summary>
        /// The publish log goes into logFolder, or beside the seed file when none is given.
        /// </summary>
        public OnlineServiceStandIn(int port, string seedFile, string logFolder = null) : base(port)
        {
            JObject seed = ParseJson(File.ReadAllText(seedFile));
            Accounts = ListOf(seed, "accounts");
            Infos = ListOf(seed, "info");
            Customers = ListOf(seed, "customers");
            Abbreviations = ListOf(seed, "abbreviations");
            PublishLogFile = Path.Combine(logFolder ?? Path.GetDirectoryName(Path.GetFullPath(seedFile)), "published-changes.log");
        }

        private static List<JObject> ListOf(JObject seed, string name)
        {
            var array = seed[name] as JArray;
            return array == null ? new List<JObject>() : array.Cast<JObject>().ToList();
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        private static void Error(HttpListenerContext context, int status, string error, string description)
        {
            ReplyJson(context, status, new JObject { ["error"] = error, ["description"] = description, ["code"] = status });
        }

        protected override void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = PathOf(request).TrimEnd('/');
            string method = request.HttpMethod;

            if (method == "POST" && path == "auth/login")
            {
                SignIn(context, ReadJson(request));
                return;
            }

            JObject account = null;
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization.Substring(7), out account))
            {
                Error(context, 401, "unauthorized", "A valid access token is required.");
                return;
            }
            string dbId = request.QueryString["db_id"] ?? (string)account["db_id"];

            if (method == "GET" && path == "info")
            {
                DateTime since = DateTime.MinValue;
                if (request.QueryString["modified_since"] != null)
                {
                    since = DateTime.Parse(request.QueryString["modified_since"], CultureInfo.InvariantCulture);
                }
                var found = Infos.Where(x => (string)x["db_id"] == dbId
                    && DateTime.Parse((string)x["modified_at"], CultureInfo.InvariantCulture) >= since);
                ReplyJson(context, 200, new JObject { ["info"] = new JArray(found) });
            }
            else if (method == "GET" && path == "customers")
            {
                var found = Customers.Where(x => (string)x["db_id"] == dbId);
                ReplyJson(context, 200, new JObject { ["customer"] = new JArray(found) });
            }
            else if (method == "PUT" && path.StartsWith("customers/"))
            {
                UpdateCustomer(context, path.Substring("customers/".Length), ReadJson(request));
            }
            else if (method == "POST" && path == "abbreviations")
            {
                CreateAbbreviations(context, dbId, ReadJson(request));
            }
            else if (method == "POST" && path == "changes")
            {
                Publish(context, dbId, ReadJson(request));
            }
            else
            {
                Error(context, 404, "not_found", "No route for " + method + " /" + path + ".");
            }
        }

        private void SignIn(HttpListenerContext context, JObject body)
        {
            JObject account = Accounts.FirstOrDefault(x => string.Equals((string)x["email"], (string)body["email"], StringComparison.OrdinalIgnoreCase));
            if (account == null || (string)account["password"] != (string)body["password"])
            {
                Error(context, 401, "invalid_grant", "The email address or password is incorrect.");
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = account;
            ReplyJson(context, 200, new JObject { ["access_token"] = token });
        }

        /// <summary>
        /// The sent record_data is merged into the stored one, so fields the client does not send
        /// (it leaves out onlineId and deleted) keep their values.
        /// </summary>
        private void UpdateCustomer(HttpListenerContext context, string id, JObject body)
        {
            JObject customer = Customers.FirstOrDefault(x => (string)x["id"] == id);
            if (customer == null)
            {
                Error(context, 404, "not_found", "No account with id " + id + ".");
                return;
            }
            if (body["record_data"] is JObject recordData)
            {
                var stored = (JObject)customer["record_data"];
                foreach (JProperty property in recordData.Properties())
                {
                    stored[property.Name] = property.Value;
                }
            }
            if (body["email"] != null)
            {
                customer["email"] = body["email"];
            }
            customer["modified_at"] = Now();
            ReplyJson(context, 200, customer);
        }

        private void CreateAbbreviations(HttpListenerContext context, string dbId, JObject body)
        {
            var created = new JArray();
            foreach (JObject container in (body["abbreviations"] as JArray ?? new JArray()).Cast<JObject>())
            {
                var stored = new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(),
                    ["db_id"] = (string)container["db_id"] ?? dbId,
                    ["created_at"] = Now(),
                    ["modified_at"] = Now(),
                    ["is_deleted"] = false,
                    ["record_data"] = container["record_data"]
                };
                Abbreviations.Add(stored);
                created.Add(stored);
            }
            ReplyJson(context, 201, new JObject { ["abbreviations"] = created });
        }

        private void Publish(HttpListenerContext context, string dbId, JObject body)
        {
            var tables = (body["tables"] as JArray ?? new JArray()).Select(x => (string)x).ToList();
            PublishedTables.AddRange(tables);
            File.AppendAllText(PublishLogFile, Now() + " " + dbId + " " + string.Join(",", tables) + Environment.NewLine);
            ReplyJson(context, 200, new JObject { ["tables"] = new JArray(tables) });
        }
    }
}
