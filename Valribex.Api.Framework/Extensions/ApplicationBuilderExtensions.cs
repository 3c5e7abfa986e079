/*
 * Pipeline helpers called by BaseStartup. UseCacheHeaders adds response caching ahead of the
 * cache-header middleware. UseSwagger serves the generated documents and adds one UI entry per API
 * version.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using System;
using System.IO;

namespace Valribex.Api.Framework.Extensions
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseCacheHeaders(this IApplicationBuilder app)
        {
            app.UseResponseCaching();
            app.UseHttpCacheHeaders();

            return app;
        }
        public static IApplicationBuilder UseSwagger(this IApplicationBuilder app, IHostingEnvironment env, IApiVersionDescriptionProvider provider)
        {
            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                foreach (var description in provider.ApiVersionDescriptions)
                {
                    // In the "Local" environment the documents sit at the site root. Elsewhere the
                    // path is prefixed with the name of the content root folder, so a content root
                    // folder named orders and group v1 give "/orders/swagger/v1/swagger.json".
                    if (env.IsEnvironment("Local"))
                    {
                        c.SwaggerEndpoint($"/swagger/{description.GroupName}/swagger.json", description.GroupName.ToUpperInvariant());
                    }
                    else
                    {
                        var contentRootName = new DirectoryInfo(env.ContentRootPath).Name;
                        c.SwaggerEndpoint($"/{contentRootName}/swagger/{description.GroupName}/swagger.json", description.GroupName.ToUpperInvariant());
                    }
                }
            });

            return app;
        }
    }
}
