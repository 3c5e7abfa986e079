/*
 * Each test builds its own client from the fixture's factory with configuration overrides that
 * turn on one feature: response caching, rate limiting, the Swagger document, or a database that
 * cannot be reached. It then checks the headers, status codes or text that feature produces.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace LinkedIn.Tests
{
    [Collection("api")]
    public class OptionsTests
    {
        private readonly ApiFixture _fixture;

        public OptionsTests(ApiFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Makes the client reference unique with a Guid and sends no connection or target.
        /// Trim('"') removes the JSON quotes instead of parsing the body.
        /// </summary>
        private async Task<string> PostLandingPage(HttpClient client)
        {
            var response = await client.PostAsync("v1.0/api/Configuration/LandingPage", ApiFixture.Json(new { ClientReference = "options-" + Guid.NewGuid(), CaptureForm = new { FormId = 1, AccountId = 601 } }));
            return (await response.Content.ReadAsStringAsync()).Trim('"');
        }

        [Fact]
        public async Task Cache_headers_answer_not_modified_for_the_kept_etag()
        {
            using var client = _fixture.Factory(("Caching:Enabled", "true")).CreateClient();
            var url = $"v1.0/api/Configuration/{await PostLandingPage(client)}/LandingPage";

            var first = await client.GetAsync(url);
            var second = new HttpRequestMessage(HttpMethod.Get, url);
            // Sends back the ETag of the first response as If-None-Match, so the server can answer
            // without a body.
            second.Headers.IfNoneMatch.Add(first.Headers.ETag);
            var revalidated = await client.SendAsync(second);

            Assert.Equal(HttpStatusCode.OK, first.StatusCode);
            // Caching is expected to set private, a max-age of 60 seconds and must-revalidate.
            Assert.True(first.Headers.CacheControl.Private);
            Assert.Equal(TimeSpan.FromSeconds(60), first.Headers.CacheControl.MaxAge);
            Assert.True(first.Headers.CacheControl.MustRevalidate);
            Assert.Equal(HttpStatusCode.NotModified, revalidated.StatusCode);
            Assert.Empty(await revalidated.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task A_call_past_the_rate_limit_rule_answers_too_many_requests()
        {
            // Lowers the limit of the first rate-limit rule to 1 for this client only, so the
            // second request is the first one over the limit.
            using var client = _fixture.Factory(("IpRateLimitOptions:Enabled", "true"), ("IpRateLimitOptions:Rules:0:Limit", "1")).CreateClient();

            var first = await client.GetAsync($"v1.0/api/Configuration/{Guid.NewGuid()}/LandingPage");
            var second = await client.GetAsync($"v1.0/api/Configuration/{Guid.NewGuid()}/LandingPage");

            // The first request passes the limiter and gets the usual 404 for an unknown GUID. The
            // second, to a different GUID, is answered 429.
            Assert.Equal(HttpStatusCode.NotFound, first.StatusCode);
            Assert.Equal(HttpStatusCode.TooManyRequests, second.StatusCode);
        }

        [Fact]
        public async Task Swagger_document_names_the_routes_of_the_controllers()
        {
            using var client = _fixture.Factory(("Swagger:Enabled", "true")).CreateClient();

            var document = await client.GetStringAsync("swagger/v1/swagger.json");

            // The document lists the routes with their template parameter names, configReference
            // and connectionReference.
            Assert.Contains("/api/Configuration/{configReference}/LandingPage", document);
            Assert.Contains("/api/Connection/{connectionReference}/TestLead", document);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("swagger/index.html")).StatusCode);
        }

        [Fact]
        public async Task An_unhandled_error_answers_the_plain_500_text_and_is_logged()
        {
            // Points the database at port 1 with a 2-second connection timeout, so the first query
            // fails quickly.
            using var client = _fixture.Factory(("Database:ConnectionString", "Host=localhost;Port=1;Database=none;Username=none;Timeout=2")).CreateClient();

            var response = await client.GetAsync($"v1.0/api/Configuration/{Guid.NewGuid()}/LandingPage");

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            // The client gets only this fixed text. The connection failure itself shows up in
            // Output, logged at ERROR by ErrorLogger.
            Assert.Equal("An unexpected fault happened. Try again later.", await response.Content.ReadAsStringAsync());
            Assert.Contains("ERROR ErrorLogger Failed to connect", _fixture.Output.ToString());
        }
    }
}
