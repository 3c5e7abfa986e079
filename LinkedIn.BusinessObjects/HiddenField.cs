/*
 * A hidden form field's name and the key it maps to.
 */
namespace LinkedIn.BusinessObjects
{
    public class HiddenField
    {
        public string Name { get; set; }
        public string Map { get; set; }
    }
}
