/*
 * Configuration states, written to and read from JSON as their names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LinkedIn.BusinessObjects.Enumerators
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConfigStatus
    {
        None = 0,
        Active = 1,
        Inactive = 2,
        Paused = 3
    }
}
