/*
 * Holds a client record: an integer id, three reference strings and a ConfigStatus value, all
 * settable.
 */
using LinkedIn.BusinessObjects.Enumerators;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class Client
    {
        public int Id { get; set; }

        public string ServiceReference { get; set; }

        public string RequestSource { get; set; }

        public string RequestReference { get; set; }

        public ConfigStatus Status { get; set; }
    }
}
