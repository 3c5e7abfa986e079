/*
 * Tests the landing-page configuration API over the shared ApiFixture's HTTP client, and the
 * repository directly through a service scope. The Post helper creates a configuration and answers
 * the reference the API returns. Get reads that reference back as JSON, so each test checks that a
 * write can be seen by a later read. Each test uses its own client reference, so the lists and
 * duplicate checks in one test never meet rows from another test that shares the database.
 */
using System;
using System.Net;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LinkedIn.BusinessObjects;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Xunit;

namespace LinkedIn.Tests
{
    /// <summary>
    /// xUnit runs the test classes in the "api" collection one at a time rather than in parallel,
    /// and each one takes the same ApiFixture through its constructor.
    /// </summary>
    [Collection("api")]
    public class ConfigurationTests
    {
        private readonly ApiFixture _fixture;

        public ConfigurationTests(ApiFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Uses a fresh random ConnectionReference on each call, so two posts differ only in
        /// client, target and form id. The duplicate test depends on exactly those three values.
        /// </summary>
        private async Task<string> Post(string client, string target, int formId)
        {
            var response = await _fixture.Client.PostAsync("v1.0/api/Configuration/LandingPage", ApiFixture.Json(new
            {
                ConnectionReference = Guid.NewGuid(), ClientReference = client, TargetReference = target, Status = "Active",
                CaptureForm = new { FormId = formId, AccountId = 601, Name = "Form" }
            }));
            // The assertion comes before reading the body, so a refused post fails here and not in
            // the JSON parse below.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The body is a JSON string such as "\"3f2c…\"". JToken.Parse and Value<string>()
            // remove the quotes and leave the bare reference.
            return JToken.Parse(await response.Content.ReadAsStringAsync()).Value<string>();
        }

        /// <summary>
        /// GetStringAsync throws on any status other than success, so use this only for references
        /// known to exist. The refusal test calls GetAsync instead.
        /// </summary>
        private async Task<JObject> Get(string reference) => JObject.Parse(await _fixture.Client.GetStringAsync($"v1.0/api/Configuration/{reference}/LandingPage"));

        [Fact]
        public void Repository_stores_reads_refuses_a_duplicate_and_patches()
        {
            // Skips HTTP and resolves the repository from a fresh scope of the factory's services.
            // The scope is disposed at the end of the method.
            using var scope = _fixture.Factory().Services.CreateScope();
            var repository = scope.ServiceProvider.GetRequiredService<ILandingPageRepository>();
            var page = new LandingPage { ClientReference = "repository", TargetReference = "t", CaptureForm = { FormId = 1 } };

            // Post answers 1 for a stored row. The Get below reads page.ConfigReference, so it
            // relies on Post filling that property on the object it was given.
            Assert.Equal(1, repository.Post(page));
            Assert.Equal("repository", repository.Get(page.ConfigReference).ClientReference);
            // A second page with the same client, target and form id answers 255 instead of 1. The
            // test takes 255 as the repository's duplicate result.
            Assert.Equal(255, repository.Post(new LandingPage { ClientReference = "repository", TargetReference = "t", CaptureForm = { FormId = 1 } }));

            // Only LeadTestStatus changes before Patch. The read afterwards shows that Patch wrote
            // it and answered 1.
            page.LeadTestStatus = true;
            Assert.Equal(1, repository.Patch(page));
            Assert.True(repository.Get(page.ConfigReference).LeadTestStatus);
        }

        [Fact]
        public async Task Post_stores_the_configuration_that_get_reads()
        {
            var reference = await Post("post-client", "t1", 1);

            // The request used PascalCase names, but the response is read with camelCase keys such
            // as configReference and captureForm.formId.
            var page = await Get(reference);
            Assert.Equal(reference, page.Value<string>("configReference"));
            Assert.Equal("post-client", page.Value<string>("clientReference"));
            Assert.Equal(1, page.SelectToken("captureForm.formId").Value<int>());
        }

        [Fact]
        public async Task List_gives_the_client_configurations_narrowed_to_the_target()
        {
            var first = await Post("list-client", "t1", 1);
            var second = await Post("list-client", "t2", 1);

            var all = JArray.Parse(await _fixture.Client.GetStringAsync("v1.0/api/Configuration/list-client"));
            var narrowed = JArray.Parse(await _fixture.Client.GetStringAsync("v1.0/api/Configuration/list-client?targetReference=t2"));

            // Assert.Equal compares sequences in order, so the unfiltered list must return the two
            // configurations in the order they were posted.
            Assert.Equal(new[] { first, second }, all.Select(p => p.Value<string>("configReference")));
            // The targetReference query keeps only the t2 configuration, and Assert.Single fails
            // if zero or several come back.
            Assert.Equal(second, Assert.Single(narrowed).Value<string>("configReference"));
        }

        [Fact]
        public async Task Patch_changes_what_get_reads()
        {
            var reference = await Post("patch-client", "t1", 1);

            // A JSON Patch document sent as application/json-patch+json that replaces /Status with
            // "Paused".
            var response = await _fixture.Client.PatchAsync($"v1.0/api/Configuration/{reference}/LandingPage",
                ApiFixture.Json(new[] { new { op = "replace", path = "/Status", value = "Paused" } }, "application/json-patch+json"));
            // The first operation is valid but the second names a path that does not exist. This
            // request is answered 422, and the status stays "Paused" rather than "Active", so no
            // operation of a failed document takes effect.
            var failed = await _fixture.Client.PatchAsync($"v1.0/api/Configuration/{reference}/LandingPage",
                ApiFixture.Json(new[] { new { op = "replace", path = "/Status", value = "Active" }, new { op = "replace", path = "/Missing", value = "x" } }, "application/json-patch+json"));

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            Assert.Equal(HttpStatusCode.UnprocessableEntity, failed.StatusCode);
            Assert.Equal("Paused", (await Get(reference)).Value<string>("status"));
        }

        [Fact]
        public async Task Put_changes_what_get_reads()
        {
            var reference = await Post("put-client", "t1", 1);

            // The body leaves out Status. The read below still shows "Active", so Put keeps a
            // field the body does not name while it replaces LeadTestStatus and the form id.
            var response = await _fixture.Client.PutAsync($"v1.0/api/Configuration/{reference}/LandingPage",
                ApiFixture.Json(new { LeadTestStatus = true, CaptureForm = new { FormId = 2, AccountId = 601 } }));

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            var page = await Get(reference);
            Assert.True(page.Value<bool>("leadTestStatus"));
            Assert.Equal("Active", page.Value<string>("status"));
            Assert.Equal(2, page.SelectToken("captureForm.formId").Value<int>());
        }

        [Fact]
        public async Task Unknown_invalid_duplicate_and_empty_requests_are_refused()
        {
            // Stores refused-client/t1/form 1 first, so the next post with the same three values
            // counts as a duplicate even though it has no ConnectionReference.
            await Post("refused-client", "t1", 1);
            var duplicate = await _fixture.Client.PostAsync("v1.0/api/Configuration/LandingPage", ApiFixture.Json(new { ClientReference = "refused-client", TargetReference = "t1", CaptureForm = new { FormId = 1, AccountId = 601 } }));
            // An empty body sent with a JSON content type is answered 400.
            var empty = await _fixture.Client.PostAsync("v1.0/api/Configuration/LandingPage", new StringContent("", System.Text.Encoding.UTF8, "application/json"));

            // A well-formed but unknown GUID gets 404. A reference that is not a GUID at all gets
            // 422 instead.
            Assert.Equal(HttpStatusCode.NotFound, (await _fixture.Client.GetAsync($"v1.0/api/Configuration/{Guid.NewGuid()}/LandingPage")).StatusCode);
            Assert.Equal(HttpStatusCode.UnprocessableEntity, (await _fixture.Client.GetAsync("v1.0/api/Configuration/not-a-guid/LandingPage")).StatusCode);
            // A client that exists but has no configuration for the target answers 404 rather than
            // an empty list.
            Assert.Equal(HttpStatusCode.NotFound, (await _fixture.Client.GetAsync("v1.0/api/Configuration/refused-client?targetReference=none")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, duplicate.StatusCode);
            Assert.Equal("Duplicate Configuration.", await duplicate.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        }
    }
}
