// Stand-in for the shop portal's account service that WordPressClient calls: the JWT token, the
// user search, register, and updating a user's first and last name. Users are kept in memory; the
// portal's own service account is the only user at the start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class ShopPortalStandIn : StandInServer
    {
        // The service account WordPressClient signs in with.
        public const string ServiceUsername = "YOUR_SERVICE_USERNAME";
        public const string ServicePassword = "YOUR_SERVICE_PASSWORD";

        public readonly List<JObject> Users = new List<JObject>();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private int nextId = 1;

        public ShopPortalStandIn(int port) : base(port)
        {
            AddUser(ServiceUsername, "service@shop-portal.example", ServicePassword);
        }

        private JObject AddUser(string username, string email, string password)
        {
            var user = new JObject
            {
                ["id"] = nextId++,
                ["username"] = username,
                ["email"] = email,
                ["password"] = password,
                ["name"] = username,
                ["first_name"] = "",
                ["last_name"] = ""
            };
            Users.Add(user);
            return user;
        }

        /// <summary>
        /// The e-mail is shown only in the edit context, as the portal does.
        /// </summary>
        private static JObject Public(JObject user, bool edit)
        {
            // Gives fewer fields than WordPress, which also returns slug, link and avatar URLs.
            // The first and last names appear here in every context, whereas WordPress shows them
            // only in the edit context.
            var result = new JObject
            {
                ["id"] = user["id"],
                ["name"] = user["name"],
                ["first_name"] = user["first_name"],
                ["last_name"] = user["last_name"]
            };
            if (edit)
            {
                result["email"] = user["email"];
            }
            return result;
        }

        /// <summary>
        /// The portal's error shape. Its code is text, so NetworkException.jsonToMessage cannot
        /// read it as a NetworkErrorClass and shows the whole body, message included.
        /// </summary>
        private static void Error(HttpListenerContext context, int status, string code, string message)
        {
            ReplyJson(context, status, new JObject
            {
                ["code"] = code,
                ["message"] = message,
                ["data"] = new JObject { ["status"] = status }
            });
        }

        protected override void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = PathOf(request).TrimEnd('/');
            string method = request.HttpMethod;

            if (method == "POST" && path == "wp-json/jwt-auth/v1/token")
            {
                var form = System.Web.HttpUtility.ParseQueryString(Encoding.UTF8.GetString(ReadBody(request)));
                Token(context, form["username"], form["password"]);
                return;
            }

            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
            {
                Error(context, 401, "jwt_auth_no_auth_header", "Authorization header not found or the token is not valid.");
                return;
            }

            if (method == "GET" && path == "wp-json/wp/v2/users")
            {
                string search = request.QueryString["search"] ?? "";
                var found = Users.Where(x => new[] { "email", "username", "name" }
                    .Any(field => ((string)x[field]).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0));
                bool edit = request.QueryString["context"] == "edit";
                ReplyJson(context, 200, new JArray(found.Select(x => Public(x, edit))));
            }
            else if (method == "POST" && path == "wp-json/wp/v2/users/register")
            {
                Register(context, ReadJson(request));
            }
            else if (method == "PUT" && path.StartsWith("wp-json/wp/v2/users/"))
            {
                UpdateUser(context, path.Substring("wp-json/wp/v2/users/".Length), ReadJson(request));
            }
            else
            {
                Error(context, 404, "rest_no_route", "No route was found matching the URL and request method.");
            }
        }

        private void Token(HttpListenerContext context, string username, string password)
        {
            JObject user = Users.FirstOrDefault(x => (string)x["username"] == username || (string)x["email"] == username);
            if (user == null || (string)user["password"] != password)
            {
                Error(context, 403, "jwt_auth_failed", "The username or password is incorrect.");
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            ReplyJson(context, 200, new JObject
            {
                ["token"] = token,
                ["user_email"] = user["email"],
                ["user_nicename"] = user["username"],
                ["user_display_name"] = user["name"]
            });
        }

        private void Register(HttpListenerContext context, JObject body)
        {
            string username = (string)body["username"];
            string email = (string)body["email"];
            string password = (string)body["password"];
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                Error(context, 400, "rest_missing_callback_param", "Username, email and password are required.");
                return;
            }
            if (Users.Any(x => string.Equals((string)x["email"], email, StringComparison.OrdinalIgnoreCase)
                || string.Equals((string)x["username"], username, StringComparison.OrdinalIgnoreCase)))
            {
                Error(context, 400, "existing_user_email", "Sorry, the email address " + email + " is already registered.");
                return;
            }
            AddUser(username, email, password);
            ReplyJson(context, 200, new JObject { ["code"] = 200, ["message"] = "User '" + username + "' Registration was Successful" });
        }

        private void UpdateUser(HttpListenerContext context, string id, JObject body)
        {
            JObject user = Users.FirstOrDefault(x => x["id"].ToString() == id);
            if (user == null)
            {
                Error(context, 404, "rest_user_invalid_id", "Invalid user ID.");
                return;
            }
            // Only first_name and last_name are applied; any other field in the body, such as
            // email or name, is ignored, whereas WordPress updates those too.
            if (body["first_name"] != null)
            {
                user["first_name"] = body["first_name"];
            }
            if (body["last_name"] != null)
            {
                user["last_name"] = body["last_name"];
            }
            ReplyJson(context, 200, Public(user, true));
        }
    }
}
