/*
 * Parses one submitted form response from JSON into name/value lists of answers, consents and
 * hidden fields. Each name goes through TransformKey with the matching section of the rules built
 * by Form.GetTransformRules. Text answers are read directly, and multiple-choice answers are
 * resolved from the chosen option index to that option's text in the question details. Id and Form
 * are not set by the parser.
 */
using LinkedIn.BusinessObjects.Extensions;
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace LinkedIn.BusinessObjects
{
    public class FormResponse
    {
        public string Id { get; set; }
        public long SubmittedAt { get; set; }
        public List<Entity> Answers { get; set; } = new List<Entity>();
        public List<Entity> Consents { get; set; } = new List<Entity>();
        public List<Entity> HiddenFields { get; set; } = new List<Entity>();
        public Form Form { get; set; } = new Form();

        /// <summary>
        /// Appends to the existing lists instead of replacing them, so a second call on one
        /// instance doubles the entries. The JSON needs formResponse (submittedAt, answers,
        /// consentResponses) and form~.form (hiddenFields, consents), and a missing section throws.
        /// </summary>
        public void GetObjectFromJson(JObject json, Dictionary<string, Dictionary<string, string>> transformRules = null)
        {
            Dictionary<string, string> hiddenFieldRules = null;
            Dictionary<string, string> questionRules = null;
            Dictionary<string, string> consentRules = null;

            if (transformRules != null)
            {
                transformRules.TryGetValue("HiddenFields", out hiddenFieldRules);
                transformRules.TryGetValue("Questions", out questionRules);
                transformRules.TryGetValue("Consents", out consentRules);
            }

            SubmittedAt = json.SelectToken("formResponse").Value<long>("submittedAt");
            JToken response = json.SelectToken("formResponse");

            JToken form = json.SelectToken("form~").SelectToken("form");
            JToken consentList = form.SelectToken("consents");
            foreach (JToken field in form.SelectToken("hiddenFields"))
            {
                string value = field.Value<string>("value");
                string name = field.Value<string>("name").TransformKey(hiddenFieldRules);

                HiddenFields.Add(new Entity { Name = name, Value = value });
            }

            foreach (JToken answer in response.SelectToken("answers"))
            {
                // answerDetails holds one keyed object per answer type. A non-empty text answer is
                // used first, then the multiple-choice path, and any other type yields an empty
                // string.
                JObject answerTextOptionsDetails = answer.SelectToken("answerDetails").Value<JObject>("com.linkedin.ads.TextQuestionAnswer");
                string answerText = string.Empty;
                if (answerTextOptionsDetails != null && answerTextOptionsDetails.HasValues)
                    answerText = answerTextOptionsDetails.Value<string>("answer");
                else
                {
                    answerText = MultipleChoiceAnswer(answer);
                }

                // The question's text, not its id, is the key the rules match on.
                string questionName = answer.SelectToken("question~").Value<string>("question");
                Answers.Add(new Entity { Name = questionName.TransformKey(questionRules), Value = answerText });
            }

            foreach (JToken consent in response.SelectToken("consentResponses"))
            {
                string value = consent.Value<string>("accepted");
                // The second comma-separated part, without its trailing ')', is the consent id:
                // "(123,456)" gives "456". A value with no comma throws IndexOutOfRangeException.
                string id = consent.Value<string>("consent").Split(',')[1].TrimEnd(')');
                string name = id;

                // Replacing the id with the matching consent's content lets the name match the
                // content-keyed consent rules. An unmatched id is kept as the name.
                if (consentList.HasValues)
                    name = consentList.FirstOrDefault(c => c.Value<string>("consentId") == id)?.Value<string>("content") ?? id;

                Consents.Add(new Entity { Name = name.TransformKey(consentRules), Value = value });
            }
        }

        /// <summary>
        /// Only the first selected option is used, and an empty string is returned when any level
        /// is missing or empty.
        /// </summary>
        private string MultipleChoiceAnswer(JToken answer)
        {
            JObject choice = answer.SelectToken("answerDetails").Value<JObject>("com.linkedin.ads.MultipleChoiceAnswer");
            if (choice != null && choice.HasValues)
            {
                JToken choiceOption = choice.SelectToken("options").FirstOrDefault();
                if (choiceOption != null && choiceOption.HasValues)
                {
                    JObject textOption = choiceOption.Value<JObject>("com.linkedin.ads.TextOptionAnswer");
                    if (textOption != null && textOption.HasValues)
                    {
                        int index = textOption.Value<int>("index");

                        return GetMultipleChoiceAnswerText(index, answer);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The zero-based index selects from the question's own option list, so index 1 over
        /// options A, B, C gives B's text. An index past the end yields an empty string.
        /// </summary>
        private string GetMultipleChoiceAnswerText(int index, JToken answer)
        {
            JObject typeSpecificQuestionDetails = answer.SelectToken("question~").SelectToken("typeSpecificQuestionDetails").Value<JObject>("com.linkedin.ads.MultipleChoiceQuestionDetails");
            if (typeSpecificQuestionDetails != null && typeSpecificQuestionDetails.HasValues)
            {
                JObject option = typeSpecificQuestionDetails.SelectToken("options").Children().ElementAtOrDefault(index)?.Value<JObject>("com.linkedin.ads.TextOptionQuestion");
                if (option != null && option.HasValues)
                {
                    return option.Value<string>("text");
                }
            }

            return string.Empty;
        }
    }
}
