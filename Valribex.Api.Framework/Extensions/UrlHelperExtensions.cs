/*
 * IUrlHelper helpers: one adds or replaces a route value used when links are built, the other
 * tests whether a request header holds a given value.
 */
using Microsoft.AspNetCore.Mvc;
using System.Linq;

namespace Valribex.Api.Framework.Extensions
{
    public static class UrlHelperExtensions
    {
        public static IUrlHelper AddUpdateRouteDataValue(this IUrlHelper urlHelper, string key, object value)
        {
            // Changes the action's own route data, so links built from this helper afterwards also
            // use the new value.
            if (urlHelper.ActionContext.RouteData.Values.ContainsKey(key))
                urlHelper.ActionContext.RouteData.Values[key] = value;
            else
                urlHelper.ActionContext.RouteData.Values.Add(key, value);

            return urlHelper;
        }

        public static bool RequestHeaderContainsValue(this IUrlHelper urlHelper, string key, string value)
        {
            if (urlHelper == null)
                return false;

            // A missing header yields an empty value, and therefore false. For example, Accept
            // "text/plain, application/json" is split on commas and each part trimmed, so it
            // matches "APPLICATION/JSON" regardless of case.
            return urlHelper.ActionContext.HttpContext.Request.Headers
                .FirstOrDefault(h => h.Key.Equals(key, System.StringComparison.InvariantCultureIgnoreCase))
                .Value.ToString()
                .Split(',')
                .Any(ah => ah.Trim().Equals(value, System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
