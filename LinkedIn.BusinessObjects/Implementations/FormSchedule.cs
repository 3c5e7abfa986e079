/*
 * Holds a schedule record: an id, a last read time as a long, and a webhook flag.
 */
namespace LinkedIn.BusinessObjects.Implementations
{
    public class FormSchedule
    {
        public int Id { get; set; }

        public long LastReadTime
        {
            get; set;
        }

        public bool HasWebhook { get; set; }
    }
}
