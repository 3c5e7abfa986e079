/*
 * Manages an account's webhook on the remote side and mirrors each change into the webhook
 * repository. Each public method resolves the connection, resets the refresh counter, and calls a
 * private overload that builds the connection's api for the action and executes it through the
 * connection service. On a 401 the overload refreshes the token and recurses with the same api
 * object until RefreshAccesTokenMaxAttempts is reached. A repository write follows only a
 * successful remote call, and the repository's result becomes the return value. Get queries the
 * remote side only when no orchestrator id is given or the repository already records a webhook
 * for that orchestrator.
 */
using LinkedIn.BusinessObjects;
using LinkedIn.BusinessObjects.Enumerators;
using LinkedIn.BusinessObjects.Extensions;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class WebhookBusinessService : IWebhookBusinessService
    {
        private readonly IWebhookRepository _webhookRepository;
        private readonly IConnectionBusinessService _connectionBusinessService;
        public int RefreshAccesTokenMaxAttempts { get; set; }
        /// <summary>
        /// Used by Add in place of a null, empty or whitespace url, and that url is both sent and
        /// stored.
        /// </summary>
        public string DefaultWebhookUrl { get; set; }
        /// <summary>
        /// Reset at the start of every public call, so each call gets the full number of refreshes.
        /// </summary>
        private int _refreshAccesTokenAttemptsCount;

        public WebhookBusinessService(IConnectionBusinessService connectionBusinessService, IWebhookRepository webhookRepository)
        {
            _connectionBusinessService = connectionBusinessService;
            _webhookRepository = webhookRepository;
        }

        public Webhook Get(int? orchestratorId, Guid connectionReference, int accountId)
        {
            // Get Connection
            var connection = _connectionBusinessService.Get(connectionReference);
            if (connection == null) { return null; }
            _refreshAccesTokenAttemptsCount = 0;
            return Get(orchestratorId, connection, accountId);
        }

        public bool Add(int? orchestratorId, Guid connectionReference, int accountId, string url)
        {
            // Get Connection
            var connection = _connectionBusinessService.Get(connectionReference);
            if (connection == null) { return false; }
            _refreshAccesTokenAttemptsCount = 0;
            return Add(orchestratorId, connection, accountId, url);
        }

        public bool Update(int? orchestratorId, Guid connectionReference, int accountId, WebhookStatus status, string url, Webhook original)
        {
            // Get Connection
            var connection = _connectionBusinessService.Get(connectionReference);
            if (connection == null) { return false; }
            _refreshAccesTokenAttemptsCount = 0;
            return Update(orchestratorId, connection, accountId, status, url, original);
        }

        public bool Delete(int? orchestratorId, Guid connectionReference, int accountId)
        {
            // Get Connection
            var connection = _connectionBusinessService.Get(connectionReference);
            if (connection == null) { return false; }
            _refreshAccesTokenAttemptsCount = 0;
            return Delete(orchestratorId, connection, accountId);
        }

        /// <summary>
        /// A non-null api marks a retry after a successful refresh. The body template is read from
        /// the api's "body" parameter, filled in, and written back before execution.
        /// </summary>
        private bool Add(int? orchestratorId, IConnection connection, int accountId, string url, IApi api = null)
        {
            var retry = api != null;
            if (string.IsNullOrWhiteSpace(url))
            {
                url = DefaultWebhookUrl;
            }
            if (api == null)
            {
                // On a retry the api is reused, so its body has already been rewritten with the
                // previous values and the account id is not appended again.
                api = connection.GetApi("WebhookCreate", true);
            }

            // Returns false when the connection has no WebhookCreate api or the api has no body
            // parameter.
            if (api == null) { return false; }
            var bodyParameter = api.Parameters.FirstOrDefault(p => p.Name.Equals("body"));
            if (bodyParameter == null) { return false; }
            var json = JsonConvert.DeserializeObject<Webhook>(bodyParameter.Value.ToString());
            // The webhook is always created as ACTIVE, whatever status the template holds.
            json.Status = WebhookStatus.ACTIVE;
            json.Url = url;
            if (!retry) json.Key.SponsoredEntity += accountId;
            bodyParameter.Value = JsonConvert.SerializeObject(json);
            // Execute
            var response = _connectionBusinessService.ExecuteApi(api);
            // If unauthorised retry with refreshed token
            if (response.StatusCode == HttpStatusCode.Unauthorized && _refreshAccesTokenAttemptsCount < RefreshAccesTokenMaxAttempts)
            {
                // If the refresh fails, or the attempts are used up, control falls to the final
                // false and nothing is stored.
                _refreshAccesTokenAttemptsCount++;
                // try to refresh token
                var refreshAccessTokenResult = _connectionBusinessService.RefreshAccessToken(connection, api);
                if (refreshAccessTokenResult)
                {
                    return Add(orchestratorId, connection, accountId, url, api);
                }
            }
            else if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.Conflict)
            {
                // Conflict is handled like Created, so a webhook that already exists remotely is
                // still recorded in the repository.
                return _webhookRepository.Add(orchestratorId, connection.Reference, accountId, url);
            }
            return false;
        }

        /// <summary>
        /// With no orchestrator id the remote state is always fetched. With an id that has no
        /// repository record, null is returned without calling the API.
        /// </summary>
        private Webhook Get(int? orchestratorId, IConnection connection, int accountId, IApi api = null)
        {
            bool orchestratorHasWebhook = false;
            if (orchestratorId.HasValue)
            {
                orchestratorHasWebhook = HasWebhook(orchestratorId.Value, connection.Reference, accountId);
            }
            if (!orchestratorId.HasValue || (orchestratorId.HasValue && orchestratorHasWebhook)) // If we are requesting the current state OR State alreday known to be set for this orchestrator.
            {
                if (api == null)
                {
                    api = connection.GetApi("WebhookGet", true);
                }

                if (api == null) { return null; }
                // Set Query and Path Params
                api.UpdateParemeter("accountId", accountId);
                // Execute
                var response = _connectionBusinessService.ExecuteApi(api);
                // If unauthorised retry with refreshed token
                if (response.StatusCode == HttpStatusCode.Unauthorized && _refreshAccesTokenAttemptsCount < RefreshAccesTokenMaxAttempts)
                {
                    _refreshAccesTokenAttemptsCount++;
                    // try to refresh token
                    var refreshAccessTokenResult = _connectionBusinessService.RefreshAccessToken(connection, api);
                    if (refreshAccessTokenResult)
                    {
                        return Get(orchestratorId, connection, accountId, api);
                    }
                }
                // Deserialize
                else if (response.IsSuccessful && !string.IsNullOrWhiteSpace(response.Content))
                {
                    // Only a successful response with content is deserialized. A failed refresh,
                    // an exhausted retry or any other status returns null.
                    return JsonConvert.DeserializeObject<Webhook>(response.Content);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike Add, the accountId and the patch body are rebuilt on every attempt, including
        /// retries, from the same original, status and url.
        /// </summary>
        private bool Update(int? orchestratorId, IConnection connection, int accountId, WebhookStatus status, string url, Webhook original, IApi api = null)
        {
            if (api == null)
            {
                api = connection.GetApi("WebhookUpdate", true);
            }
            if (api == null) { return false; }
            // Add Paths & Query Params
            var patchJson = BuildPatchJson(original, status, url);
            api.UpdateParemeter("accountId", accountId);
            api.UpdateParemeter("body", patchJson);
            // Execute
            var response = _connectionBusinessService.ExecuteApi(api);
            // If unauthorised retry with refreshed token
            if (response.StatusCode == HttpStatusCode.Unauthorized && _refreshAccesTokenAttemptsCount < RefreshAccesTokenMaxAttempts)
            {
                _refreshAccesTokenAttemptsCount++;
                // try to refresh token
                var refreshAccessTokenResult = _connectionBusinessService.RefreshAccessToken(connection, api);
                if (refreshAccessTokenResult)
                {
                    return Update(orchestratorId, connection, accountId, status, url, original, api);
                }
            }
            else if (response.IsSuccessful)
            {
                // The repository receives the new status and url, not the values from original.
                return _webhookRepository.Update(orchestratorId, connection.Reference, accountId, status, url);
            }
            return false;
        }

        /// <summary>
        /// Returns false without touching the repository unless the remote delete succeeds.
        /// </summary>
        private bool Delete(int? orchestratorId, IConnection connection, int accountId, IApi api = null)
        {
            if (api == null)
            {
                api = connection.GetApi("WebhookDelete", true);
            }
            if (api == null) { return false; }
            // Add Paths & Query Params
            api.UpdateParemeter("accountId", accountId);
            // Execute
            var response = _connectionBusinessService.ExecuteApi(api);
            // If unauthorised retry with refreshed token
            if (response.StatusCode == HttpStatusCode.Unauthorized && _refreshAccesTokenAttemptsCount < RefreshAccesTokenMaxAttempts)
            {
                _refreshAccesTokenAttemptsCount++;
                // try to refresh token
                var refreshAccessTokenResult = _connectionBusinessService.RefreshAccessToken(connection, api);
                if (refreshAccessTokenResult)
                {
                    return Delete(orchestratorId, connection, accountId, api);
                }
            }
            else if (response.IsSuccessful)
            {
                return _webhookRepository.Delete(orchestratorId, connection.Reference, accountId);
            }
            return false;
        }

        private bool HasWebhook(int orchestratorId, Guid connectionReference, int accountId)
        {
            return _webhookRepository.HasWebhook(orchestratorId, connectionReference, accountId);
        }

        /// <summary>
        /// Sends only the fields that changed. The url comparison ignores case, so an original
        /// ACTIVE webhook with the same status and a url differing only in letter case gives
        /// {"patch":{"$set":{}}}.
        /// </summary>
        private string BuildPatchJson(Webhook original, WebhookStatus status, string url)
        {
            var patchValues = new List<string>();
            if (original.Status != status)
            {
                patchValues.Add("\"status\":\"" + status.ToString() + "\"");
            }
            if (!original.Url.Equals(url, StringComparison.InvariantCultureIgnoreCase))
            {
                patchValues.Add("\"url\":\"" + url + "\"");
            }
            return "{\"patch\":{\"$set\":{" + string.Join(",", patchValues) + "}}}";
        }
    }
}
