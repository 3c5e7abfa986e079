/*
 * Registers an IApiCacheManager as a singleton in a dependency injection container. The manager is
 * either the one the caller passes or a default one built over a new in-memory cache.
 */
using Valribex.ApiCacheManager.Implementations;
using Valribex.ApiCacheManager.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Valribex.ApiCacheManager.Extensions
{
    public static class ServicesExtensions
    {
        public static IServiceCollection AddApiCacheManager(this IServiceCollection services)
        {
            AddModularParts(services, null);

            return services;
        }

        /// <summary>
        /// A call that passes only services binds to the overload above, because C# prefers it to
        /// one that needs an omitted optional argument. Both overloads end in the same
        /// registration.
        /// </summary>
        public static IServiceCollection AddApiCacheManager(this IServiceCollection services, IApiCacheManager apiManager = null)
        {
            AddModularParts(services, apiManager);

            return services;
        }
        private static void AddModularParts(IServiceCollection services, IApiCacheManager apiManager)
        {
            AddCacheManager(services, apiManager);
        }

        private static void AddCacheManager(IServiceCollection services, IApiCacheManager apiManager)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            // With no manager given, the new local cache is also registered as ICacheManager, so
            // it is the same instance the default manager uses. A manager the caller supplies gets
            // no ICacheManager registration.
            if (apiManager == null)
            {
                var cacheManager = new DefaultLocalCacheManager();

                services
                    .AddSingleton<ICacheManager>(cacheManager);

                apiManager = new DefaultApiCacheManager(cacheManager);
            }

            services
                    .AddSingleton<IApiCacheManager>(apiManager);
        }
    }
}
