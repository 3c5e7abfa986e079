using Valribex.Api.Framework.Extensions;
using Valribex.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Threading.Tasks;

namespace Valribex.Api.Framework.Attributes
{
    /// <summary>
    /// A decorator implementation of ```CahceKeyModelOption```
    /// </summary>
    /// <seealso cref="CahceKeyModelOption"/>
    /// <remarks>
    /// used for the  <see cref="Marvin.Cache.Headers.StoreKey"/> middleware for
    /// internet services that have complex query strings rather then simple rest resources.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class HttpCacheKeyAttribute : Attribute,IAsyncResourceFilter
    {
        private readonly Lazy<CahceKeyModelOption> _cahceKeyModelOption;

        /// <summary>
        /// A regular expression pattern to match  api resource naming.  Useful for APIS whose resources 
        ///require complex query strings.  It is recommenedd to use in conjunction with <see cref="HttpCacheKeyAttribute"/>. Used
        ///in <see cref="SoltetecStoreKeyGenerator"/> middleware.
        /// </summary>
        /// <example>
        /// A compound pattern that splits the key by reources and endpoints
        /// <code>
        /// Rule = "/(v1.0/[^/]+|/[^/]+]$)";
        /// 
        /// using the attribute above
        /// 
        /// [HttpCacheKey(Rule = "/(v1.0/[^/]+|/[^/]+]$)")]
        /// </code>
        /// </example>
        public string Rule { get; set; }

        /// <summary>
        /// a flag to ignore the http query string when generating the 
        /// <see cref="Marvin.Cache.Headers.StoreKey"/> in the middleware 
        /// </summary>
        public bool IgnoreQueryString { get; set; }

        public HttpCacheKeyAttribute()
        {
            _cahceKeyModelOption = new Lazy<CahceKeyModelOption>(() => 
                                                     new CahceKeyModelOption() 
                                                                      { Rule = this.Rule, IgnoreQueryString = this.IgnoreQueryString });
        }

        public async Task OnResourceExecutionAsync(ResourceExecutingContext context, ResourceExecutionDelegate next)
        {
            // The option is stored before the action runs, so every cache key of the request,
            // before and after the action, is generated with it.
            context.HttpContext.Items[HttpContextExtensions.ContextItemsCahceKeyModelOption] = _cahceKeyModelOption.Value;
            await next();
        }
    }
}
