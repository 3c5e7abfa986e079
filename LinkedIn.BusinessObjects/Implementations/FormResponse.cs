using LinkedIn.BusinessObjects.Extensions;
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace LinkedIn.BusinessObjects.Implementations
{
    /// <summary>
    /// One submitted lead, flattened into name/value entities under client keys.
    /// </summary>
    public class FormResponse
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<Entity> Answers { get; set; } = new List<Entity>();

        public long SubmittedAt { get; set; }

        public List<Entity> Consents { get; set; } = new List<Entity>();

        public List<Entity> HiddenFields { get; set; } = new List<Entity>();

        public string FormResponseId { get; set; }
        public string Account { get; set; }
        public string Campaign { get; set; }
        public string Creative { get; set; }
        public string LeadType { get; set; }
        public JObject FullJson { get; set; }

        /// <summary>
        /// Leaves only the basic fields set when there are no rules. A section is walked only when
        /// its rule list is non-empty.
        /// </summary>
        public void BuildData(JObject json, FormTarget transformRules)
        {
            InitializeBasicFieldSet(json);

            if (transformRules == null)
                return;

            // populate form data
            var response = json.SelectToken("formResponse");
            // populate form data
            var form = json.SelectToken("form~").SelectToken("form");
            // The null-conditional guards only Name. A missing form still throws when the hidden
            // fields are read below.
            Name = form?.Value<string>("name");

            if (transformRules.HiddenFields.Any())
            {
                foreach (var field in form.SelectToken("hiddenFields"))
                {
                    string val = field.Value<string>("value");
                    // The rule list is turned into a dictionary on every field, so a duplicate key
                    // throws ArgumentException. A null result means the field is dropped.
                    var hf = field.Value<string>("name").TransformKey(val, transformRules.HiddenFields.ToDictionary(x => x.Key, x => x.Value));
                    if (hf != null)
                        HiddenFields.Add(hf);
                }
            }
            if (transformRules.Questions.Any())
            {
                foreach (var answer in response.SelectToken("answers"))
                {
                    // A text answer takes precedence; anything else is read as a multiple-choice
                    // answer, and an empty string is used when neither is found.
                    var textJson = answer.SelectToken("answerDetails").Value<JObject>("com.linkedin.ads.TextQuestionAnswer");
                    string ansValue;

                    if (textJson != null && textJson.HasValues)
                    {
                        ansValue = textJson.Value<string>("answer");
                    }
                    else
                    {
                        ansValue = MultipleChoiceAnswer(answer);
                    }

                    // LinkedIn is actually pretty bad at the way they build out forms, form questions are not obtained in the same manner as available via API
                    // the difference in method is thus:
                    // answer loop below uses the format seen in the form response(PROD):---------->urn:li:adFormQuestion:(urn:li:adForm:7080551,AGE)
                    // whereas the form builder actually uses the format: ---------------------------> li:adFormQuestion:(urn:li:adForm:6897044,urn:li:adFormQuestion:0f04530f-6904-4a36-8e42-f54011db4c09
                    // Programatically we want the built questions to be consistent with the responses everywhere else we use this format question identifier, and so therefore wee need to manipulate the incoming string
                    string questionText = answer.Value<string>("question");
                    // For "(urn:li:adForm:7080551,AGE)" this gives "AGE". It throws
                    // IndexOutOfRange when there is no comma.
                    string questionIdentifer = questionText.Split(',')[1].TrimEnd(')'); //get the second part of the string and remove the closing bracket
                    var resp = questionIdentifer.TransformKey(ansValue, transformRules.Questions.ToDictionary(x => x.Key, x => x.Value));  //Transform the build form key into a key we can now use 
                    if (resp != null)
                        Answers.Add(resp);// Add the response to the answers list with the response value
                }
            }

            // populate consent flags
            if (transformRules.Consents.Any())
            {
                // Unlike GetObjectFromJson, this loop has no null check, so a response with
                // consent rules but no "consentResponses" throws.
                foreach (var consent in response.SelectToken("consentResponses"))
                {
                    var accepted = consent.Value<string>("accepted");
                    var c = consent.Value<string>("consent");

                    // LinkedIn is actually pretty bad at the way they build out forms, form questions are not obtained in the same manner as available via API
                    // the difference in method is thus:
                    // consents loop uses the format seen in PROD in the form response ----> urn:li: adFormQuestionConsent:(urn:li:adForm:7080551,16543521604)
                    // whereas form builder actually uses the format ------------------------> urn:li:adFormQuestionConsent:56b2d7cb-6f8d-4358-a81f-3eb6775bd4b6~35587879,16543521604
                    // Programatically we want the built consent questions to be consistent with the responses everywhere else we use this format consent identifier, and so therefore wee need to manipulate the incoming string
                    // the key part is the second part of the string split by the comma. 
                    var consentKey = c.Split(',')[1].TrimEnd(')'); // get the second part of the string and remove the closing bracket
                    // The accepted flag is kept as its string form, such as "true".
                    var resp = consentKey.TransformKey(accepted, transformRules.Consents.ToDictionary(x => x.Key, x => x.Value));  // Transform the build form key into a key we can now use
                    if (resp != null)
                        Consents.Add(resp);// Add the response to the answers list with the response value;
                }
            }
        }

        /// <summary>
        /// Keeps every field; a rule set that is missing or null is handed to TransformKey as null
        /// for that section.
        /// </summary>
        public void GetObjectFromJson(JObject json, Dictionary<string, Dictionary<string,string>> transformRules = null)
        {
            Dictionary<string, string> hiddenFieldsRules = null;
            Dictionary<string, string> questionRules = null;
            Dictionary<string, string> consentsRules = null;

            InitializeBasicFieldSet(json);

            // define the transform rule set
            if (transformRules != null)
            {
                transformRules.TryGetValue("HiddenFields", out hiddenFieldsRules);
                transformRules.TryGetValue("Questions", out questionRules);
                transformRules.TryGetValue("Consents", out consentsRules);
            }

            // populate form response data
            SubmittedAt = json.SelectToken("formResponse").Value<long>("submittedAt");

            // Both "formResponse" and "form~.form" must exist, because SelectToken results are
            // dereferenced without checks below.
            var response = json.SelectToken("formResponse");

            var form = json.SelectToken("form~").SelectToken("form");

            Name = form?.Value<string>("name");
            // Read once to look up consent text by id, and can be null if the form has no
            // consents.
            var consents = form.SelectToken("consents");
            foreach (var field in form.SelectToken("hiddenFields"))
            {
                string val = field.Value<string>("value");
                string fieldName = field.Value<string>("name").TransformKey(hiddenFieldsRules);
                HiddenFields.Add(new Entity { Name = fieldName, Value = val });
            }

            foreach (var answer in response.SelectToken("answers"))
            {
                var textJson = answer.SelectToken("answerDetails").Value<JObject>("com.linkedin.ads.TextQuestionAnswer");
                string ansValue;
                if (textJson != null && textJson.HasValues)
                {
                    ansValue = textJson.Value<string>("answer");
                }
                else
                {
                    ansValue = MultipleChoiceAnswer(answer);
                }

                // Uses the question's text, which DataMap stores as the question's Name and so
                // keys the rules, where BuildData uses the id taken from the question URN.
                string quest = answer.SelectToken("question~").Value<string>("question");
                Answers.Add(new Entity { Name = quest.TransformKey(questionRules), Value = ansValue });
            }

            if (response.SelectToken("consentResponses") != null)
            {
                foreach (var consent in response.SelectToken("consentResponses"))
                {
                    var conAnswer = consent.Value<string>("accepted");
                    // For "(urn:li:adForm:7080551,16543521604)" this gives "16543521604".
                    var conId = consent.Value<string>("consent").Split(',')[1].TrimEnd(')');
                    var content = conId;
                    // Throws when the form has consent responses but no "consents" array. When no
                    // content matches, the raw id is kept as the name.
                    if (consents.HasValues)
                    {
                        var consentValue = consents.FirstOrDefault(c => c.Value<string>("consentId") == conId);
                        if (consentValue != null)
                        {
                            content = consentValue.Value<string>("content") ?? conId;
                        }
                    }

                    Consents.Add(new Entity { Name = content.TransformKey(consentsRules), Value = conAnswer });
                }
            }
        }

        /// <summary>
        /// Missing or blank header fields become empty strings rather than null. The whole JSON is
        /// kept as FullJson.
        /// </summary>
        private void InitializeBasicFieldSet(JObject json)
        {
            if (json == null)
                return;

            LeadType = string.IsNullOrWhiteSpace(json?.Value<string>("leadType")) ? string.Empty : json?.Value<string>("leadType");
            Creative = string.IsNullOrWhiteSpace(json.Value<string>("creative")) ? string.Empty :json.Value<string>("creative");
            Campaign = string.IsNullOrWhiteSpace(json.Value<string>("campaign")) ? string.Empty :json.Value<string>("campaign");
            Account = string.IsNullOrWhiteSpace(json.Value<string>("account")) ? string.Empty :json.Value<string>("account");
            FormResponseId = string.IsNullOrWhiteSpace(json.Value<string>("id")) ? string.Empty :json.Value<string>("id");
            FullJson = json;

        }

        /// <summary>
        /// Only the first selected option is read, so multi-select answers keep just one choice.
        /// </summary>
        private string MultipleChoiceAnswer(JToken answer)
        {
            var json = answer.SelectToken("answerDetails").Value<JObject>("com.linkedin.ads.MultipleChoiceAnswer");
            if (json != null && json.HasValues)
            {
                JToken options = json.SelectToken("options").FirstOrDefault();
                if (options != null && options.HasValues)
                {

                    var item = options.Value<JObject>("com.linkedin.ads.TextOptionAnswer");
                    if (item != null && item.HasValues)
                    {
                        int index = item.Value<int>("index");
                        return GetMultipleChoiceAnswerText(index, answer);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Matches the answer index to the question's option list by position. An index past the
        /// end gives an empty string.
        /// </summary>
        private string GetMultipleChoiceAnswerText(int index, JToken answer)
        {
            var json = answer.SelectToken("question~").SelectToken("typeSpecificQuestionDetails").Value<JObject>("com.linkedin.ads.MultipleChoiceQuestionDetails");
            if (json != null && json.HasValues)
            {
                var option = json.SelectToken("options").Children().ElementAtOrDefault(index)?.Value<JObject>("com.linkedin.ads.TextOptionQuestion");
                if (option != null && option.HasValues)
                {
                    return option.Value<string>("text");
                }
            }

            return string.Empty;
        }
    }
}
