using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.ApiCacheManager.Interfaces;
using Valribex.Connectors.Manager.BusinessObjects.Enumerators;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    /// <summary>
    /// Talks to the connector service for connection data and token refresh, and sends arbitrary
    /// platform API calls.
    /// </summary>
    public class ConnectionRepository : IConnectionRepository
    {
        private readonly IApiCacheManager _apiCacheManager;

        public string ConnectionRefreshAccessTokenUrl { get; set; }
        public string ValribexConnectorApiUrl { get; set; }
        public string ConnectionGetUrl { get; set; }

        public ConnectionRepository(IApiCacheManager apiCacheManager)
        {
            _apiCacheManager = apiCacheManager;
        }


        public IConnection Get(Guid connectionReference)
        {
            IRestRequest request = _apiCacheManager.BuildRequest(Method.GET, null, null, DataFormat.Json);
            request.Resource = ConnectionGetUrl;
            request.AddUrlSegment("connectionReference", connectionReference.ToString());

            // The request goes through the cache manager against the connector API base URL.
            IRestResponse result = _apiCacheManager.Execute(ValribexConnectorApiUrl, request, true);


            // Deserializes into the concrete Connection type because the interface type cannot be
            // deserialized directly.
            return JsonConvert.DeserializeObject<Valribex.Connectors.Manager.BusinessObjects.Implementations.Connection>(result.Content);
        }

        public IRestResponse ExecuteApi(IApi api)
        {
            Uri uriAddress = new Uri(api.Url);
            // The client base is only scheme plus authority; path and query go into the request
            // resource.
            RestClient client = new RestClient(uriAddress.Scheme + "://" + uriAddress.Authority);
            // Path and query are URL-decoded first so RestSharp does not encode already-encoded
            // characters a second time.
            RestRequest request = new RestRequest(System.Web.HttpUtility.UrlDecode(uriAddress.PathAndQuery), api.Method);
            request.Parameters.AddRange(api.Parameters);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            IRestResponse response = client.Execute(request);
            return response;
        }

        public IRestResponse RefreshToken(Guid connectionReference)
        {
            RestClient client = new RestClient(ValribexConnectorApiUrl);

            RestRequest request = new RestRequest(ConnectionRefreshAccessTokenUrl, Method.POST);
            // Fills the {connectionReference} segment expected in the refresh URL template.
            request.AddParameter("connectionReference", connectionReference, ParameterType.UrlSegment);

            IRestResponse response = client.Execute(request);

            return response;
        }
    }
}
