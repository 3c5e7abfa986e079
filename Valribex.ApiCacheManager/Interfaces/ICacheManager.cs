/*
 * Contract for a keyed cache whose entries carry an absolute expiration. In the default
 * implementation, a default date means DefaultExpirationTimeInMinutes from now.
 */
using Microsoft.Extensions.Caching.Memory;
using System;

namespace Valribex.ApiCacheManager.Interfaces
{
    public interface ICacheManager
    {
        int DefaultExpirationTimeInMinutes { get; set; }
        void Create<T>(string key, T value, DateTime expiration = default);
        T GetOrCreate<T>(string key, Func<T> get, DateTime expiration = default);
        T Get<T>(string key, bool refresh = false);
        void Remove(string key);
    }
}
