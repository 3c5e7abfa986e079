/*
 * Holds one form consent: its numeric id, its text and a map string.
 */
namespace LinkedIn.BusinessObjects.Implementations
{
    public class Consent
    {
        public int ConsentId { get; set; }

        public string Content { get; set; }

        public string Map { get; set; }
    }
}
