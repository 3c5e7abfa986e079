using System.Collections.Generic;
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;

namespace LinkedIn.BusinessObjects.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the mapped name when the key is in the table, otherwise the key itself; a null
        /// table leaves every key unchanged.
        /// </summary>
        public static string TransformKey(this string key, Dictionary<string, string> transformRules)
        {
            if (transformRules == null) return key;
            return !transformRules.ContainsKey(key) ? key : transformRules[key];
        }

        /// <summary>
        /// Transform a key and value pair using the transform dictionary 
        /// </summary>
        /// <param name="key">key based on fieldname</param>
        /// <param name="value">string containing the value</param>
        /// <param name="transformRules">definition of the transform rules</param>
        public static Entity TransformKey(this string key, string value, Dictionary<string, string> transformRules)
        {
            // Unlike the overload above, unmapped keys and a null table yield null, so callers
            // must filter out nulls to drop unmapped fields.
            if (transformRules == null) return null;
            return transformRules.ContainsKey(key) ? new Entity { Name = transformRules[key], Value = value } : null;
        }
    }
}
