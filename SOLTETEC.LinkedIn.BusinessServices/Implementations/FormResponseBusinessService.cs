/*
 * Fetches lead-form responses through the api manager, either one by id or every response
 * submitted after the form's SubmittedAt timestamp, and maps the JSON into FormResponse objects.
 * The public Get and List first resolve the connection, then call private overloads that build the
 * api once and execute it. On a 401 they refresh the token, which updates that same api object,
 * and recurse with it so its parameters are kept. A shared counter caps these retries and is reset
 * only after a successful response. The log id of the stored response is handed back through the
 * out parameter.
 */
using LinkedIn.BusinessObjects;
using LinkedIn.BusinessObjects.Extensions;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Connectors.Manager.ApiManager.Interfaces;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class FormResponseBusinessService : IFormResponseBusinessService
    {
        private readonly IApiManager _apiManager;
        private readonly IConnectionBusinessService _connectionBusinessService;
        private readonly ILogRepository _logRepository;

        /// <summary>
        /// Upper bound on token refreshes per run of failures. With 0, a 401 is logged and null is
        /// returned without a refresh.
        /// </summary>
        public int RefreshAccesTokenMaxAttempts { get; set; }
        public long DefaultTimeStamp { get; set; }
        public string ConfigFieldMapping { get; set; }
        /// <summary>
        /// Shared by Get and List on this instance and reset only after a successful response, so
        /// refreshes used by an earlier call that ended in failure still count against later calls.
        /// </summary>
        private byte _refreshAccesTokenAttemptsCount;

        public FormResponseBusinessService(IApiManager apiManager, IConnectionBusinessService connectionBusinessService, ILogRepository logRepository)
        {
            _apiManager = apiManager;
            _connectionBusinessService = connectionBusinessService;
            _logRepository = logRepository;
        }

        /// <summary>
        /// Returns null with log id 0 when the connection reference does not resolve.
        /// </summary>
        public FormResponse Get(Guid connectionReference, Form form, string formResponseId, out int linkedInLogId)
        {
            linkedInLogId = 0;
            // Get Connection
            var connection = _connectionBusinessService.Get(connectionReference);
            if (connection == null) { return null; }
            return Get(connection, form, formResponseId, out linkedInLogId);
        }

        public IList<FormResponse> List(Guid connectionReference, Form form, out int linkedInLogId)
        {
            linkedInLogId = 0;
            // Get Connection
            var connection = _connectionBusinessService.Get(connectionReference);
            if (connection == null) { return null; }
            // Set Timestamp
            if (form.SubmittedAt == 0)
            {
                // A SubmittedAt of 0 means no earlier submission is recorded, so the configured
                // default becomes the start point. This changes the Form object the caller passed
                // in.
                form.SubmittedAt = DefaultTimeStamp;
            }
            return List(form, connection, out linkedInLogId);
        }

        /// <summary>
        /// A null api means a first attempt: the api is built and its parameters are set. A
        /// non-null api is a retry after a refresh has already replaced its authorization header,
        /// so it is reused unchanged.
        /// </summary>
        private FormResponse Get(IConnection connection, Form form, string formResponseId, out int linkedInLogId, IApi api = null)
        {
            linkedInLogId = 0;
            if (api == null)
            {
                // Get Api
                api = _apiManager.GetActionApi("GetSingleAdFormResponse", connection);
                if (api == null) { return null; }
                // Set Api Context
                api.UpdateParemeter("authorization", "Bearer " + _connectionBusinessService.GetAccessToken(connection));
                api.UpdateParemeter("accountId", form.AccountId);
                api.UpdateParemeter("adFormResponseId", formResponseId);
            }
            // Execute
            var response = _apiManager.Execute(api, new Dictionary<string, object>());
            if (response.IsSuccessful)
            {
                _refreshAccesTokenAttemptsCount = 0;
                // The response is logged before parsing, so a log id is returned for every
                // successful fetch.
                linkedInLogId = _logRepository.LinkedInLog(response);
                var json = JObject.Parse(response.Content);
                // Parse
                return ParseFormResponse(json, form);
            }
            else
            {
                // For example, with a maximum of 2, the first two 401s each refresh the token and
                // retry. The third 401 fails the check and is logged, and null is returned.
                if (response.StatusCode == HttpStatusCode.Unauthorized && _refreshAccesTokenAttemptsCount < RefreshAccesTokenMaxAttempts)
                {
                    _refreshAccesTokenAttemptsCount++;
                    // try to refresh token
                    var refreshAccessTokenResult = _connectionBusinessService.RefreshAccessToken(connection, api);
                    // If the refresh fails, null is returned with log id 0 and nothing is logged.
                    if (refreshAccessTokenResult)
                    {
                        return Get(connection, form, formResponseId, out linkedInLogId, api);
                    }
                }
                else
                {
                    linkedInLogId = _logRepository.LinkedInLog(response);
                }
            }
            return null;
        }

        private IList<FormResponse> List(Form form, IConnection connection, out int linkedInLogId, IApi api = null)
        {
            linkedInLogId = 0;
            if (api == null)
            {
                // Get Api
                api = _apiManager.GetActionApi("GetAdFormResponses", connection);
                if (api == null)
                {
                    return null;
                }
                // Set Api Context
                api.UpdateParemeter("authorization", "Bearer " + _connectionBusinessService.GetAccessToken(connection));
                api.UpdateParemeter("accountId", form.AccountId);
                api.UpdateParemeter("formId", form.FormId);
                // The start is one past SubmittedAt. With SubmittedAt 1000 the range starts at
                // 1001, so a response stamped exactly 1000 is not asked for again.
                api.UpdateParemeter("timeRange.start", form.SubmittedAt + 1);
            }
            // Execute
            var response = _apiManager.Execute(api, new Dictionary<string, object>());
            if (response.IsSuccessful)
            {
                _refreshAccesTokenAttemptsCount = 0;
                var responses = ParseFormResponses(JObject.Parse(response.Content), form);
                // An empty result is returned as an empty list with log id 0, and no log entry is
                // written.
                if (responses.Any())
                {
                    // Create Api Log Enty
                    linkedInLogId = _logRepository.LinkedInLog(response);
                }
                return responses;
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized && _refreshAccesTokenAttemptsCount < RefreshAccesTokenMaxAttempts)
                {
                    _refreshAccesTokenAttemptsCount++;
                    // try to refresh token
                    var refreshAccessTokenResult = _connectionBusinessService.RefreshAccessToken(connection, api);
                    if (refreshAccessTokenResult)
                    {
                        return List(form, connection, out linkedInLogId, api);
                    }
                }
                else
                {
                    linkedInLogId = _logRepository.LinkedInLog(response);
                }
            }
            return null;
        }

        /// <summary>
        /// Every parsed response refers to the same Form instance. The field rules come either from
        /// the form or, when set, from ConfigFieldMapping.
        /// </summary>
        private FormResponse ParseFormResponse(JObject response, Form form)
        {
            var formResponse = new FormResponse
            {
                Form = form
            };
            var fieldTransformRules = form.GetTransformRules();
            // If Forms Custom Field Mapping provided in the Config use this instead
            if (!string.IsNullOrWhiteSpace(ConfigFieldMapping))
            {
                fieldTransformRules = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(ConfigFieldMapping);
            }
            // Parse
            formResponse.GetObjectFromJson(response, fieldTransformRules);
            return formResponse;
        }

        private List<FormResponse> ParseFormResponses(JObject response, Form form)
        {
            List<FormResponse> formResponses = new List<FormResponse>();
            // The responses are read from the top-level "elements" array, and each element is
            // parsed with the same form and rules.
            IList<JToken> results = response.SelectToken("elements").Children().ToList();
            foreach (JObject result in results)
            {
                formResponses.Add(ParseFormResponse(result, form));
            }
            return formResponses;
        }
    }
}
