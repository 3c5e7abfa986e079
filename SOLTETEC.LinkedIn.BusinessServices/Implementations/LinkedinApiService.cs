/*
 * Calls the LinkedIn REST endpoints for accounts, forms, test leads and lead responses, and
 * returns the parsed JSON. Each URL property is a format string filled per call. Every request
 * goes through ParseRestResponse, which takes the access token from the connection and retries
 * after a 401: first with a connection reread from the cache or database, then with a token
 * fetched from the token endpoint. Each HTTP call is logged, and its log id is stored in
 * LinkedInLogId. The public methods that take a connection reference catch exceptions and write
 * them to Log.txt. The other methods let exceptions propagate.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using Valribex.ApiCacheManager.Interfaces;
using LinkedIn.BusinessObjects.Implementations;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Implementations;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
 
namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class LinkedinApiService: ILinkedinApiService
    {
        private readonly IRestService _restService;
        private readonly ILogRepository _logRepository;
        private readonly ILinkedinTokenService _linkedinTokenService;
        public LinkedinApiService(IRestService restService, ILogRepository logRepository, ILinkedinTokenService linkedinTokenService)
        {
            _restService = restService;
            _logRepository = logRepository;
            _linkedinTokenService = linkedinTokenService;
        }
        /// <summary>
        /// When set, this token is used for every call, and the connection token and the 401 retry
        /// path are skipped.
        /// </summary>
        public string AccessToken { get; set; }
        public string AccountListUrl { get; set; }
        public string FormListUrl { get; set; }
        public string TestLeadUrl { get; set; }
        public string SingleLeadUrl { get; set; }
        public string RefreshTokenUrl { get; set; }
        /// <summary>
        /// Overwritten by each HTTP request, including retries, so it holds the log id of the most
        /// recent call.
        /// </summary>
        public int LinkedInLogId { get; set; }
        public bool GetTestLead(Guid connectionReference, Form formData)
        {
            try
            {
                // The time two days before now, in Unix seconds, as a double that may keep a
                // fractional part. For example, if now is 200000 s after the epoch, this gives
                // 27200. It fills placeholder {2} after the account and form ids.
                var seconds = (DateTime.UtcNow.AddDays(-2) - DateTime.UnixEpoch).TotalSeconds;
                var apiUrl = string.Format(TestLeadUrl, formData.AccountId, formData.FormId, seconds);
                var connection = _linkedinTokenService.GetAccessTokenFromCacheOrDb(connectionReference);
                // Only the first element is mapped; an empty or missing "elements" array
                // yields false.
                var testLead = ParseRestResponse(apiUrl, connection, out _)?.SelectToken("elements")?.Value<JArray>()?.First?.Value<JObject>();
                if (testLead == null) return false;
                formData.DataMap(testLead);
                return true;
            }
            catch (Exception exception)
            {
                // WriteAllText replaces the file, so Log.txt keeps only the latest failure.
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.txt"), exception.StackTrace + "\n" + exception.Message + "\n");
            }
            return false;
        }
        public JObject GetAccountList(Guid connectionReference)
        {
            try
            {
                var connection = _linkedinTokenService.GetAccessTokenFromCacheOrDb(connectionReference);
                return ParseRestResponse(AccountListUrl, connection, out _);
            }
            catch(Exception exception)
            {
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.txt"), exception.StackTrace+"\n" +exception.Message+"\n");
            }
            // On failure, callers get an empty object rather than null.
            return new JObject();
        }
        public JObject GetFormList(Guid connectionReference, string accountId)
        {
            try
            {
                var newFormListUrl = string.Format(FormListUrl, accountId);
                var connection =  _linkedinTokenService.GetAccessTokenFromCacheOrDb(connectionReference);
                return ParseRestResponse(newFormListUrl, connection, out _);
            }
            catch (Exception exception)
            {
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.txt"), exception.StackTrace + "\n" + exception.Message + "\n");
            }
            return new JObject();
        }
        /// <summary>
        /// Returns null when the call fails or the body has no "form" token. updateCache is true
        /// when a 401 forced the token to be reloaded.
        /// </summary>
        public JObject GetSingleResponse(Connection connection, string leadResponseId, string accountId, out bool updateCache)
        {
            var url = string.Format(SingleLeadUrl, leadResponseId, accountId);
            var jObject = ParseRestResponse(url, connection, out updateCache);
            if (jObject?.SelectToken("form") == null)
            {
                return null;
            }
            return jObject;
        }
        public List<JObject> GetApiAccountResponse(Config config, string apiUrl, out bool updateCache)
        {
            // The format string expects {0} account id and {1} last read time.
            var formListUrl = string.Format(apiUrl, config.Form.AccountId, config.FormSchedule.LastReadTime);
            var jFormOjbect = ParseRestResponse(formListUrl, config.Connection, out updateCache);
            // Null means the call failed. A missing "elements" array also gives null, while an
            // empty array gives an empty list.
            if (jFormOjbect == null) return null;
            var elementArray = jFormOjbect?.SelectToken("elements")?.Value<JArray>();
            return elementArray == null ? null : elementArray.ToObject<List<JObject>>();
        }
        public List<JObject> GetApiFormResponse(Config config, string apiUrl, out bool updateCache)
        {
            // The format string expects {0} account id, {1} form id and {2} last read time.
            var formListUrl = string.Format(apiUrl, config.Form.AccountId, config.Form.FormId, config.FormSchedule.LastReadTime);
            var jFormOjbect = ParseRestResponse(formListUrl, config.Connection, out updateCache);
            if (jFormOjbect == null) return null;
            var elementArray = jFormOjbect?.SelectToken("elements")?.Value<JArray>();
            return elementArray == null ? null : elementArray.ToObject<List<JObject>>();
        }

        private JObject ParseRestResponse(string apiUrl, Connection connection, out bool updateCache)
        {
            // Starts false, and is set only when the first request returns 401.
            updateCache = false;
            // A null connection means no token is available, so the result is null without any
            // request.
            if (connection == null) return null;
            IRestResponse apiRestResponse;
            if (string.IsNullOrWhiteSpace(AccessToken))
            {
                apiRestResponse = GetApiRestResponse(apiUrl, connection.AccessToken);
                if (apiRestResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    updateCache = true;
                    // Passing refresh true asks the cache to reload, so a token updated elsewhere
                    // can be picked up.
                    connection = _linkedinTokenService.GetAccessTokenFromCacheOrDb(connection.Reference, true);
                    apiRestResponse = GetApiRestResponse(apiUrl, connection.AccessToken);
                    if (apiRestResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Second retry asks the token endpoint for a new token; if that returns
                        // null, the call has failed.
                        connection = _linkedinTokenService.GetAccessTokenFromLinkedinApi(connection, RefreshTokenUrl, true);
                        if (connection == null) return null;
                        apiRestResponse = GetApiRestResponse(apiUrl, connection.AccessToken);
                    }
                }
            }
            else
            {
                apiRestResponse = GetApiRestResponse(apiUrl, AccessToken);
            }
            // All three checks must pass; any other status, including a 401 left after the
            // retries, yields null.
            if (apiRestResponse.IsSuccessful && apiRestResponse.ResponseStatus == ResponseStatus.Completed && apiRestResponse.StatusCode == HttpStatusCode.OK)
            {
                // JObject.Parse throws if the body is not a JSON object.
                return JObject.Parse(apiRestResponse.Content);
            }
            return null;
        }
        private IRestResponse GetApiRestResponse(string apiUrl, string accessToken)
        {
            // The log id from this request replaces any earlier one.
            var response = _restService.CallGetApi(apiUrl, accessToken);
            LinkedInLogId = _logRepository.LinkedInLog(apiUrl, response);
            return response;
        }
    }
}
