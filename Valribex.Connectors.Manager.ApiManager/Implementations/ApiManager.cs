/*
 * Runs HTTP calls described by IApi definitions through RestSharp. Execute parses the definition's
 * address, BuildClient fills {name} placeholders in its scheme and authority from the
 * extra-parameter dictionary, and BuildRequest turns its path, query and parameter list into a
 * request. Each response, including the one GetConnection deserializes into a Connection, goes
 * through ValidateResponse, which turns an unsuccessful reply into an exception carrying the
 * response body. GetActionApi picks one action's IApi from a connection's service by name.
 */
using Valribex.Connectors.Manager.ApiManager.Interfaces;
using Valribex.Connectors.Manager.BusinessObjects.Implementations;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valribex.Connectors.Manager.ApiManager.Implementations
{
    public class ApiManager : IApiManager
    {
        /// <summary>
        /// Sends the request untyped; the caller gets the raw response only when it is successful,
        /// otherwise ValidateResponse throws.
        /// </summary>
        public IRestResponse Execute(IApi api, IDictionary<string, object> aditionalParameters)
        {
            // Only scheme, host and port of this address feed the client; path and query become
            // the request resource, so user info in it is not passed on.
            Uri uri = new Uri(api.Url);
            IRestClient client = BuildClient(uri, aditionalParameters);
            IRestRequest request = BuildRequest(api, uri, aditionalParameters);
            IRestResponse response = client.Execute(request);

            ValidateResponse(response);

            return response;
        }

        /// <summary>
        /// Same steps as the untyped overload, with RestSharp deserializing the body into T;
        /// validation runs after deserialization, so an error reply still throws.
        /// </summary>
        public IRestResponse<T> Execute<T>(IApi api, IDictionary<string, object> aditionalParameters) where T : new()
        {
            Uri uri = new Uri(api.Url);
            IRestClient client = BuildClient(uri, aditionalParameters);
            IRestRequest request = BuildRequest(api, uri, aditionalParameters);
            IRestResponse<T> response = client.Execute<T>(request);

            ValidateResponse(response);

            return response;
        }

        /// <summary>
        /// Returns null when the connection, its service or its action list is missing, or no
        /// action name matches; names compare ignoring case and culture, and the first match wins.
        /// </summary>
        public IApi GetActionApi(string actionName, IConnection connection)
        {
            return connection?.Service?.Actions?
                .FirstOrDefault(a => a.Name.Equals(actionName, StringComparison.InvariantCultureIgnoreCase))?.Api;
        }

        /// <summary>
        /// Fetches a connection definition with a GET request to the given address and reads the
        /// JSON reply as a Connection.
        /// </summary>
        public IConnection GetConnection(string url)
        {
            IRestClient client = new RestClient(url);
            IRestRequest request = new RestRequest
            {
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };
            IRestResponse<Connection> response = client.Execute<Connection>(request);

            ValidateResponse(response);

            return response.Data;
        }

        /// <summary>
        /// Replaces each {name} token with the string form of the matching dictionary value, so
        /// "svc-{env}" with env = "test" becomes "svc-test". Tokens with no entry or a null value
        /// stay as written. The lazy pattern stops at the first closing brace, so "{a}{b}" yields
        /// two tokens.
        /// </summary>
        private string BuildUrl(string url, IDictionary<string, object> aditionalParameters)
        {
            Regex regex = new Regex(@"(?s){.+?}", RegexOptions.IgnoreCase);
            MatchCollection urlParameters = regex.Matches(url);

            if (urlParameters.Count > 0)
            {
                foreach (var urlParameter in urlParameters)
                {
                    string urlParameterName = urlParameter.ToString().TrimEnd('}').TrimStart('{');

                    aditionalParameters.TryGetValue(urlParameterName, out object urlParameterValue);

                    if (urlParameterValue != null)
                    {
                        url = url.Replace(urlParameter.ToString(), urlParameterValue.ToString());
                    }
                }
            }

            return url;
        }

        private void ValidateResponse(IRestResponse response)
        {
            if (!response.IsSuccessful)
            {
                throw new Exception(response.Content);
            }
        }

        private IRestClient BuildClient(Uri uri, IDictionary<string, object> aditionalParameters)
        {
            return new RestClient(BuildUrl(uri.Scheme + "://" + uri.Authority, aditionalParameters));
        }

        private IRestRequest BuildRequest(IApi api, Uri uri, IDictionary<string, object> aditionalParameters)
        {
            IRestRequest request = new RestRequest(api.Method);

            // Only the braces escaped by Uri are decoded, so they come back as "{name}" for segment
            // substitution while other escaped characters in the query stay escaped.
            request.Resource = uri.PathAndQuery.Replace("%7B", "{").Replace("%7D", "}");

            // An explicit Value wins, and the dictionary is consulted only when that value is
            // null.
            foreach (Valribex.Connectors.Manager.BusinessObjects.Implementations.Parameter item in api.Parameters)
            {
                object value = item.Value;

                if (value == null)
                {
                    aditionalParameters.TryGetValue(item.Name, out value);
                }

                if (item.Type == ParameterType.RequestBody)
                {
                    request.AddJsonBody(value);
                }
                else if (item.Type == ParameterType.UrlSegment)
                {
                    request.AddUrlSegment(item.Name, value.ToString());
                }
                else
                {
                    request.AddParameter(item.Name, value, item.Type);
                }
            }

            return request;
        }
    }
}
