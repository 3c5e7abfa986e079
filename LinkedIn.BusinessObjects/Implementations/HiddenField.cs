/*
 * Holds a hidden field's name and the map string assigned to it.
 */
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class HiddenField
    {
        public string Name { get; set; }

        public string Map { get; set; }
    }
}
