/*
 * Models a webhook for JSON with lower-case property names: a status written as the enum member's
 * name, a URL, and a key object holding developerApplication and sponsoredEntity strings.
 */
using LinkedIn.BusinessObjects.Enumerators;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LinkedIn.BusinessObjects
{
    public class Webhook
    {
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public WebhookStatus Status { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// Starts non-null so its two fields can be set directly.
        /// </summary>
        [JsonProperty("key")]
        public WebhookKey Key { get; set; } = new WebhookKey();
    }

    public class WebhookKey
    {
        [JsonProperty("developerApplication")]
        public string DeveloperApplication { get; set; }

        [JsonProperty("sponsoredEntity")]
        public string SponsoredEntity { get; set; }
    }
}
