using LinkedIn.BusinessObjects.Implementations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// This interface exposes all methods used in LinkedIn Api
    /// </summary>
    public interface ILinkedinApiService
    {
        /// <summary>
        /// Gets or sets the account list URL.
        /// </summary>
        /// <value>
        /// The account list URL.
        /// </value>
        string AccountListUrl { get; set; }

        /// <summary>
        /// Gets or sets the form list URL.
        /// </summary>
        /// <value>
        /// The form list URL.
        /// </value>
        string FormListUrl { get; set; }

        /// <summary>
        /// Gets or sets the single lead URL.
        /// </summary>
        /// <value>
        /// The single lead URL.
        /// </value>
        string SingleLeadUrl { get; set; }

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        /// <value>
        /// The access token.
        /// </value>
        string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the linked in log identifier.
        /// </summary>
        /// <value>
        /// The linked in log identifier.
        /// </value>
        int LinkedInLogId { get; set; }

        /// <summary>
        /// used to Get the test lead.
        /// </summary>
        /// <param name="connectionReference">The connection reference.</param>
        /// <param name="formData">The form data.</param>
        /// <returns></returns>
        bool GetTestLead(Guid connectionReference, Form formData);

        /// <summary>
        /// used to Get the List of accounts.
        /// </summary>
        /// <param name="connectionReference">The connection reference.</param>
        /// <returns></returns>
        JObject GetAccountList(Guid connectionReference);

        /// <summary>
        /// used to Get the list of forms.
        /// </summary>
        /// <param name="connectionReference">The connection reference.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <returns></returns>
        JObject GetFormList(Guid connectionReference, string accountId);

        /// <summary>
        /// used to Get the single response of form.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="leadResponseId">The lead response identifier.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="updateCache">if set to <c>true</c> [update cache].</param>
        /// <returns></returns>
        JObject GetSingleResponse(Connection connection, string leadResponseId, string accountId, out bool updateCache);

        /// <summary>
        /// used to Get the form response from API URL.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="apiUrl">The API URL.</param>
        /// <param name="updateCache">if set to <c>true</c> [update cache].</param>
        /// <returns>List of JObject</returns>
        List<JObject> GetApiFormResponse(Config config, string apiUrl, out bool updateCache);

        /// <summary>
        /// used to Get the account response from API URL.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="apiUrl">The API URL.</param>
        /// <param name="updateCache">if set to <c>true</c> [update cache].</param>
        /// <returns>List of JObject</returns>
        List<JObject> GetApiAccountResponse(Config config, string apiUrl, out bool updateCache);
    }
}
