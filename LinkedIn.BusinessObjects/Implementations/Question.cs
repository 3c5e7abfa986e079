/*
 * Holds a question's name, map, id and type-specific JSON details, turning blank details into
 * null.
 */
using System.Linq;
using LinkedIn.BusinessObjects.Extensions;
using Newtonsoft.Json.Linq;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class Question
    {
        private JObject _typeSpecificQuestionDetails;
        public string Name { get; set; }
        public string Map { get; set; }
        public int QuestionId { get; set; }

        public JObject TypeSpecificQuestionDetails
        {
            get => _typeSpecificQuestionDetails;
            set
            {
                // Tests each property's value: {"a":"","b":[]} becomes null, {"a":0} is kept, and
                // {} becomes null since All holds over no items.
                if (value != null && value.Children().SelectMany(x => x.Children()).All(x => x.IsNullOrEmpty())) _typeSpecificQuestionDetails = null;
                else _typeSpecificQuestionDetails = value;
            }
        }
    }
}
