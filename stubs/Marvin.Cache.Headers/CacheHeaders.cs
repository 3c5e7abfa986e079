// Stand-in for Marvin.Cache.Headers, which is not served: only the members that the framework calls.
// On a GET it writes Cache-Control, Expires, Vary and an ETag of the response body, keeps the ETag
// under the store key, and answers 304 with no body when If-None-Match matches it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Marvin.Cache.Headers.Domain;
using Marvin.Cache.Headers.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Marvin.Cache.Headers
{
    public enum CacheLocation
    {
        Public,
        Private
    }

    public class ExpirationModelOptions
    {
        public int MaxAge { get; set; } = 60;
        public CacheLocation CacheLocation { get; set; } = CacheLocation.Public;
    }

    public class ValidationModelOptions
    {
        public IEnumerable<string> Vary { get; set; } = new List<string> { "Accept", "Accept-Language", "Accept-Encoding" };
        public bool MustRevalidate { get; set; }
    }

    public class StoreKey : Dictionary<string, string>
    {
        public override string ToString() => string.Join("|", this.Select(k => $"{k.Key}={k.Value}"));
    }

    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// The third, fourth and sixth arguments are passed as null by the callers and not used.
        /// </summary>
        public static IServiceCollection AddHttpCacheHeaders(this IServiceCollection services,
            Action<ExpirationModelOptions> expirationModelOptionsAction = null,
            Action<ValidationModelOptions> validationModelOptionsAction = null,
            object unused3 = null,
            object unused4 = null,
            Func<IServiceProvider, IStoreKeyGenerator> storeKeyGeneratorFunc = null,
            object unused6 = null)
        {
            services.Configure(expirationModelOptionsAction ?? (_ => { }));
            services.Configure(validationModelOptionsAction ?? (_ => { }));
            if (storeKeyGeneratorFunc != null) services.AddSingleton(storeKeyGeneratorFunc);
            return services;
        }
    }

    internal class HttpCacheHeadersMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ConcurrentDictionary<string, string> _eTags = new ConcurrentDictionary<string, string>();

        public HttpCacheHeadersMiddleware(RequestDelegate next) => _next = next;

        public async Task Invoke(HttpContext context, IOptions<ExpirationModelOptions> expiration, IOptions<ValidationModelOptions> validation)
        {
            // Only GET requests are handled here. The library also checks If-Match and
            // If-Unmodified-Since on PUT and PATCH and answers 412 when they do not match, which
            // this stub never does.
            if (!HttpMethods.IsGet(context.Request.Method))
            {
                await _next(context);
                return;
            }

            var body = context.Response.Body;
            using var buffer = new MemoryStream();
            context.Response.Body = buffer;
            try
            {
                await _next(context);
            }
            finally
            {
                context.Response.Body = body;
            }

            if (context.Response.StatusCode == StatusCodes.Status200OK)
            {
                // The key is made after the action, so a per-action key option is already in place.
                var vary = validation.Value.Vary.ToList();
                var generator = context.RequestServices.GetService<IStoreKeyGenerator>();
                var key = generator == null
                    ? $"{context.Request.Path}{context.Request.QueryString}"
                    : (await generator.GenerateStoreKey(new StoreKeyContext { HttpRequest = context.Request, Vary = vary, VaryByAll = vary.Contains("*") })).ToString();
                var eTag = _eTags[key] = $"\"{Convert.ToHexString(SHA256.HashData(buffer.ToArray()))}\"";

                var headers = context.Response.Headers;
                var options = expiration.Value;
                headers.CacheControl = $"{options.CacheLocation.ToString().ToLowerInvariant()},max-age={options.MaxAge}" + (validation.Value.MustRevalidate ? ",must-revalidate" : string.Empty);
                headers.Expires = DateTimeOffset.UtcNow.AddSeconds(options.MaxAge).ToString("R");
                if (vary.Any()) headers.Vary = string.Join(",", vary);
                // No Last-Modified header is written and If-Modified-Since is ignored. The library
                // sets Last-Modified and can answer 304 from it as well.
                headers.ETag = eTag;

                if (context.Request.Headers.IfNoneMatch.Contains(eTag))
                {
                    context.Response.StatusCode = StatusCodes.Status304NotModified;
                    context.Response.ContentLength = null;
                    return;
                }
            }

            buffer.Position = 0;
            await buffer.CopyToAsync(body);
        }
    }
}

namespace Microsoft.AspNetCore.Builder
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseHttpCacheHeaders(this IApplicationBuilder app) => app.UseMiddleware<Marvin.Cache.Headers.HttpCacheHeadersMiddleware>();
    }
}

namespace Marvin.Cache.Headers.Interfaces
{
    public interface IStoreKeyGenerator
    {
        Task<StoreKey> GenerateStoreKey(StoreKeyContext context);
    }
}

namespace Marvin.Cache.Headers.Domain
{
    public class StoreKeyContext
    {
        public HttpRequest HttpRequest { get; set; }
        public IEnumerable<string> Vary { get; set; }
        public bool VaryByAll { get; set; }
    }
}
