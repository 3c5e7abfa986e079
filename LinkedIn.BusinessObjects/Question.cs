/*
 * A form question's text name, map key, id, and raw type-specific details JSON.
 */
using Newtonsoft.Json.Linq;

namespace LinkedIn.BusinessObjects
{
    public class Question
    {
        public string Name { get; set; }
        public string Map { get; set; }
        public int QuestionId { get; set; }
        public JObject TypeSpecificQuestionDetails { get; set; }
}
}
