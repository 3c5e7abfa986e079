using LinkedIn.BusinessObjects.Implementations;
using RestSharp;
using System;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// This interface exposes all methods used in Handling Webhook Orchestrated integration
    /// </summary>
    public interface IWebhookApiService
    {
        /// <summary>
        /// The Orchestrated Webhook post to link webhook to orchestrated service 
        /// by calling http rest service of link-webhook-notification.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        IRestResponse Post(string accountId, WebhookRequest webhookRequest);

        /// <summary>
        /// The Orchestrated Webhook Put to link webhook to orchestrated service 
        /// by calling http rest service of link-webhook-notification.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        IRestResponse Put(string accountId, WebhookRequest webhookRequest);

        /// <summary>
        /// The Orchestrated Webhook Delete to de-link webhook to orchestrated service 
        /// by calling http rest service of link-webhook-notification.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        IRestResponse Delete(string accountId, WebhookRequest webhookRequest);

        /// <summary>
        /// Gets the specified application identifier.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="connectionReference">The connection reference.</param>
        /// <returns></returns>
        IRestResponse Get(string applicationId, string accountId, Guid connectionReference);
    }
}
