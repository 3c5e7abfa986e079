/*
 * Unit-tests Form.DataMap on a hand-written lead document, with no API or fixture. It checks how
 * answers whose question belongs to another form are mapped, and that empty details and missing
 * consents end up null or empty.
 */
using LinkedIn.BusinessObjects.Implementations;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LinkedIn.Tests
{
    public class FormTests
    {
        [Fact]
        public void Data_map_gives_id_0_to_a_question_of_another_form_and_drops_empty_details()
        {
            var form = new Form { FormId = 5 };

            // Json.NET accepts the single-quoted JSON here. The first answer's question names
            // adForm 6, while the form's own id is 5.
            form.DataMap(JObject.Parse(@"{
                'form~': { 'form': { 'name': 'Form 5', 'hiddenFields': [] } },
                'formResponse': { 'answers': [
                    { 'question': 'urn:li:adFormQuestion:(urn:li:adForm:6,21)', 'question~': { 'question': 'Other', 'typeSpecificQuestionDetails': { 'com.linkedin.ads.TextQuestionDetails': { } } } },
                    { 'question': 'urn:li:adFormQuestion:(urn:li:adForm:5,22)', 'question~': { 'question': 'Own' } } ] } }"));

            // The other form's question gets id 0, and the matching form yields its own question
            // number, 22.
            Assert.Equal(new[] { 0, 22 }, form.Questions.ConvertAll(q => q.QuestionId));
            // The empty TextQuestionDetails object maps to null instead of an empty details
            // object.
            Assert.Null(form.Questions[0].TypeSpecificQuestionDetails);
            Assert.Empty(form.Consents);
        }
    }
}
