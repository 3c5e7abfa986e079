using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using Newtonsoft.Json;
using RestSharp;
using System.Net;

namespace SOLTETEC.LinkedIn.BusinessServices.Common
{
    /// <summary>
    /// This class contains methods for rest services.
    /// </summary>
    /// <seealso cref="SOLTETEC.LinkedIn.BusinessServices.Interfaces.IRestService" />
    public class RestService : IRestService
    {
        /// <summary>
        /// Returns rest response by calling REST service using requested URL.
        /// </summary>
        /// <param name="apiUrl">API URL to call.</param>
        /// <param name="authToken">Auth token.</param>
        /// <returns>Response of rest service.</returns>
        public IRestResponse CallGetApi(string apiUrl, string authToken)
        {
            var client = new RestClient(apiUrl);
            var request = new RestRequest();
            // These are process-wide settings, so every call here also changes them for all other
            // HTTP traffic in the process.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (!string.IsNullOrWhiteSpace(authToken))
            {
                // The header is only added for a non-blank token, so callers may pass an empty
                // string for unauthenticated calls.
                request.AddHeader("authorization", "Bearer " + authToken);
            }

            // Execute does not throw on HTTP errors; callers must check IsSuccessful and
            // StatusCode themselves.
            return client.Execute(request, Method.GET);
        }

        /// <summary>
        /// Returns rest response by calling REST service using requested URL and auth token in header.
        /// </summary>
        /// <typeparam name="T">Any model which needs to convert into JSON.</typeparam>
        /// <param name="apiUrl">API URL to call.</param>
        /// <param name="authToken">Auth token.</param>
        /// <param name="body">The body.</param>
        /// <param name="method">The method.</param>
        /// <returns>Response of rest service.</returns>
        public IRestResponse CallApiWithAuth<T>(string apiUrl, string authToken, T body, Method method = Method.POST)
        {
            var client = new RestClient(apiUrl);
            var request = new RestRequest(method);
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (!string.IsNullOrWhiteSpace(authToken))
            {
                request.AddHeader("authorization", "Bearer " + authToken);
            }

            if (body != null)
            {
                // The body is serialised to a JSON string first, so the request carries that
                // string as its JSON content.
                request.AddJsonBody(JsonConvert.SerializeObject(body));
            }

            // The method comes from the RestRequest, defaulting to POST when the caller gives
            // none.
            return client.Execute(request);
        }

        /// <summary>
        /// Returns rest response by calling REST service using requested URL and body in json format.
        /// </summary>
        /// <typeparam name="T">Any model which needs to convert into JSON.</typeparam>
        /// <param name="apiUrl">API URL to call.</param>
        /// <param name="body">The body.</param>
        /// <returns>
        /// Response of rest service.
        /// </returns>
        public IRestResponse CallApiAsJsonBody<T>(string apiUrl, T body)
        {
            var client = new RestClient(apiUrl);
            var request = new RestRequest(Method.POST);
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // No authorization header is ever added here, unlike CallApiWithAuth.
            request.AddJsonBody(JsonConvert.SerializeObject(body));
            return client.Execute(request);
        }

        /// <summary>
        /// Returns response of api in generic model.
        /// </summary>
        /// <typeparam name="T">Model expected from apiYou can create model of json response using jsoneditoronline.</typeparam>
        /// <param name="apiUrl">API URL to call.</param>
        /// <returns>Response from Api, in requested model.</returns>
        public T CallApi<T>(string apiUrl)
        {
            var client = new RestClient(apiUrl);
            var request = new RestRequest();
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var response = client.Execute(request, Method.GET);
            // Any failure, non-200 code or blank content yields default(T), which is null for
            // reference types, so callers cannot tell an error from an empty result.
            if (response.IsSuccessful && response.StatusCode == HttpStatusCode.OK && !string.IsNullOrWhiteSpace(response.Content))
            {
                return JsonConvert.DeserializeObject<T>(response.Content);
            }
            return default(T);
        }
    }
}
