using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using lorneDex.DataModel;
using lorneDex.DataSync;

namespace lorneDex.Online.Networking
{
    class OnlineLoginClass
    {
        public string email { get; set; }
        public string password { get; set; }
    }

    /// <summary>
    /// Client of the online service: company Info records, accounts, personal abbreviations and
    /// the notice that a table changed. Every call signs in with the administrator credentials
    /// from the settings and is scoped to DataSyncManager.Instance.onlineDbId.
    /// </summary>
    public class quaraTorNetworkClient
    {
        private static readonly string baseURLString = Environment.GetEnvironmentVariable("ONLINE_SERVICE_URL") ?? "https://online-service.example";
        private RestClient restClient;
        private NewtonsoftJsonSerializer newtonsoftJsonSerializer;
        public static quaraTorNetworkClient Instance { get; } = new quaraTorNetworkClient();
        private string token;

        private quaraTorNetworkClient()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            restClient = new RestClient(baseURLString);
            restClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            var resolver = new IgnorableSerializerContractResolver();
            newtonsoftJsonSerializer = new NewtonsoftJsonSerializer(new Newtonsoft.Json.JsonSerializer()
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                ContractResolver = resolver
            });
            restClient.AddHandler("application/json", newtonsoftJsonSerializer);
        }

        private RestRequest createRequest(string resource, Method method)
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

        /// <summary>
        /// Sends the request, retrying up to three more times on a gateway timeout. An error
        /// status throws NetworkException with the service's message; null is returned when
        /// every try timed out.
        /// </summary>
        private IRestResponse<T> execute<T>(RestRequest request) where T : new()
        {
            int triesCount = 0;
            do
            {
                var response = restClient.Execute<T>(request);
                if (response.StatusCode == HttpStatusCode.GatewayTimeout)
                {
                    // Connection timeout to server. It means that the server closed connection. Should retry.
                    triesCount += 1;
                    System.Threading.Thread.Sleep(1000);
                }
                else if (!IsSuccessStatusCode(response.StatusCode))
                {
                    // Server responded with an error. Should not retry.
                    throw new NetworkException(NetworkException.jsonToMessage(response.Content));
                }
                else
                {
                    return response;
                }
            } while (triesCount <= 3);

            return null;
        }

        private void signIn()
        {
            token = null;
            var request = createRequest("auth/login", Method.POST);
            request.AddBody(new OnlineLoginClass
            {
                email = DataSyncManager.Instance.settings.adminOnlineEmail,
                password = DataSyncManager.Instance.settings.adminOnlinePassword
            });
            var response = execute<LoginResultClass>(request);
            if (response == null || response.Data == null || response.Data.access_token == null)
            {
                throw new NetworkException("Could not sign in to the online service.");
            }
            token = response.Data.access_token;
        }

        public List<InfoOnlineContainerClass> Info(DateTime modifiedSince)
        {
            signIn();
            var request = createRequest("info", Method.GET);
            request.AddQueryParameter("db_id", DataSyncManager.Instance.onlineDbId);
            request.AddQueryParameter("modified_since", modifiedSince.ToString("yyyy-MM-ddTHH:mm:ss"));
            var response = execute<OnlineInfosClass>(request);
            return response != null && response.Data != null ? response.Data.info : null;
        }

        /// <summary>
        /// The service stores each abbreviation as a new record with its own id.
        /// </summary>
        public void CreateAbbreviations(List<AbbreviationDataClass> abbreviations)
        {
            signIn();
            var body = new OnlineAbbreviationsClass();
            body.abbreviations = new List<AbbreviationOnlineContainerClass>();
            foreach (AbbreviationDataClass abbreviation in abbreviations)
            {
                body.abbreviations.Add(new AbbreviationOnlineContainerClass
                {
                    db_id = DataSyncManager.Instance.onlineDbId,
                    record_data = abbreviation
                });
            }
            var request = createRequest("abbreviations", Method.POST);
            request.AddBody(body);
            execute<OnlineAbbreviationsClass>(request);
        }

        public void PublishTableChanged(DataChangedClass changed)
        {
            signIn();
            var request = createRequest("changes", Method.POST);
            request.AddQueryParameter("db_id", DataSyncManager.Instance.onlineDbId);
            request.AddBody(changed);
            execute<DataChangedClass>(request);
        }

        public List<CustomerOnlineContainerClass> Customers()
        {
            signIn();
            var request = createRequest("customers", Method.GET);
            request.AddQueryParameter("db_id", DataSyncManager.Instance.onlineDbId);
            var response = execute<OnlineCustomersClass>(request);
            return response != null && response.Data != null ? response.Data.customer : null;
        }

        public void UpdateCustomer(CustomerOnlineContainerClass customer)
        {
            signIn();
            var request = createRequest("customers/" + Uri.EscapeDataString(customer.id), Method.PUT);
            request.AddBody(customer);
            execute<CustomerOnlineContainerClass>(request);
        }

        private bool IsSuccessStatusCode(HttpStatusCode statusCode)
        {
            return ((int)statusCode >= 200) && ((int)statusCode <= 299);
        }
    }
}
