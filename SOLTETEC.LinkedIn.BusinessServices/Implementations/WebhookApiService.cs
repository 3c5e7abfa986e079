using LinkedIn.BusinessObjects.Enumerators;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using LinkedIn.BusinessObjects.Implementations;
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using System.Net;

namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    /// <summary>
    /// This class exposes all methods used in Webhook API
    /// </summary>
    public class WebhookApiService : IWebhookApiService
    {
        #region "Private Properties"

        /// <summary>
        /// The rest service
        /// </summary>
        private readonly IRestService _restService;

        /// <summary>
        /// The linkedin token service
        /// </summary>
        private readonly ILinkedinTokenService _linkedinTokenService;

        /// <summary>
        /// The webhook repository
        /// </summary>
        private readonly IWebhookRepository _webhookRepository;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly Logger _logger = LogManager.GetLogger("ErrorLogger");

        #endregion "Private Properties"

        #region "Public Properties"

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        /// <value>
        /// The access token.
        /// </value>
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the webhook  post url.
        /// </summary>
        /// <value>
        /// The web hook URL.
        /// </value>
        public string WebHookPostUrl { get; set; }

        /// <summary>
        /// Gets or sets the webhook put and delete URL.
        /// </summary>
        /// <value>
        /// The web hook put and delete URL.
        /// </value>
        public string WebHookPutAndDeleteUrl { get; set; }

        /// <summary>
        /// Gets or sets the refresh token URL.
        /// </summary>
        /// <value>
        /// The refresh token URL.
        /// </value>
        public string RefreshTokenUrl { get; set; }

        /// <summary>
        /// Gets or sets the default webhook URL.
        /// </summary>
        /// <value>
        /// The default webhook URL.
        /// </value>
        public string DefaultWebhookUrl { get; set; }

        /// <summary>
        /// Gets or sets the connector get webhook URL.
        /// </summary>
        /// <value>
        /// The connector get webhook URL.
        /// </value>
        public string ConnectorGetWebhookUrl { get; set; }

        /// <summary>
        /// Gets or sets the connector register client URL.
        /// </summary>
        /// <value>
        /// The connector register client URL.
        /// </value>
        public string ConnectorRegisterClientUrl { get; set; }

        #endregion "Public Properties"

        #region "Constructor"

        /// <summary>
        /// Initializes a new instance of WebhookApiService.
        /// </summary>
        /// <param name="restService">The rest service.</param>
        /// <param name="linkedinTokenService">The linkedin token service.</param>
        /// <param name="webhookRepository">The webhook repository</param>
        public WebhookApiService(IRestService restService, ILinkedinTokenService linkedinTokenService, IWebhookRepository webhookRepository)
        {
            _restService = restService;
            _linkedinTokenService = linkedinTokenService;
            _webhookRepository = webhookRepository;
        }

        #endregion "Constructor"

        #region "Public Methods"

        /// <summary>
        /// The Orchestrated Webhook post to link webhook to orchestrated service 
        /// by calling http rest service of link-webhook-notification.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        public IRestResponse Post(string accountId, WebhookRequest webhookRequest)
        {
            // A stored status of Added short-circuits with 300 Ambiguous before any token lookup
            // or remote call, so a second Post for the same account never re-registers.
            var webhookStatus = _webhookRepository.Get(accountId);
            if (webhookStatus == WebhookStatus.Added)
            {
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.Ambiguous,
                    Content = "Webhook already registered."
                };
            }

            // The token comes from the AccessToken property when it is set and not blank; only
            // otherwise is it taken from the cached or stored connection.
            var accessToken = GetConnection(webhookRequest.ConnectionReference, out var serviceReference);
            // Both a blank token and a missing service reference stop the call here; GetConnection
            // turns a missing service reference into an empty string.
            if (string.IsNullOrWhiteSpace(accessToken) || string.IsNullOrEmpty(serviceReference))
            {
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = "Connection reference not found."
                };
            }

            // May write a derived URL back into webhookRequest.Url, so it must run before
            // PreparePostObject reads that field for the body.
            var webhook = DecideWebhookUrl(serviceReference, accountId, webhookRequest);

            if (webhook == null)
            {
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = "Webhook not decided."
                };
            }

            // The body carries the application and account as URN strings, plus the request status
            // and the URL decided above.
            var requestBody = PreparePostObject(accountId, webhookRequest);

            var response = _restService.CallApiWithAuth(WebHookPostUrl, accessToken, requestBody);

            // Only 201 Created counts as registered; any other success code is logged and returned
            // without touching the connector or the stored status.
            if (response.IsSuccessful && response.StatusCode == HttpStatusCode.Created)
            {
                // The connector client is told of the webhook before the status is stored; a
                // failing connector call is only logged, so the status is still written.
                RegisterWebhookClient(serviceReference, accountId, webhook);
                _webhookRepository.AddEdit(accountId, webhookRequest.Status);
            }
            else
            {
                // The logged body includes the callback URL and account key but never the token.
                _logger.Error($"{response.StatusCode}\t{WebHookPostUrl}\t{requestBody}");
            }
            return response;
        }

        /// <summary>
        /// The Orchestrated Webhook Put to link webhook to orchestrated service 
        /// by calling http rest service of link-webhook-notification.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        public IRestResponse Put(string accountId, WebhookRequest webhookRequest)
        {
            // Unlike Post, no check on the token or service reference is made here; a blank token
            // just sends the request without an authorization header.
            var accessToken = GetConnection(webhookRequest.ConnectionReference, out _);

            var requestBody = PreparePutObject(webhookRequest);
            // WebHookPutAndDeleteUrl is a format string with the account as {0} and the
            // application as {1}, for example "accounts/{0}/apps/{1}" with 123 and 77 gives
            // "accounts/123/apps/77".
            var endPoint = string.Format(WebHookPutAndDeleteUrl, accountId, webhookRequest.ApplicationId);
            var response = _restService.CallApiWithAuth(endPoint, accessToken, requestBody);

            // The stored status is only updated when the call succeeded and the code is neither
            // 404 nor 400.
            if (response.IsSuccessful && response.StatusCode != HttpStatusCode.NotFound && response.StatusCode != HttpStatusCode.BadRequest)
            {
                _webhookRepository.AddEdit(accountId, webhookRequest.Status);
            }
            else
            {
                _logger.Error($"{response.StatusCode}\t{endPoint}\t{requestBody}");
            }

            return response;
        }

        /// <summary>
        /// The Orchestrated Webhook Delete to de-link webhook to orchestrated service 
        /// by calling http rest service of link-webhook-notification.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        public IRestResponse Delete(string accountId, WebhookRequest webhookRequest)
        {
            // The service reference is still read here because the connector client is
            // unregistered after a successful delete.
            var accessToken = GetConnection(webhookRequest.ConnectionReference, out var serviceReference);
            var endPoint = string.Format(WebHookPutAndDeleteUrl, accountId, webhookRequest.ApplicationId);
            // No body is sent; a null body is skipped by CallApiWithAuth, so only the bearer
            // header goes out.
            var response = _restService.CallApiWithAuth<JObject>(endPoint, accessToken, null, Method.DELETE);


            if (response.IsSuccessful)
            {
                if (response.StatusCode != HttpStatusCode.NotFound || response.StatusCode != HttpStatusCode.BadRequest)
                {
                    // A null webhook tells the connector the account has no callback, and the
                    // stored status drops back to Pending so a later Post is allowed again.
                    RegisterWebhookClient(serviceReference, accountId, null);
                    _webhookRepository.AddEdit(accountId, WebhookStatus.Pending);
                }
                else
                {
                    _logger.Error($"{response.StatusCode}\t{endPoint}");
                }
            }
            else
            {
                _logger.Error($"{response.StatusCode}\t{endPoint}");
            }

            return response;
        }

        /// <summary>
        /// Gets the specified application identifier.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="connectionReference">The connection reference.</param>
        /// <returns></returns>
        public IRestResponse Get(string applicationId, string accountId, System.Guid connectionReference)
        {
            // Only the token matters for this read; the service reference is not used.
            var accessToken = GetConnection(connectionReference, out _);
            var endPoint = string.Format(WebHookPutAndDeleteUrl, accountId, applicationId);
            return _restService.CallGetApi(endPoint, accessToken);

        }

        #endregion "Public Methods"

        #region Private Methods
        /// <summary>
        /// Prepares the post object.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        private JObject PreparePostObject(string accountId, WebhookRequest webhookRequest)
        {
            // Status is sent as the enum name text, not its number, since ToString is used.
            return JObject.FromObject(new
            {
                key = JObject.FromObject(new
                {
                    developerApplication = $"urn:li:developerApplication:{webhookRequest.ApplicationId}",
                    sponsoredAccount = $"urn:li:sponsoredAccount:{accountId}"
                }),
                status = webhookRequest.Status.ToString(),
                url = webhookRequest.Url
            });
        }

        /// <summary>
        /// Prepares the Put object.
        /// </summary>
        /// <param name="webhookRequest">The webhook request.</param>
        /// <returns></returns>
        private JObject PreparePutObject(WebhookRequest webhookRequest)
        {
            // A Pending request patches only the url, with an empty string when Url is null; any
            // other status patches only the status field, never both.
            if (webhookRequest.Status == WebhookStatus.Pending)
            {
                return JObject.FromObject(new
                {
                    patch = new JObject(new JProperty("$set", new JObject(new JProperty("url", webhookRequest.Url ?? string.Empty))))
                });
            }
            else
            {
                return JObject.FromObject(new
                {
                    patch = new JObject(new JProperty("$set", new JObject(new JProperty("status", webhookRequest.Status.ToString()))))
                });
            }
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="connectionReference">The connection reference.</param>
        /// <param name="serviceReference">The service reference.</param>
        /// <returns></returns>
        private string GetConnection(System.Guid connectionReference, out string serviceReference)
        {
            // refresh is false, so a cached or stored token is returned as is without forcing a
            // new one.
            var connection = _linkedinTokenService.GetAccessTokenFromCacheOrDb(connectionReference, false);
            // Null connection or client both collapse to an empty string rather than null.
            serviceReference = connection?.Client?.ServiceReference ?? string.Empty;

            var accessToken = this.AccessToken;
            if (string.IsNullOrWhiteSpace(this.AccessToken))
            {
                accessToken = connection?.AccessToken;
            }

            return accessToken;
        }

        /// <summary>
        /// Gets the webhook URL.
        /// </summary>
        /// <param name="serviceReference">The service reference.</param>
        /// <returns></returns>
        private JObject GetWebhookUrl(string serviceReference)
        {
            // The connector lookup is sent without a token, so no authorization header is added.
            var result = _restService.CallGetApi(string.Format(ConnectorGetWebhookUrl, serviceReference), string.Empty);
            if (result.IsSuccessful && result.StatusCode == HttpStatusCode.OK)
            {
                // Only a 200 is parsed; the content must be a JSON object or JObject.Parse throws.
                return JObject.Parse(result.Content);
            }
            else
            {
                _logger.Error($"{result.StatusCode}\t{string.Format(ConnectorGetWebhookUrl, serviceReference)}\t{ serviceReference}");
            }

            return null;
        }

        /// <summary>
        /// Decides the webhook URL.
        /// </summary>
        /// <param name="serviceReference">The service reference.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="actualRequest">The actual request.</param>
        /// <returns></returns>
        private JObject DecideWebhookUrl(string serviceReference, string accountId, WebhookRequest actualRequest)
        {
            // A caller-supplied URL always wins and skips the connector lookup entirely.
            if(!string.IsNullOrWhiteSpace(actualRequest.Url))
            {
                return JObject.FromObject(new { url = actualRequest.Url });
            }

            var webhook = GetWebhookUrl(serviceReference);

            var decidedWebhookUrl = webhook?.GetValue("url", System.StringComparison.OrdinalIgnoreCase)?.Value<string>() ?? DefaultWebhookUrl;

            actualRequest.Url = string.Format(decidedWebhookUrl, accountId);

            // When the connector returned an object, that whole object is passed on, not just the
            // url, so extra fields it holds reach RegisterWebhookClient.
            if (webhook == null)
            {
                return JObject.FromObject(new { url = actualRequest.Url });
            }

            return webhook;
        }

        /// <summary>
        /// Registers the webhook client.
        /// </summary>
        /// <param name="serviceReference">The service reference.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="webhook">The webhook.</param>
        private void RegisterWebhookClient(string serviceReference, string accountId, JObject webhook)
        {
            // A null webhook serialises as a JSON null, which is how Delete clears the account's
            // callback.
            var bodyObject = JObject.FromObject(new
            {
                webhook = webhook,
                adAccount = accountId
            });

            var response = _restService.CallApiAsJsonBody(string.Format(ConnectorRegisterClientUrl, serviceReference), bodyObject);
            // Only 204 No Content counts as success here; the caller is never told of a failure,
            // only the log records it.
            if (!response.IsSuccessful || response.StatusCode != HttpStatusCode.NoContent)
            {
                _logger.Error($"{response.StatusCode}\t{string.Format(ConnectorRegisterClientUrl, serviceReference)}\t{ serviceReference}\t{bodyObject}");
            }
        }
        #endregion Private Methods
    }
}
