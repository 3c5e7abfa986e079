using LinkedIn.BusinessObjects.Enumerators;
using System;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    public interface IWebhookRepository
    {
        bool HasWebhook(int orchestratorId, Guid connectionReference, int accountId);
        /// <summary>
        /// The url argument is accepted here but does not reach storage.
        /// </summary>
        bool Add(int? orchestratorId, Guid connectionReference, int accountId, string url);
        bool Update(int? orchestratorId, Guid connectionReference, int accountId, WebhookStatus status, string url);
        /// <summary>
        /// A null orchestrator id lets the storage procedure apply its own default.
        /// </summary>
        bool Delete(int? orchestratorId, Guid connectionReference, int accountId);
        /// <summary>
        /// The stored status of the account's webhook, NONE when none is stored.
        /// </summary>
        WebhookStatus Get(string accountId);
        bool AddEdit(string accountId, WebhookStatus status);
    }
}
