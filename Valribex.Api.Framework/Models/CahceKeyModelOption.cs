namespace Valribex.Api.Framework.Models
{

    /// <summary>
    /// the model for creating the <see cref="Marvin.Cache.Headers.StoreKey"/> in the middleware 
    /// </summary>
    public class CahceKeyModelOption
    {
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
        /// 
        public bool IgnoreQueryString { get; set; }
    }
}
