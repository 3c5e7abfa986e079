/*
 * A form consent's id, its text, and the key that text maps to.
 */
namespace LinkedIn.BusinessObjects
{
    public class Consent
    {
        public int ConsentId { get; set; }
        public string Content { get; set; }
        public string Map { get; set; }
    }
}
