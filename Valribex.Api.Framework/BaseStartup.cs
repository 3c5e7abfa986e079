/*
 * Reads three on/off switches from configuration when the startup is built, and uses them to
 * assemble the shared request pipeline in BaseConfigure. The exception handler is added first, so
 * an exception thrown by any later middleware is logged and turned into a plain 500 reply.
 * Swagger, cache headers and IP rate limiting are then added only when their switch is set, and
 * MVC comes last, so actions run inside all of them.
 */
using Valribex.Api.Framework.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Serialization;
using AspNetCoreRateLimit;
using Microsoft.AspNetCore.Diagnostics;

namespace Valribex.Api.Framework
{
    public class BaseStartup
    {
        private readonly bool _useCaching;
        private readonly bool _useLimits;
        private readonly bool _useSwagger;

        public IConfiguration Configuration { get; }

        public BaseStartup(IConfiguration configuration)
        {
            Configuration = configuration;
            // GetValue<bool> gives false when the key is missing, so each feature stays off unless
            // its switch is set to true.
            _useCaching = configuration.GetValue<bool>("Caching:Enabled");
            _useLimits = configuration.GetValue<bool>("IpRateLimitOptions:Enabled");
            _useSwagger = configuration.GetValue<bool>("Swagger:Enabled");
        }

        public void BaseConfigure(IApplicationBuilder app, IHostingEnvironment env, IApiVersionDescriptionProvider provider)
        {
            // Registered before every other middleware so that it wraps them all and catches what
            // they throw.
            app.UseExceptionHandler(appBuilder =>
            {
                appBuilder.Run(async context =>
                {
                    var exceptionHandlerFeature = context.Features.Get<IExceptionHandlerFeature>();
                    // The feature can be absent; nothing is logged then, but the 500 and the fixed
                    // message are still written.
                    if (exceptionHandlerFeature != null)
                    {
                        var logger = NLog.LogManager.GetLogger("ErrorLogger");
                        logger.Error(exceptionHandlerFeature.Error, exceptionHandlerFeature.Error.Message);
                    }

                    context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                    await context.Response.WriteAsync("An unexpected fault happened. Try again later.");
                });
            });

            if (_useSwagger)
            {
                app.UseSwagger(env, provider);
            }

            if (_useCaching)
            {
                app.UseCacheHeaders();
            }

            if (_useLimits)
            {
                app.UseIpRateLimiting();
            }

            // Added last, so a request reaches the controllers only after caching and rate
            // limiting have seen it.
            app.UseMvc();
        }
    }
}
