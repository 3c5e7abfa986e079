/*
 * Sets an API parameter's value when its name matches exactly and case-sensitively. An unknown
 * name leaves the API unchanged, and the same API is returned for chaining.
 */
using Valribex.Connectors.Manager.BusinessObjects.Implementations;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;

namespace LinkedIn.BusinessObjects.Extensions
{
    public static class ApiExtensions
    {
        public static IApi UpdateParemeter(this IApi api, string name, object value)
        {
            int index = api.Parameters.FindIndex(p => p.Name.Equals(name));
            if (index > -1)
            {
                api.Parameters[index].Value = value;
            }

            return api;
        }
    }
}
