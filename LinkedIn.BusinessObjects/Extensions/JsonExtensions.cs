/*
 * Gives JSON tokens an emptiness test that Question uses to discard blank details.
 */
using Newtonsoft.Json.Linq;

namespace LinkedIn.BusinessObjects.Extensions
{
    public static class JsonExtensions
    {
        public static bool IsNullOrEmpty(this JToken token)
        {
            // Null, JSON null, empty string, empty array or empty object count as empty; zero,
            // false and whitespace do not.
            return (token == null) ||
                   (token.Type == JTokenType.Array && !token.HasValues) ||
                   (token.Type == JTokenType.Object && !token.HasValues) ||
                   (token.Type == JTokenType.String && token.ToString() == string.Empty) ||
                   (token.Type == JTokenType.Null);
        }
    }
}
