/*
 * ConfigureServices sets up MVC, versioning, the AutoMapper profile and the API cache manager. It
 * then registers the repositories and LinkedIn services through AddWithSettings, so each is built
 * per request scope and filled from configuration. Rate limiting, cache headers and Swagger are
 * added only when their Enabled flag is set. Configure passes the whole pipeline to BaseConfigure.
 */
using System;
using System.IO;
using AspNetCoreRateLimit;
using LinkedIn.Api.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SOLTETEC.LinkedIn.BusinessServices.Common;
using SOLTETEC.LinkedIn.BusinessServices.Implementations;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Implementations;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Swashbuckle.AspNetCore.Filters;
using Valribex.Api.Framework;
using Valribex.Api.Framework.Extensions;
using Valribex.ApiCacheManager.Extensions;

namespace LinkedIn.Api
{
    /// <summary>
    /// Registers MVC with versioning, the maps and the services that the controllers reach, each
    /// created with its settings: the "Database" section and the section named after its class.
    /// </summary>
    public class Startup : BaseStartup
    {
        public Startup(IConfiguration configuration) : base(configuration)
        {
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // With endpoint routing off, MVC routes requests itself. AddNewtonsoftJson makes
            // Newtonsoft.Json read and write the bodies, which lets the JObject Configuration
            // properties of the connection DTOs bind.
            services.AddMvc(options => options.EnableEndpointRouting = false).AddNewtonsoftJson();
            services.AddApiVersioning(options => options.UseApiBehavior = false);
            // 'v'VVV writes the major version and the minor version only when it is not zero, so
            // version 1.0 is grouped as "v1" and 1.1 as "v1.1".
            services.AddVersionedApiExplorer(options => options.GroupNameFormat = "'v'VVV");
            // The application id is read once, here, and handed to the mapping profile. A missing
            // key passes null.
            services.AddAutoMapper(config => config.AddProfile(new MappingProfile(Configuration["LinkedIn:ApplicationId"])));
            services.AddApiCacheManager();

            // RestService goes through no settings binding, and one instance is shared by every
            // request.
            services.AddSingleton<IRestService, RestService>();
            // Each of these is scoped, so every request gets its own instance with freshly bound
            // settings.
            AddWithSettings<ILandingPageRepository, LandingPageRepository>(services);
            AddWithSettings<IConnectionRepository, ConnectionRepository>(services);
            AddWithSettings<IWebhookRepository, WebhookRepository>(services);
            AddWithSettings<ILogRepository, LogRepository>(services);
            AddWithSettings<ILinkedinTokenService, LinkedinTokenService>(services);
            AddWithSettings<ILinkedinApiService, LinkedinApiService>(services);
            AddWithSettings<IWebhookApiService, WebhookApiService>(services);

            // GetValue<bool> gives false when the key is absent, so each optional feature below
            // stays off unless its flag is set to true.
            if (Configuration.GetValue<bool>("Caching:Enabled"))
            {
                services.AddCacheHeaders(Configuration);
            }

            if (Configuration.GetValue<bool>("IpRateLimitOptions:Enabled"))
            {
                services.AddIpRateLimiting(Configuration);
                // AddIpRateLimiting reads its rules from configuration. These two singletons
                // supply the resolver configuration and the counter locking strategy that the rate
                // limit middleware asks for.
                services.AddSingleton<IRateLimitConfiguration, RateLimitConfiguration>();
                services.AddSingleton<IProcessingStrategy, AsyncKeyLockProcessingStrategy>();
            }

            if (Configuration.GetValue<bool>("Swagger:Enabled"))
            {
                services.AddSwaggerExamples();
                // The XML documentation file is looked up beside the running assembly, so it must
                // be generated into the output folder.
                services.AddSwagger(Path.Combine(AppContext.BaseDirectory, "LinkedIn.Api.xml"), "LinkedIn API");
            }
        }

        public void Configure(IApplicationBuilder app, IHostingEnvironment env, IApiVersionDescriptionProvider provider)
        {
            BaseConfigure(app, env, provider);
        }

        /// <summary>
        /// ActivatorUtilities fills the constructor from the container, then two Bind calls set the
        /// public properties whose names match keys. Take LandingPageRepository:
        /// "Database:ConnectionString" sets ConnectionString, then a
        /// "LandingPageRepository:ConnectionString" key, if present, overwrites it, because the
        /// class-named section is bound second. A missing section leaves the values as they were.
        /// The instance is registered only as TService, not as TImplementation.
        /// </summary>
        private void AddWithSettings<TService, TImplementation>(IServiceCollection services)
            where TService : class
            where TImplementation : class, TService
        {
            services.AddScoped<TService>(provider =>
            {
                var service = ActivatorUtilities.CreateInstance<TImplementation>(provider);
                Configuration.GetSection("Database").Bind(service);
                Configuration.GetSection(typeof(TImplementation).Name).Bind(service);
                return service;
            });
        }
    }
}
