/*
 * Adds a lead notification, giving back its id, and updates its processed flag.
 */
using LinkedIn.BusinessObjects;
using Valribex.Api.Framework.Repository.Interfaces;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    public interface ILeadNotificationRepository
    {
        LeadNotification Add(LeadNotification data);

        bool Edit(LeadNotification data);
    }
}
