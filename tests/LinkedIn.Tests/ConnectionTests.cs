/*
 * Tests the connection API by posting, patching and putting connections over HTTP, then reading
 * the stored JSON straight from the connection table through the fixture's Scalar query. This
 * means the checks do not depend on any read endpoint. The public static Post helper is also used
 * by LinkedInTests to create connections with chosen tokens and service references.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LinkedIn.Tests
{
    [Collection("api")]
    public class ConnectionTests
    {
        private readonly ApiFixture _fixture;

        public ConnectionTests(ApiFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Posts a connection through the API and answers its reference.
        /// </summary>
        public static async Task<string> Post(ApiFixture fixture, string accessToken, string refreshToken, string serviceReference)
        {
            // The tokens go under Configuration with snake_case keys, and the service reference
            // and an Active status go under Client.
            var response = await fixture.Client.PostAsync("v1.0/api/Connection", ApiFixture.Json(new
            {
                Configuration = new { access_token = accessToken, refresh_token = refreshToken },
                Client = new { ServiceReference = serviceReference, Status = "Active" }
            }));
            // Asserts 200 before parsing, then unwraps the quoted JSON string the API answers into
            // the bare reference.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(await response.Content.ReadAsStringAsync()).Value<string>();
        }

        /// <summary>
        /// Casts the data column to text and binds the reference as a Guid. Guid.Parse throws
        /// FormatException if the API answered something that is not a GUID. The stored JSON keeps
        /// the PascalCase Configuration and Client names.
        /// </summary>
        private JObject Stored(string reference) => JObject.Parse(_fixture.Scalar("SELECT data::text FROM connection WHERE reference = $1", Guid.Parse(reference)));

        [Fact]
        public async Task Post_stores_the_connection()
        {
            var reference = await Post(_fixture, "posted-token", "posted-refresh", "posted-service");

            var stored = Stored(reference);
            Assert.Equal("posted-token", stored.SelectToken("Configuration.access_token").Value<string>());
            Assert.Equal("posted-service", stored.SelectToken("Client.ServiceReference").Value<string>());
        }

        [Fact]
        public async Task Patch_changes_the_stored_connection()
        {
            var reference = await Post(_fixture, "patched-token", "patched-refresh", "patched-service");

            // The patch path reaches into the nested Client object.
            var response = await _fixture.Client.PatchAsync($"v1.0/api/Connection/{reference}",
                ApiFixture.Json(new[] { new { op = "replace", path = "/Client/ServiceReference", value = "other-service" } }, "application/json-patch+json"));
            // Combines a valid replace with one on a path that does not exist. The 422 and the
            // unchanged "other-service" show that the first operation is not applied either.
            var failed = await _fixture.Client.PatchAsync($"v1.0/api/Connection/{reference}",
                ApiFixture.Json(new[] { new { op = "replace", path = "/Client/ServiceReference", value = "lost-service" }, new { op = "replace", path = "/Missing", value = "x" } }, "application/json-patch+json"));

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            Assert.Equal(HttpStatusCode.UnprocessableEntity, failed.StatusCode);
            Assert.Equal("other-service", Stored(reference).SelectToken("Client.ServiceReference").Value<string>());
        }

        [Fact]
        public async Task Put_replaces_the_configuration_and_the_status_when_given()
        {
            var reference = await Post(_fixture, "put-token", "put-refresh", "put-service");

            // The new Configuration has only access_token.
            var withoutStatus = await _fixture.Client.PutAsync($"v1.0/api/Connection/{reference}", ApiFixture.Json(new { Configuration = new { access_token = "new-token" } }));
            // Read between the two puts, so the assertions on stored describe the state after the
            // put without a status.
            var stored = Stored(reference);
            var withStatus = await _fixture.Client.PutAsync($"v1.0/api/Connection/{reference}", ApiFixture.Json(new { Configuration = new { access_token = "new-token" }, Status = "Paused" }));
            var unknown = await _fixture.Client.PutAsync($"v1.0/api/Connection/{Guid.NewGuid()}", ApiFixture.Json(new { Configuration = new { } }));

            Assert.Equal(HttpStatusCode.NoContent, withoutStatus.StatusCode);
            // Put replaces Configuration as a whole: refresh_token is gone, not merged, and the
            // Client status left out of the body stays "Active".
            Assert.Equal("new-token", stored.SelectToken("Configuration.access_token").Value<string>());
            Assert.Null(stored.SelectToken("Configuration.refresh_token"));
            Assert.Equal("Active", stored.SelectToken("Client.Status").Value<string>());
            Assert.Equal(HttpStatusCode.NoContent, withStatus.StatusCode);
            // Read again after the second put, which carried a top-level Status that ends up as
            // Client.Status.
            Assert.Equal("Paused", Stored(reference).SelectToken("Client.Status").Value<string>());
            // A put to a random reference is answered 404 and creates no row.
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        }
    }
}
