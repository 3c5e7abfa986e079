/*
 * Sends RestSharp requests through an ICacheManager. Each request is keyed by its method, URL,
 * resource and non-header parameters, and successful responses are stored with their headers.
 * Execute returns a cached body when the stored headers include Expires. It revalidates with the
 * stored ETag when the caller forces it, or when an expired entry carries must-revalidate, and
 * otherwise calls the server again. Stored entries live for the Cache-Control max-age, or for the
 * cache manager's default when none is given.
 */
using Valribex.ApiCacheManager.Interfaces;
using Rensavio.Common.Hash.Standard;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace Valribex.ApiCacheManager.Implementations
{
    public class DefaultApiCacheManager : IApiCacheManager
    {
        private readonly ICacheManager _cacheManager;

        public DefaultApiCacheManager(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        public IRestRequest BuildRequest(Method method, string resource = null, IList<Parameter> parameters = null, DataFormat requestFormat = DataFormat.Json)
        {
            IRestRequest request = new RestRequest();

            request.RequestFormat = requestFormat;
            request.Resource = resource;

            // Only Json and Xml set an Accept header; any other format sends none.
            switch (requestFormat)
            {
                case DataFormat.Json:
                    request.AddHeader("Accept", "application/json");
                    break;
                case DataFormat.Xml:
                    request.AddHeader("Accept", "text/xml");
                    break;
            }

            // A null list adds nothing beyond the Accept header.
            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    request.AddParameter(parameter);
                }
            }

            return request;
        }

        public Response Execute(string url, IRestRequest request, bool forceRevalidation = false)
        {
            IRestClient client = new RestClient(url);
            string key = GetCacheKey(url, request);
            var result = _cacheManager.Get<CacheItem>(key); 

            // On a miss the request goes straight to the server, and the result is cached only if
            // it succeeds.
            if (result is null)
            {
                return new Response(ExecuteAndSave(client, request, key));
            }

            if (forceRevalidation)
            {
                return Revalidate(result, key, client, request);
            }

            // Without an Expires header, a cached entry is not returned here: the request is sent
            // again and a successful response replaces the entry.
            object expires = GetParemeterValue("Expires", result.Headers);

            if (expires != null)
            {
                var cacheControlHeader = GetCacheControlHeader(result.Headers);

                // An expired entry is revalidated only under must-revalidate; otherwise the stale
                // content is still returned. An Expires that is not a date, such as "0", means
                // already expired.
                if (!DateTime.TryParse(expires.ToString(), out DateTime expiresAt) || DateTime.Now > expiresAt)
                {
                    if (cacheControlHeader.MustRevalidate)
                    {
                        return Revalidate(result, key, client, request);
                    }
                }

                return new Response(result.Content);
            }

            return new Response(ExecuteAndSave(client, request, key));
        }

        private IRestResponse ExecuteAndSave(IRestClient client, IRestRequest request, string cacheKey)
        {
            // The response is returned whether or not it succeeded. AddToCache keeps only
            // successful ones, so a failure leaves any older entry in place.
            IRestResponse response = client.Execute(request);

            AddToCache(cacheKey, response);

            return response;
        }

        private Response Revalidate(CacheItem itemFromCache, string cacheKey, IRestClient client, IRestRequest request)
        {
            var eTag = itemFromCache.Headers.FirstOrDefault(h => h.Name.Equals("ETag", StringComparison.InvariantCultureIgnoreCase))?.Value?.ToString();

            if (!string.IsNullOrWhiteSpace(eTag))
            {
                // The header goes onto the caller's request object. It does not change the cache
                // key, because GetCacheKey skips header parameters.
                request.AddHeader("If-None-Match", eTag);
            }

            var response = client.Execute(request);

            // A 304 returns the stored body and does not extend the entry's expiration.
            if (response.StatusCode == HttpStatusCode.NotModified)
            {
                return new Response(itemFromCache.Content);
            }

            AddToCache(cacheKey, response);

            return new Response(response);
        }

        private object GetParemeterValue(string parameterName, IEnumerable<Parameter> headers)
        {
            return headers.FirstOrDefault(h => h.Name.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase))?.Value;
        }

        private void AddToCache(string key, IRestResponse response)
        {
            if (response.IsSuccessful)
            {
                var cacheControl = GetCacheControlHeader(response.Headers);
                var itemToCache = new CacheItem() { Headers = response.Headers, Content = response.Content };

                // Example: max-age=300 gives TotalMinutes 5, so the entry expires five minutes
                // from now. With no max-age, the default DateTime lets DefaultLocalCacheManager
                // apply its own default.
                _cacheManager.Create(
                    key,
                    itemToCache,
                    cacheControl.MaxAge != null ? DateTime.Now.AddMinutes(cacheControl.MaxAge.Value.TotalMinutes) : new DateTime()
                    );
            }
        }

        private CacheControlHeaderValue GetCacheControlHeader(IEnumerable<Parameter> headers)
        {
            // When Parse yields null, an empty value is used, so MaxAge is null and MustRevalidate
            // is false.
            return CacheControlHeaderValue.Parse(GetParemeterValue("Cache-Control", headers)?.ToString()) ?? new CacheControlHeaderValue();
        }

        /// <summary>
        /// The key covers the method, the URL with its segments filled in, the resource and every
        /// parameter but the headers, such as the query and the body.
        /// </summary>
        private static string GetCacheKey(string url, IRestRequest request)
        {
            // (?s) lets the dot match newlines, and the lazy +? stops at the first closing brace,
            // so "{a}/{b}" yields two separate matches.
            var segmentMatchRegex = new Regex("(?s){.+?}", RegexOptions.IgnoreCase);
            var segmentMatches = segmentMatchRegex.Matches(url);

            if (segmentMatches.Count > 0)
            {
                foreach (var match in segmentMatches)
                {
                    var trimmed = match.ToString().TrimEnd('}').TrimStart('{');
                    var parameter = request.Parameters.FirstOrDefault(p => p.Type == ParameterType.UrlSegment && p.Name.Equals(trimmed, StringComparison.InvariantCultureIgnoreCase))?.Value;

                    if (parameter != null)
                    {
                        url = url.Replace(match.ToString(), parameter.ToString());
                    }
                }
            }

            // Each parameter becomes "Type:Name=Value", such as "QueryString:page=2". Headers are
            // left out so that Accept or If-None-Match never change the key.
            var parameters = request.Parameters.Where(p => p.Type != ParameterType.HttpHeader).Select(p => $"{p.Type}:{p.Name}={p.Value}");
            // The method, filled-in URL, resource and joined parameters are hashed with
            // Md5Generator to form the key.
            return Md5Generator.GenerateMd5Hash($"{request.Method} {url} {request.Resource} {string.Join("&", parameters)}", "");
        }
    }
}
