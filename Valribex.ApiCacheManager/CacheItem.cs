using RestSharp;
using System.Collections.Generic;

namespace Valribex.ApiCacheManager
{
    /// <summary>
    /// Cached copy of a successful response; the stored headers later supply Expires, Cache-Control
    /// and ETag.
    /// </summary>
    public class CacheItem
    {
        public IList<Parameter> Headers { get; set; }
        public string Content { get; set; }
    }
}
