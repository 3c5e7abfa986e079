using System.Collections.Generic;
using System.Linq;

namespace LinkedIn.BusinessObjects.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Exact, case-sensitive match; a name with no rule, or null rules, is returned unchanged.
        /// </summary>
        public static string TransformKey(this string name, Dictionary<string, string> rules) => rules?.Any(r => name.Equals(r.Key)) ?? false ? rules.FirstOrDefault(r => name.Equals(r.Key)).Value : name;
    }
}
