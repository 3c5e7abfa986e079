/*
 * Holds the HttpContext.Items key under which HttpCacheKeyAttribute stores the cache-key option
 * for one request. Also reads that option back, returning the given default when the request has
 * none.
 */
using Valribex.Api.Framework.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;


namespace Valribex.Api.Framework.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="HttpContext"/>.
    /// </summary>
    internal static class HttpContextExtensions
    {
        internal static readonly string ContextItemsCahceKeyModelOption = "HttpCacheHeadersMiddleware-CahceKeyModelOption";

        internal static CahceKeyModelOption ExpirationModelOptionsOrDefault(
                    this HttpContext httpContext,
                    CahceKeyModelOption @default)
        {
            if (!httpContext.Items.ContainsKey(ContextItemsCahceKeyModelOption))
                return @default;

            // A direct cast, so an object of another type stored under this key throws
            // InvalidCastException.
            return (CahceKeyModelOption)httpContext.Items[ContextItemsCahceKeyModelOption];
        }

    }
}
