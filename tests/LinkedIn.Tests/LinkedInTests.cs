/*
 * Tests the calls the API makes to LinkedIn and to a connector service. It checks what the API
 * answers, the request lines the stubs write to the fixture's Output, and rows in the linkedin_log
 * and webhook_status tables. Each test posts a connection with token strings whose outcome the
 * assertions fix, such as a refresh or a refusal. Landing pages use distinct account ids, so the
 * Output and database checks of one test do not match another test's calls.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LinkedIn.Tests
{
    [Collection("api")]
    public class LinkedInTests
    {
        private readonly ApiFixture _fixture;

        public LinkedInTests(ApiFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Derives the client reference and form id from the account: 701 gives "webhook-701" and
        /// form 9701. No TargetReference is sent, and only the status code is answered.
        /// </summary>
        private async Task<HttpStatusCode> PostLandingPage(string connection, int accountId)
        {
            var response = await _fixture.Client.PostAsync("v1.0/api/Configuration/LandingPage", ApiFixture.Json(new
            {
                ConnectionReference = connection, ClientReference = $"webhook-{accountId}", Status = "Active",
                CaptureForm = new { FormId = 9000 + accountId, AccountId = accountId }
            }));
            return response.StatusCode;
        }

        /// <summary>
        /// Output builds up across every test that shares the fixture, so LastOrDefault takes the
        /// newest line that starts with the given method, path and status and contains the text. It
        /// answers null if there is none.
        /// </summary>
        private string StubLine(string start, string contains) => _fixture.Output.ToString().Split('\n').LastOrDefault(l => l.StartsWith(start) && l.Contains(contains));

        /// <summary>
        /// Binds the account id as a string. The tests expect null when the account has no row.
        /// </summary>
        private string WebhookStatus(int accountId) => _fixture.Scalar("SELECT status FROM webhook_status WHERE account_id = $1", accountId.ToString());

        [Fact]
        public async Task Test_lead_maps_the_form_of_the_newest_lead_or_answers_no_content()
        {
            var connection = await ConnectionTests.Post(_fixture, "valid-token", "valid-refresh", "plain-service");

            // Form 8001 on account 601 is answered 200 with the mapped form. Form 8002 is answered
            // 204.
            var response = await _fixture.Client.PostAsync($"v1.0/api/Connection/{connection}/TestLead", ApiFixture.Json(new { FormId = 8001, AccountId = 601 }));
            var old = await _fixture.Client.PostAsync($"v1.0/api/Connection/{connection}/TestLead", ApiFixture.Json(new { FormId = 8002, AccountId = 601 }));
            var expired = await ConnectionTests.Post(_fixture, "expired-token", "valid-refresh", "plain-service");
            // With an expired token, the answer for form 8002 is still 204 after the refresh, not
            // an error.
            var oldAfterRefresh = await _fixture.Client.PostAsync($"v1.0/api/Connection/{expired}/TestLead", ApiFixture.Json(new { FormId = 8002, AccountId = 601 }));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var form = JObject.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal("Form 8001", form.Value<string>("name"));
            var question = Assert.Single(form["questions"]);
            Assert.Equal(11, question.Value<int>("questionId"));
            Assert.Equal("First name", question.Value<string>("name"));
            // The details are read under a TextQuestionDetails key with maxResponseLength 300.
            Assert.Equal(300, question.SelectToken("typeSpecificQuestionDetails.TextQuestionDetails.maxResponseLength").Value<int>());
            Assert.Equal(31, Assert.Single(form["consents"]).Value<int>("consentId"));
            Assert.Equal("Source", Assert.Single(form["hiddenFields"]).Value<string>("name"));
            Assert.Equal(HttpStatusCode.NoContent, old.StatusCode);
            Assert.Equal(HttpStatusCode.NoContent, oldAfterRefresh.StatusCode);
        }

        [Fact]
        public async Task Accounts_and_forms_are_read_from_linkedin_and_logged()
        {
            var connection = await ConnectionTests.Post(_fixture, "valid-token", "valid-refresh", "plain-service");

            var accounts = JObject.Parse(await _fixture.Client.GetStringAsync($"v1.0/api/Connection/{connection}/Account"));
            var forms = JObject.Parse(await _fixture.Client.GetStringAsync($"v1.0/api/Connection/{connection}/Account/601/Form"));

            Assert.Contains(601, accounts["elements"].Select(a => a.Value<int>("id")));
            // The forms of account 601 are expected in order, 8001 then 8002.
            Assert.Equal(new[] { 8001, 8002 }, forms["elements"].Select(f => f.Value<int>("id")));
            // Scalar answers text, so the status is compared as "200". The LIKE pattern picks the
            // newest adForms call for sponsoredAccount:601.
            Assert.Equal("200", _fixture.Scalar("SELECT status_code FROM linkedin_log WHERE url LIKE $1 ORDER BY id DESC LIMIT 1", "%/v2/adForms?%sponsoredAccount:601"));
        }

        [Fact]
        public async Task A_refused_token_is_refreshed_through_the_connector_and_stored()
        {
            var connection = await ConnectionTests.Post(_fixture, "expired-token", "valid-refresh", "plain-service");

            // The expired token still yields the account list, so the refusal is recovered inside
            // this one request.
            var accounts = JObject.Parse(await _fixture.Client.GetStringAsync($"v1.0/api/Connection/{connection}/Account"));

            Assert.Contains(601, accounts["elements"].Select(a => a.Value<int>("id")));
            var stored = _fixture.Scalar("SELECT data->'Configuration'->>'access_token' FROM connection WHERE reference = $1", Guid.Parse(connection));
            // The new access token is written back to the connection row.
            Assert.NotEqual("expired-token", stored);
            // The stub line shows that the connector's token endpoint for plain-service received
            // the stored refresh token and answered 200.
            Assert.NotNull(StubLine("POST /connector/plain-service/token 200", "valid-refresh"));
            // Counts the logged adAccounts calls refused with 401. Like every Scalar result, the
            // count comes back as text.
            Assert.Equal("2", _fixture.Scalar("SELECT count(*) FROM linkedin_log WHERE url LIKE $1 AND status_code = 401", "%adAccounts%"));
        }

        [Fact]
        public async Task A_refused_refresh_answers_no_content()
        {
            var connection = await ConnectionTests.Post(_fixture, "expired-token", "refused-refresh", "plain-service");

            // When the refresh itself is refused, the account request is answered 204 instead of
            // an error status.
            var accounts = await _fixture.Client.GetAsync($"v1.0/api/Connection/{connection}/Account");

            Assert.Equal(HttpStatusCode.NoContent, accounts.StatusCode);
            Assert.NotNull(StubLine("POST /connector/plain-service/token 401", "refused-refresh"));
        }

        [Fact]
        public async Task Post_and_put_of_a_landing_page_register_the_lead_webhook()
        {
            var connection = await ConnectionTests.Post(_fixture, "valid-token", "valid-refresh", "hook-service");

            // hook-service is the connector whose webhook url the expected leadNotifications url
            // below is built on.
            Assert.Equal(HttpStatusCode.OK, await PostLandingPage(connection, 701));
            // Finds the new configuration's reference by listing client webhook-701 and taking the
            // first element.
            var reference = JArray.Parse(await _fixture.Client.GetStringAsync("v1.0/api/Configuration/webhook-701"))[0].Value<string>("configReference");
            // The put moves the capture form to account 702, so the put also has to register a
            // webhook, for that account.
            var put = await _fixture.Client.PutAsync($"v1.0/api/Configuration/{reference}/LandingPage", ApiFixture.Json(new { CaptureForm = new { FormId = 9702, AccountId = 702 } }));

            Assert.Equal(HttpStatusCode.NoContent, put.StatusCode);
            foreach (var account in new[] { 701, 702 })
            {
                // The closing quote after the account id keeps 701 from matching a longer id such
                // as 7010. Split(' ', 4)[3] takes the fourth field of "POST path status body",
                // which is the JSON body sent.
                var webhook = JObject.Parse(StubLine("POST /v2/leadNotifications 201", $"sponsoredAccount:{account}\"").Split(' ', 4)[3]);
                Assert.Equal("urn:li:developerApplication:1000", webhook.SelectToken("key.developerApplication").Value<string>());
                Assert.Equal($"http://localhost:5000/hook/{account}", webhook.Value<string>("url"));
                Assert.Equal("ACTIVE", webhook.Value<string>("status"));
                // The connector's client endpoint gets the account as a quoted adAccount value and
                // answers 204.
                Assert.NotNull(StubLine("POST /connector/hook-service/client 204", $"\"adAccount\":\"{account}\""));
                // A registered webhook leaves status "1" in webhook_status.
                Assert.Equal("1", WebhookStatus(account));
            }
        }

        [Fact]
        public async Task Without_a_connector_webhook_url_the_default_one_is_registered()
        {
            var connection = await ConnectionTests.Post(_fixture, "valid-token", "valid-refresh", "plain-service");

            Assert.Equal(HttpStatusCode.OK, await PostLandingPage(connection, 703));

            // With plain-service the url registered is the API's own LeadNotification/{account}
            // address.
            Assert.NotNull(StubLine("POST /v2/leadNotifications 201", "\"url\":\"http://localhost:5000/LeadNotification/703\""));
            Assert.Equal("1", WebhookStatus(703));
        }

        [Fact]
        public async Task An_account_whose_webhook_is_added_is_not_registered_again()
        {
            var connection = await ConnectionTests.Post(_fixture, "valid-token", "valid-refresh", "plain-service");
            // Seeds account 705 with status 4 through the database function before any landing
            // page exists.
            _fixture.Scalar("SELECT webhook_status_add_edit($1, $2)", "705", 4);

            Assert.Equal(HttpStatusCode.OK, await PostLandingPage(connection, 705));

            // No leadNotifications call for 705 is made, and the seeded 4 is not overwritten.
            Assert.Null(StubLine("POST /v2/leadNotifications", "sponsoredAccount:705"));
            Assert.Equal("4", WebhookStatus(705));
        }

        [Fact]
        public async Task A_webhook_of_an_unknown_connection_is_not_registered_with_the_set_token()
        {
            // Builds a separate client whose configuration sets WebhookApiService:AccessToken. The
            // random ConnectionReference below matches no connection.
            using var client = _fixture.Factory(("WebhookApiService:AccessToken", "valid-token")).CreateClient();

            var response = await client.PostAsync("v1.0/api/Configuration/LandingPage", ApiFixture.Json(new
            {
                ConnectionReference = Guid.NewGuid(), ClientReference = "webhook-706", Status = "Active", CaptureForm = new { FormId = 9706, AccountId = 706 }
            }));

            // The landing page is still stored with 200. Only the registration is skipped, and no
            // status row appears.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Null(StubLine("POST /v2/leadNotifications", "sponsoredAccount:706"));
            Assert.Null(WebhookStatus(706));
        }

        [Fact]
        public async Task A_refused_webhook_is_logged_and_its_status_not_stored()
        {
            var connection = await ConnectionTests.Post(_fixture, "refused-token", "refused-refresh", "plain-service");

            Assert.Equal(HttpStatusCode.OK, await PostLandingPage(connection, 704));

            // LinkedIn refuses the registration with 401. The post of the landing page still
            // succeeds, the error is logged through ErrorLogger, and no status is written.
            Assert.NotNull(StubLine("POST /v2/leadNotifications 401", "sponsoredAccount:704"));
            Assert.Contains("ErrorLogger Unauthorized", _fixture.Output.ToString());
            Assert.Null(WebhookStatus(704));
        }
    }
}
