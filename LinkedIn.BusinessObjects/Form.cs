/*
 * Describes one form's questions, consents and hidden fields, each paired with a Map key.
 * BuildXmlFromObject writes them as a Form element carrying the form and account ids.
 * GetTransformRules turns the same lists into name-to-map lookups, which
 * FormResponse.GetObjectFromJson passes to TransformKey for each incoming name.
 */
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LinkedIn.BusinessObjects
{
    public class Form
    {
        public List<Question> Questions { get; set; } = new List<Question>();
        public List<Consent> Consents { get; set; } = new List<Consent>();
        public List<HiddenField> HiddenFields { get; set; } = new List<HiddenField>();
        public int Id { get; set; }
        public int AccountId { get; set; }
        public long SubmittedAt { get; set; }
        public int FormId { get; set; }

        public XElement BuildXmlFromObject()
        {
            // Every child element repeats the form id. A null TypeSpecificQuestionDetails is
            // skipped because XElement ignores null content, and otherwise it is stored as
            // single-line JSON. Names, content and Map values must be non-null, since XAttribute
            // rejects null values.
            return new XElement("Form", new XAttribute("linkedInFormId", FormId), new XAttribute("linkedInAccountId", AccountId), new XElement("Questions", Questions.Select(q => new XElement("Question", new XAttribute("name", q.Name), new XAttribute("linkedInQuestionId", q.QuestionId), new XAttribute("linkedInFormId", FormId), new XAttribute("map", q.Map), q.TypeSpecificQuestionDetails == null ? null : new XAttribute("typeSpecificQuestionDetails", q.TypeSpecificQuestionDetails.ToString(Newtonsoft.Json.Formatting.None))))), new XElement("Consents", Consents.Select(c => new XElement("Consent", new XAttribute("content", c.Content), new XAttribute("linkedInConsentId", c.ConsentId), new XAttribute("linkedInFormId", FormId), new XAttribute("map", c.Map)))), new XElement("HiddenFields", HiddenFields.Select(h => new XElement("HiddenField", new XAttribute("name", h.Name), new XAttribute("linkedInFormId", FormId), new XAttribute("map", h.Map)))));
        }

        /// <summary>
        /// Keys are question names, consent content texts and hidden-field names, and a duplicate
        /// key within one list makes ToDictionary throw. Example: a question named Email with Map
        /// EmailAddress gives rules["Questions"]["Email"] == "EmailAddress".
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetTransformRules()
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
