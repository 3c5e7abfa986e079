/*
 * Binds a comma-separated request value to a typed array, so "1, 2,,3" bound to IEnumerable<int>
 * gives {1, 2, 3}. Binding fails when the target is not enumerable, and succeeds with null when
 * the value is blank.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Primitives;
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Valribex.Api.Framework.Helpers
{
    /// <summary>
    /// Converts query array to typed array 
    /// </summary>
    public class ArrayModelBinder : IModelBinder
    {
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            if (!bindingContext.ModelMetadata.IsEnumerableType)
            {
                bindingContext.Result = ModelBindingResult.Failed();
                return Task.CompletedTask;
            }

            var value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName).ToString();

            if (string.IsNullOrWhiteSpace(value))
            {
                bindingContext.Result = ModelBindingResult.Success(null);
                return Task.CompletedTask;
            }

            // The model type must be generic, such as IEnumerable<int>; its first type argument is
            // taken as the element type.
            var elementType = bindingContext.ModelType.GetTypeInfo().GenericTypeArguments[0];
            var converter = TypeDescriptor.GetConverter(elementType);

            // RemoveEmptyEntries drops the empty part between two adjacent commas. A part the
            // converter cannot parse throws, rather than failing the binding.
            var values = value.Split(new[] { "," },
                StringSplitOptions.RemoveEmptyEntries)
                .Select(x => converter.ConvertFromString(x.Trim()))
                .ToArray();

            // Copies the object[] into an array of the element type, so the result can be assigned
            // to the target parameter.
            var typedValues = Array.CreateInstance(elementType, values.Length);
            values.CopyTo(typedValues, 0);
            bindingContext.Model = typedValues;

            bindingContext.Result = ModelBindingResult.Success(bindingContext.Model);
            return Task.CompletedTask;
        }
    }
}
