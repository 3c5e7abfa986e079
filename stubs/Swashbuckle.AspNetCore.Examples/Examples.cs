// Stand-in for the Swashbuckle 4 and Swashbuckle.AspNetCore.Examples types that the framework names,
// which are not served: each hands on to the served Swashbuckle.AspNetCore and Swashbuckle.AspNetCore.Filters.
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.Filters;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Swashbuckle.AspNetCore.Swagger
{
    /// <summary>
    /// The document's title, version and description, handed on as an OpenApiInfo.
    /// </summary>
    public class Info
    {
        public string Title { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }

        public static implicit operator OpenApiInfo(Info info) => new OpenApiInfo { Title = info.Title, Version = info.Version, Description = info.Description };
    }
}

namespace Swashbuckle.AspNetCore.Examples
{
    /// <summary>
    /// The request and response examples of Swashbuckle.AspNetCore.Filters; its services come from AddSwaggerExamples.
    /// </summary>
    public class ExamplesOperationFilter : IOperationFilter
    {
        private readonly IOperationFilter _filter;

        public ExamplesOperationFilter(System.IServiceProvider provider)
        {
            var options = new SwaggerGenOptions();
            options.ExampleFilters();
            _filter = (IOperationFilter)ActivatorUtilities.CreateInstance(provider, options.OperationFilterDescriptors.First().Type);
        }

        public void Apply(OpenApiOperation operation, OperationFilterContext context) => _filter.Apply(operation, context);
    }

    /// <summary>
    /// Takes an operation's description from the action's [Description] attribute where it has none.
    /// </summary>
    public class DescriptionOperationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            operation.Description ??= context.MethodInfo?.GetCustomAttribute<DescriptionAttribute>()?.Description;
        }
    }

    public class AddResponseHeadersFilter : Swashbuckle.AspNetCore.Filters.AddResponseHeadersFilter
    {
    }
}
