/*
 * Contract for creating, reading, changing and removing an account's webhook on a connection,
 * optionally tied to an orchestrator, reporting success as booleans.
 */
using LinkedIn.BusinessObjects;
using LinkedIn.BusinessObjects.Enumerators;
using System;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    public interface IWebhookBusinessService
    {
        bool Add(int? orchestratorId, Guid connectionReference, int accountId, string url);
        Webhook Get(int? orchestratorId, Guid connectionReference, int accountId);
        bool Update(int? orchestratorId, Guid connectionReference, int accountId, WebhookStatus status, string url, Webhook original);
        bool Delete(int? orchestratorId, Guid connectionReference, int accountId);
    }
}
