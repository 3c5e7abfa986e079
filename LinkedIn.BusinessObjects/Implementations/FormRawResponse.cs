/*
 * Carries a Form together with a raw JSON response object.
 */
using Newtonsoft.Json.Linq;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class FormRawResponse
    {
        public Form Form { get; set; }

        public JObject FormResonse { get; set; }
    }
}
