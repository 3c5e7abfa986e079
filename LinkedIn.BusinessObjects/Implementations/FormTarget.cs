/*
 * Carries three reference strings and the key-to-map rule lists for questions, consents and hidden
 * fields that FormResponse.BuildData consumes.
 */
using System.Collections.Generic;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class FormTarget
    {
        public string ConfigReference { get; set; }

        public string ClientReference { get; set; }

        public string TargetReference { get; set; }

        /// <summary>
        /// Kept as lists, so repeated keys are allowed here, but BuildData turns each list into a
        /// dictionary, which throws on a repeated key.
        /// </summary>
        public List<KeyValuePair<string,string>> Questions { get; set; } = new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> Consents { get; set; } = new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> HiddenFields { get; set; } = new List<KeyValuePair<string, string>>();
    }
}
