/*
 * States a webhook can be in, mixing upper-case and mixed-case names.
 */
namespace LinkedIn.BusinessObjects.Enumerators
{
    public enum WebhookStatus
    {
        NONE = 0,
        ACTIVE = 1,
        PAUSED = 2,
        CANCELED = 3,
        Added = 4,
        Pending = 5
    }
}
