/*
 * Calls a WordPress site's REST API to look up, register and update user accounts, sending a
 * bearer token fetched just before each operation. One shared instance holds the RestClient, a
 * Newtonsoft serializer registered for JSON responses, and the last token, which createRequest
 * reads; GetToken must therefore run before a request is built. Each call retries a gateway
 * timeout, or a 2xx reply lacking the expected data, after a one-second pause. Any other non-2xx
 * status throws NetworkException at once.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace lorneDex.Online.Networking
{
    /// <summary>
    /// Result classes are plain shapes for JSON payloads, with lowercase property names that mirror
    /// the keys in the server's JSON.
    /// </summary>
    public class DeleteResultClass
    {
        public string guid { get; set; }
        public bool deleted { get; set; }
    }

    public class DeleteResponseClass
    {
        public DeleteResultClass result { get; set; }
    }

    public class LoginResultClass
    {
        public string access_token { get; set; }
    }

    public class WorldClockResultClass
    {
        public DateTime datetime { get; set; }
    }

    /// <summary>
    /// Shape of an error payload, with an error name, a description text and a numeric code.
    /// </summary>
    public class NetworkErrorClass
    {
        public string error { get; set; }
        public string description { get; set; }
        public int code { get; set; }
    }

    public class WordPressClient
    {
        /// <summary>
        /// This is read once when the type initializes, and the environment variable overrides the
        /// built-in base address. Static initializers run in textual order, so this field must stay
        /// above Instance, whose constructor passes it to RestClient.
        /// </summary>
        private static readonly string baseURLString = Environment.GetEnvironmentVariable("SHOP_PORTAL_URL") ?? "https://www.shop-portal.example";
        private RestClient restClient;
        private NewtonsoftJsonSerializer newtonsoftJsonSerializer;
        /// <summary>
        /// The constructor is private, so this is the only client and every caller shares its token
        /// field.
        /// </summary>
        public static WordPressClient Instance { get; } = new WordPressClient();
        /// <summary>
        /// Holds the last token from GetToken and is overwritten by each public operation.
        /// createRequest reads it, and a null or empty value means no Authorization header.
        /// </summary>
        private string token;

        private WordPressClient()
        {
            // ServicePointManager is static, so this protocol choice applies to connections made
            // anywhere in the process, not only to this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            restClient = new RestClient(baseURLString);
            // Turning caching off makes each retry reach the server instead of being answered from
            // a cached response.
            restClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            var resolver = new DataSync.IgnorableSerializerContractResolver();
            newtonsoftJsonSerializer = new NewtonsoftJsonSerializer(new Newtonsoft.Json.JsonSerializer()
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                ContractResolver = resolver
            });
            // Register as default Deserializer
            restClient.AddHandler("application/json", newtonsoftJsonSerializer);
        }

        /// <summary>
        /// Builds a JSON request whose body is written by the shared Newtonsoft serializer. The
        /// bearer header comes from whatever token is stored at call time, so once a token exists,
        /// the token request itself also carries the previous one.
        /// </summary>
        public RestRequest createRequest(string resource, Method method)
        {
            var request = new RestRequest(resource, method);
            request.JsonSerializer = newtonsoftJsonSerializer;
            request.RequestFormat = DataFormat.Json;
            if (token != null && token.Length > 0)
            {
                request.AddHeader("Authorization", "Bearer " + token);
            }
            return request;
        }

        public string GetToken()
        {
            // Credentials travel in the form body, not the query string.
            var resource = "wp-json/jwt-auth/v1/token";
            var request = createRequest(resource, Method.POST);
            request.AddParameter("username", "YOUR_SERVICE_USERNAME");
            request.AddParameter("password", "YOUR_SERVICE_PASSWORD");

            // Every loop in this class follows the same rule: the counter rises only on a failed
            // try, and the loop runs while it is at most 3. Four failures leave triesCount at 1,
            // 2, 3 and then 4, and the check 4 <= 3 ends the loop, so there are at most four
            // requests and four one-second sleeps.
            int triesCount = 0;
            bool operationSuccessful = false;
            do
            {
                // Only a 504 status counts as transient. Any other non-2xx status throws below,
                // with a message built from the response body.
                var response = restClient.Execute<TokenClass>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                {
                    // Connection timeout to server. It means that the  server closed connection. Should retry.
                    operationSuccessful = false;
                }
                else if (!IsSuccessStatusCode(response.StatusCode))
                {
                    // Server responded with an error. Should not retry.
                    throw new NetworkException(NetworkException.jsonToMessage(response.Content));
                }
                else
                {
                    // A 2xx reply whose body has no token is treated like a timeout and retried.
                    operationSuccessful = response.Data != null && response.Data.token != null;
                }

                if (!operationSuccessful)
                {
                    triesCount += 1;
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    if (response.Data.token != null)
                    {
                        return response.Data.token;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }

            } while (!operationSuccessful && triesCount <= 3);

            // Reached after four tries without a token. GetUserID turns this into -2 and the other
            // operations turn it into false.
            return null;
        }

        public int GetUserID(string email)
        {
            // Stores the new token in the shared field so that createRequest below attaches it.
            token = GetToken();
            // -2 means no token and is kept apart from -1, which means no matching user.
            // UserExists turns both into false.
            if (token == null)
                return -2;

            // The search is a text match, so the results are checked for exactly this e-mail, which
            // only the edit context returns.
            var resource = "wp-json/wp/v2/users?context=edit&search=" + Uri.EscapeDataString(email);
            var request = createRequest(resource, Method.GET);

            int triesCount = 0;
            bool operationSuccessful = false;
            do
            {
                // The reply is a JSON array, because the search can match several users or none.
                var response = restClient.Execute<List<WordPressUserClass>>(request);
                if (response.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                {
                    // Connection timeout to server. It means that the  server closed connection. Should retry.
                    operationSuccessful = false;
                }
                else if (!IsSuccessStatusCode(response.StatusCode))
                {
                    // Server responded with an error. Should not retry.
                    throw new NetworkException(NetworkException.jsonToMessage(response.Content));
                }
                else
                {
                    operationSuccessful = response.Data != null && response.Data != null;
                }
                if (!operationSuccessful)
                {
                    triesCount += 1;
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    // When no result has this e-mail, operationSuccessful is already true, so the
                    // loop ends and -1 is returned with no further try.
                    var user = response.Data.FirstOrDefault(x => string.Equals(x.email, email, StringComparison.OrdinalIgnoreCase));
                    // The e-mail comparison ignores case, so addresses that differ only in letter
                    // case still match.
                    if (user != null)
                    {
                        return user.id;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }

            } while (!operationSuccessful && triesCount <= 3);

            // Reached when no result matches the e-mail or when all four tries ran out.
            return -1;
        }

        public bool UserExists(string email)
        {
            // -1, -2 and an id of 0 all give false, and exceptions thrown by GetUserID pass
            // through to the caller.
            return GetUserID(email) > 0;
        }

        public bool RegisterUser(string email, string password, string firstName, string lastName)
        {
            token = GetToken();
            if (token == null)
                return false;

            // Register User
            var resource = "wp-json/wp/v2/users/register";
            var request = createRequest(resource, Method.POST);
            var regClass = new WordPressRegisterClass();
            // The e-mail is used as both username and e-mail, so the account created here is the
            // one GetUserID later finds by e-mail.
            regClass.username = email;
            regClass.email = email;
            regClass.password = password;
            // With RequestFormat set to JSON, AddBody writes the object through
            // request.JsonSerializer, which createRequest set to the shared Newtonsoft serializer.
            request.AddBody(regClass);

            int triesCount = 0;
            bool operationSuccessful = false;
            do
            {
                var response = restClient.Execute<WordPressResponseClass>(request);
                if (response.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                {
                    // Connection timeout to server. It means that the  server closed connection. Should retry.
                    operationSuccessful = false;
                }
                else if (!IsSuccessStatusCode(response.StatusCode))
                {
                    // Server responded with an error. Should not retry.
                    throw new NetworkException(NetworkException.jsonToMessage(response.Content));
                }
                else
                {
                    // Success needs a 2xx status and also a code field of 200 in the body. A 2xx
                    // reply with any other code is retried, which sends the same registration
                    // again.
                    operationSuccessful = response.Data != null && response.Data.code == 200;
                }
                if (!operationSuccessful)
                {
                    triesCount += 1;
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    // Names are set in a second step: GetUserID fetches its own token and finds
                    // the new account, then UpdateUser fetches another token. If no id comes back,
                    // operationSuccessful is already true, so the loop exits and false is returned
                    // even though the account was created.
                    int userID = GetUserID(email);
                    if (userID > 0)
                    {
                        return UpdateUser(userID, firstName, lastName);
                    }
                }

            } while (!operationSuccessful && triesCount <= 3);

            return false;
        }

        public bool UpdateUser(int userID, string firstName, string lastName)
        {
            token = GetToken();
            if (token == null)
                return false;

            // Update User
            var resource = "wp-json/wp/v2/users/" + userID;
            var request = createRequest(resource, Method.PUT);
            var updateClass = new WordPressUpdateClass();
            updateClass.first_name = firstName;
            updateClass.last_name = lastName;
            request.AddBody(updateClass);

            int triesCount = 0;
            bool operationSuccessful = false;

            do
            {
                var response = restClient.Execute<WordPressUserClass>(request);
                if (response.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                {
                    // Connection timeout to server. It means that the  server closed connection. Should retry.
                    operationSuccessful = false;
                }
                else if (!IsSuccessStatusCode(response.StatusCode))
                {
                    // Server responded with an error. Should not retry.
                    throw new NetworkException(NetworkException.jsonToMessage(response.Content));
                }
                else
                {
                    // The update counts as done only when the returned user repeats both names
                    // exactly, using case-sensitive string equality. A mismatch sends the PUT
                    // again, up to four times in all.
                    operationSuccessful = response.Data != null && response.Data.first_name == firstName && response.Data.last_name == lastName;
                }
                if (!operationSuccessful)
                {
                    triesCount += 1;
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    return true;
                }

            } while (!operationSuccessful && triesCount <= 3);

            return false;
        }


        public bool IsSuccessStatusCode(HttpStatusCode statusCode)
        {
            // The 2xx range is inclusive: 200 and 204 pass, while 199 and 300 do not.
            return ((int)statusCode >= 200) && ((int)statusCode <= 299);
        }
    }

    /// <summary>
    /// Payload of the token endpoint, of which GetToken reads only token.
    /// </summary>
    class TokenClass
    {
        public string token { get; set; }
        public string user_email { get; set; }
        public string user_nicename { get; set; }
        public string user_display_name { get; set; }
    }

    /// <summary>
    /// One user from the users endpoint. GetUserID reads id and email, and UpdateUser compares
    /// first_name and last_name.
    /// </summary>
    class WordPressUserClass
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
    }

    class WordPressRegisterClass
    {
        public string username { get; set; }
        public string email { get; set; }
        public string password { get; set; }
    }

    class WordPressUpdateClass
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
    }

    /// <summary>
    /// Reply to a registration. RegisterUser checks that code is 200 and does not read message.
    /// </summary>
    class WordPressResponseClass
    {
        public int code { get; set; }
        public string message { get; set; }
    }


}
