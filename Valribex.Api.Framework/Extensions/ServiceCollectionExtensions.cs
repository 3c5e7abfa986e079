/*
 * Registers services for the pipeline helpers: cache headers, IP rate limiting and Swagger.
 * AddCacheHeaders always adds response caching and the memory cache. When a Caching section
 * exists, it sets expiration and validation from its sub-sections and installs
 * SoltetecStoreKeyGenerator, so store keys follow the per-request option; otherwise library
 * defaults are used. AddIpRateLimiting binds general rules and keeps counters in memory.
 * AddSwagger creates one Swagger document per API version.
 */
using AspNetCoreRateLimit;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Swashbuckle.AspNetCore.Examples;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Collections.Generic;
using Marvin.Cache.Headers;
using Marvin.Cache.Headers.Interfaces;

namespace Valribex.Api.Framework.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddCacheHeaders(
            this IServiceCollection services, IConfiguration configurations)
        {
            services.AddResponseCaching();

            // if caching is configured, apply it
            if (configurations.GetSection("Caching").Exists())
            {
                // The factory given after the two null arguments supplies
                // SoltetecStoreKeyGenerator as the store key generator.
                services.AddHttpCacheHeaders(
                    (expirationModelOptions) =>
                    {
                        if (configurations.GetSection("Caching:ExpirationModelOptions").Exists())
                        {
                            // A missing MaxAge key reads as 0. The cache location is always
                            // Private, whatever the configuration says, so shared caches are told
                            // not to store the responses.
                            expirationModelOptions.MaxAge = configurations.GetValue<int>("Caching:ExpirationModelOptions:MaxAge");
                            expirationModelOptions.CacheLocation = CacheLocation.Private;
                        }

                    },
                    (validationModelOptions) =>
                    {
                        if (configurations.GetSection("Caching:ValidationModelOptions").Exists())
                        {
                            // Vary is replaced by Accept alone, so with this section keys vary by
                            // the Accept header that asks for links, and by no other header.
                            validationModelOptions.Vary = new List<string> { "Accept" };

                            // A missing MustRevalidate key reads as false.
                            validationModelOptions.MustRevalidate = configurations.GetValue<bool>("Caching:ValidationModelOptions:MustRevalidate");
                        }

                    },
                    null,
                    null,
                    (storeKeyGeneratorFunc)=> new SoltetecStoreKeyGenerator(),
                    null
                );
            }
            else
            {
                // With no Caching section, the cache-header options stay at the library defaults.
                services.AddHttpCacheHeaders();
            }

            services.AddMemoryCache();

            return services;
        }

        public static IServiceCollection AddIpRateLimiting(this IServiceCollection services, IConfiguration configurations)
        {
            services.AddMemoryCache();

            var rules = new List<RateLimitRule>();
            // Fills the list from the configured array; if the section is missing, the list stays
            // empty and no general rules apply.
            configurations.Bind("IpRateLimitOptions:Rules", rules);

            services.Configure<IpRateLimitOptions>(options =>
            {
                options.GeneralRules = rules;
            });

            // Both stores are singletons, so rate-limit counters and policies live in this
            // process's memory for the life of the app.
            services.AddSingleton<IRateLimitCounterStore, MemoryCacheRateLimitCounterStore>();
            services.AddSingleton<IIpPolicyStore, MemoryCacheIpPolicyStore>();

            return services;
        }

        public static IServiceCollection AddSwagger(this IServiceCollection services, string xmlCommentsFilePath, string title)
        {
            services.AddSwaggerGen(c =>
            {
                // Builds a separate provider from the registrations made so far. If
                // IApiVersionDescriptionProvider is not registered when these options run,
                // GetRequiredService throws.
                foreach (var description in services.BuildServiceProvider().GetRequiredService<IApiVersionDescriptionProvider>().ApiVersionDescriptions)
                {
                    c.SwaggerDoc(description.GroupName, CreateInfoForApiVersion(description, title));
                }

                c.IncludeXmlComments(xmlCommentsFilePath);
                c.OperationFilter<ExamplesOperationFilter>();
                c.OperationFilter<DescriptionOperationFilter>();
                c.OperationFilter<AddResponseHeadersFilter>();
            });

            return services;
        }
        private static Info CreateInfoForApiVersion(ApiVersionDescription description, string title)
        {
            var info = new Info()
            {
                Title = $"{title} {description.ApiVersion}",
                Version = description.ApiVersion.ToString(),
            };

            if (description.IsDeprecated)
            {
                // Description starts as null, so after += it holds only this sentence, with a
                // leading space. With title "Orders" and API version 1.0, the title becomes
                // "Orders 1.0".
                info.Description += " This API version has been deprecated.";
            }

            return info;
        }
    }
}
