/*
 * Builds the response-cache store key from three parts: resource path, query string and selected
 * request header values. If the request's Items hold a CahceKeyModelOption, as
 * HttpCacheKeyAttribute stores, its Rule can shorten the path to a regex match and its flag can
 * drop the query string. Without that option, the full path and query string are used.
 */
using Valribex.Api.Framework.Extensions;
using Marvin.Cache.Headers;
using Marvin.Cache.Headers.Domain;
using Marvin.Cache.Headers.Interfaces;
using Microsoft.AspNetCore.Http;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Valribex.Api.Framework.Models;

namespace Valribex.Api.Framework
{
    public class SoltetecStoreKeyGenerator : IStoreKeyGenerator
    {
        public Task<StoreKey> GenerateStoreKey(StoreKeyContext context)
        {
          
            string resourcePath = string.Empty;
            string queryString = string.Empty;
            bool ignoreQueryString = false;

            if (context.HttpRequest.HttpContext.Items.TryGetValue(HttpContextExtensions.ContextItemsCahceKeyModelOption, out object cahceKeyModelOption))
            {
                if (cahceKeyModelOption is CahceKeyModelOption model)
                {
                    ignoreQueryString = model.IgnoreQueryString;
                    if (!string.IsNullOrWhiteSpace(model.Rule))
                    {
                        // The match is case-insensitive. For example, the rule "/v1.0/[^/]+" on
                        // the path "/api/v1.0/orders/search" gives "/v1.0/orders", so every
                        // request under that resource shares one path part.
                        var match = Regex.Match(context.HttpRequest.Path.ToString(), model.Rule, RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            resourcePath = match.Value;
                        }
                    }
                }
            }


            // With VaryByAll, the values of every header are used. Otherwise only headers named in
            // Vary count, compared without regard to case. Only the values enter the key, not the
            // header names.
            var requestHeaderValues = context.VaryByAll
                                          ? context.HttpRequest.Headers.SelectMany(h => h.Value).ToList()
                                          : context.HttpRequest.Headers
                                                                      .Where(x => context.Vary.Any(h => h.Equals(x.Key, StringComparison.CurrentCultureIgnoreCase)))
                                                                      .SelectMany(h => h.Value).ToList();

            // Used when there is no option, no rule, or no match: the key then falls back to the
            // full request path.
            if (string.IsNullOrWhiteSpace(resourcePath))
            {
                resourcePath = context.HttpRequest.Path.ToString();
            }

            if (!ignoreQueryString)
            {
                queryString = context.HttpRequest.QueryString.ToString();
            }

            var key = new StoreKey
            {
                {"resourcePath",    resourcePath},
                {"queryString",     queryString},
                {"requestHeaderValues", string.Join("-", requestHeaderValues)}
            };

            return Task.FromResult(key);
        }
    }
}
