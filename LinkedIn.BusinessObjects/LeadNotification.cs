/*
 * Holds a lead notification's creation time, URN strings and id, and derives the numeric account
 * and form ids and the response id from the last colon segment of each URN. The derived values and
 * Processed are left out of JSON.
 */
using Valribex.Processing.BusinessObjects.Base.Standard.Extension;
using Newtonsoft.Json;
using System.Linq;

namespace LinkedIn.BusinessObjects
{
    public class LeadNotification
    {
        public long CreatedTime { get; set; }
        public string AccountUrn { get; set; }
        public string CampaignUrn { get; set; }
        public string CreativeUrn { get; set; }
        public string FormUrn { get; set; }
        public string AdFormResponseUrn { get; set; }
        public int Id { get; set; }

        [JsonIgnore]
        public bool Processed { get; set; }

        [JsonIgnore]
        public int AccountId => GetIdFromUrn(AccountUrn).ToType<int>();

        [JsonIgnore]
        public int FormId => GetIdFromUrn(FormUrn).ToType<int>();

        [JsonIgnore]
        public string AdFormResponseId => GetIdFromUrn(AdFormResponseUrn);

        private string GetIdFromUrn(string urn)
        {
            // A null urn throws; a string without colons is returned whole. E.g. urn:li:adForm:42
            // gives 42.
            return urn.Split(':')?.Last() ?? string.Empty;
        }
    }
}
