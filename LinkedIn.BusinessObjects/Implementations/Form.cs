/*
 * Describes a lead form with its questions, consents and hidden fields, and moves it between JSON,
 * XML and rule lookups. DataMap fills the name and the three lists from a JSON object that holds
 * both the form definition and a form response, appending without clearing. It needs FormId set
 * first because question URNs are matched against it. DataMap leaves Map unset on every item, so
 * Map must be filled before BuildXmlFromObject or GetTransformRules is called, since both read it.
 */
using LinkedIn.BusinessObjects.Extensions;
using Valribex.Processing.BusinessObjects.Base.Standard.Extension;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class Form
    {
        public int Id { get; set; }

        public int AccountId { get; set; }

        public long SubmittedAt { get; set; }

        public int FormId { get; set; }

        public string Name { get; set; }

        public List<Question> Questions { get; set; } = new List<Question>();

        public List<Consent> Consents { get; set; } = new List<Consent>();

        public List<HiddenField> HiddenFields { get; set; } = new List<HiddenField>();

        /// <summary>
        /// Hidden fields and consents come from form~.form, questions from the answers under
        /// formResponse; form~, form, hiddenFields and answers must exist, while a missing consents
        /// token is skipped.
        /// </summary>
        public void DataMap(JObject json)
        {
            var form = json.SelectToken("form~").SelectToken("form");

            Name = form.SelectToken("name").Value<string>();

            foreach (var field in form.SelectToken("hiddenFields"))
            {
                var hf = new HiddenField()
                {
                    Name = field.Value<string>("name")
                };
                HiddenFields.Add(hf);
            }

            var consents = form.SelectToken("consents");
            if (consents != null)
            {
                foreach (var consent in consents)
                {
                    var c = new Consent()
                    {
                        ConsentId = consent.Value<int>("consentId"),
                        Content = consent.Value<string>("content")
                    };
                    Consents.Add(c);
                }
            }

            // FormId is part of the pattern, so URNs of other forms give an empty id; the id runs
            // to the closing bracket and may not contain a hyphen. E.g. with FormId 42,
            // urn:li:adFormQuestion:(urn:li:adForm:42,12345) yields id 12345.
            var urnRegex = new Regex($@"li:adFormQuestion:[(]urn:li:adForm:{FormId},(?<id>[^-]*)[)]");

            var answers = json.SelectToken("formResponse").SelectToken("answers");
            foreach (var a in answers)
            {
                var match = urnRegex.Match(a.Value<string>("question"));
                // Serializes the type-specific details, deletes every com.linkedin.ads. occurrence
                // so the wrapper keys lose that prefix, then reparses; absent details leave the
                // text null.
                string detailsText = a.SelectToken("question~")?.SelectToken("typeSpecificQuestionDetails")?.Value<JObject>()?.ToString().Replace("com.linkedin.ads.", string.Empty);
                JObject details = string.IsNullOrWhiteSpace(detailsText) ? null : JObject.Parse(detailsText);
                if (details != null)
                    details = details.Children().SelectMany(x => x.Children()).All(x => x.IsNullOrEmpty()) ? null : details;

                Questions.Add(new Question
                {
                    QuestionId = match.Groups["id"].Value.ToType<int>(),
                    Name = a.SelectToken("question~")?.Value<string>("question"),
                    TypeSpecificQuestionDetails = details
                });
            }
        }

        public XElement BuildXmlFromObject()
        {
            // Every item repeats FormId; the details attribute is left out when null because
            // XElement skips null content, but the other attributes throw on null values.
            var xmlForm = new XElement("Form",
                                    new XAttribute("linkedInFormId", FormId),
                                    new XAttribute("linkedInAccountId", AccountId),
                                    new XElement("Questions",
                                        from q in Questions
                                        select new XElement("Question", new XAttribute("name", q.Name),
                                                                    new XAttribute("linkedInQuestionId", q.QuestionId),
                                                                    new XAttribute("linkedInFormId", FormId),
                                                                    new XAttribute("map", q.Map),
                                                                    q.TypeSpecificQuestionDetails == null ? null : new XAttribute("typeSpecificQuestionDetails", q.TypeSpecificQuestionDetails.ToString(Newtonsoft.Json.Formatting.None))
                                    )),
                                    new XElement("Consents",
                                        from c in Consents
                                        select new XElement("Consent", new XAttribute("content", c.Content),
                                                                    new XAttribute("linkedInConsentId", c.ConsentId),
                                                                    new XAttribute("linkedInFormId", FormId),
                                                                    new XAttribute("map", c.Map))),
                                    new XElement("HiddenFields",
                                        from h in HiddenFields
                                        select new XElement("HiddenField", new XAttribute("name", h.Name),
                                                                    new XAttribute("linkedInFormId", FormId),
                                                                    new XAttribute("map", h.Map))));
            return xmlForm;
        }

        /// <summary>
        /// Keys are question names, consent contents and hidden-field names; ToDictionary throws on
        /// a null or repeated key within one list. GetObjectFromJson looks up these three group
        /// names.
        /// </summary>
        public Dictionary<string, Dictionary<string,string>> GetTransformRules()
        {
            return new Dictionary<string, Dictionary<string, string>>
            {
                { "Questions", Questions.ToDictionary(x => x.Name, x => x.Map) },
                { "Consents", Consents.ToDictionary(x => x.Content, x => x.Map) },
                { "HiddenFields", HiddenFields.ToDictionary(x => x.Name, x => x.Map) }
            }; 
        }
    }
}
