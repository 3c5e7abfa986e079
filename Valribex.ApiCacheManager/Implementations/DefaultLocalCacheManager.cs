/*
 * Stores values in a private in-process MemoryCache, and every entry gets an absolute expiration.
 * A default DateTime stands for DefaultExpirationTimeInMinutes (15) from now.
 */
using Valribex.ApiCacheManager.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using System;

namespace Valribex.ApiCacheManager.Implementations
{
    public class DefaultLocalCacheManager : ICacheManager
    {
        public int DefaultExpirationTimeInMinutes { get; set; } = 15;

        /// <summary>
        /// Each instance owns its own MemoryCache, so entries are not shared between instances.
        /// </summary>
        private readonly IMemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        public void Create<T>(string key, T value, DateTime expiration = default)
        {
            var ops = new MemoryCacheEntryOptions().SetAbsoluteExpiration(GetDefaultDateTime(expiration));

            _cache.Set(key, value, ops);
        }

        public T GetOrCreate<T>(string key, Func<T> get, DateTime expiration = default)
        {
            // The factory runs only on a miss; a hit returns the stored value and leaves its
            // expiration unchanged.
            return _cache.GetOrCreate(
                key,
                entity =>
                {
                    entity.AbsoluteExpiration = GetDefaultDateTime(expiration);
                    entity.Value = get();
                    return (T)entity.Value;
                });
        }

        public T Get<T>(string key, bool refresh = false)
        {
            // With refresh set, the entry is removed first, so the call then returns a miss.
            if (refresh)
            {
                _cache.Remove(key);
            }

            return (T)_cache.Get(key);
        }

        public void Remove(string key)
        {
            _cache.Remove(key);
        }
        private DateTime GetDefaultDateTime(DateTime date)
        {
            // Example: with the default of 15, a caller that passes no expiration gets an entry
            // that expires 15 minutes after the call.
            return date == new DateTime() ? DateTime.Now.AddMinutes(DefaultExpirationTimeInMinutes) : date;
        }
    }

    class LocalCacheService
    {
        public LocalCacheService()
        {
        }
    }
}
