/*
 * The fixture is shared by every test class in the "api" collection, and tests run one at a time.
 * The constructor first redirects Console into a buffer so the stub's request lines land in
 * Output. It then creates the database and loads the schema, writes the stub's data file and
 * starts the stub, and only then builds the program and its client. Dispose undoes this in
 * reverse, ending with the database being dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LinkedIn.Tests
{
    /// <summary>
    /// A database made from the schema, the LinkedIn and connector stand-in on a loopback port with
    /// data written here, and the program joined as Startup joins it, pointed at both.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        /// <summary>
        /// Any setting that contains "localhost:5100" is rewritten to this address, so the program
        /// calls the stub instead.
        /// </summary>
        public const string StubAddress = "127.0.0.1:5199";
        /// <summary>
        /// Each fixture uses its own database. A Guid in "N" format is 32 hex digits with no
        /// dashes, so the name stays a valid unquoted identifier.
        /// </summary>
        private readonly string _database = "linkedin_test_" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The LINKEDIN_TEST_DB environment variable can point the tests at another PostgreSQL
        /// server. Without it, a local server with fixed credentials is used.
        /// </summary>
        private readonly string _server = Environment.GetEnvironmentVariable("LINKEDIN_TEST_DB") ?? "Host=localhost;Username=linkedin;Password=linkedin";
        private readonly Microsoft.AspNetCore.Builder.WebApplication _stub;
        private readonly WebApplicationFactory<LinkedIn.Api.Program> _factory;
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console;
        /// <summary>The console's text so far, read under the lock that the writes through Console take.</summary>
        public string Output { get { lock (_console) return _output.ToString(); } }
        public string ConnectionString => $"{_server};Database={_database}";
        public HttpClient Client { get; }

        public ApiFixture()
        {
            // This is set before the stub starts, so the line it prints for each request is
            // captured.
            Console.SetOut(_console = TextWriter.Synchronized(_output));
            // The database does not exist yet, so the command runs through the postgres
            // maintenance database. CREATE DATABASE takes no parameters, which is why the name is
            // formatted into the SQL.
            Execute($"{_server};Database=postgres", $"CREATE DATABASE {_database}");
            // The whole schema script runs as a single command, and the file is read from the test
            // output folder.
            Execute(ConnectionString, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            var dataFile = Path.Combine(Path.GetTempPath(), _database + ".json");
            File.WriteAllText(dataFile, StubData().ToString());
            // The first argument is the data file and the rest go to the stub's host, which sets
            // its listening URL.
            _stub = LinkedIn.Stub.Program.Create(new[] { dataFile, "--urls", "http://" + StubAddress });
            // Startup is awaited, so the stub is already listening before the program can call it.
            _stub.StartAsync().GetAwaiter().GetResult();
            _factory = Factory();
            Client = _factory.CreateClient();
        }

        /// <summary>
        /// The program with the settings of appsettings.json, pointed at the test database and the
        /// stand-in, and the settings given here.
        /// </summary>
        public WebApplicationFactory<LinkedIn.Api.Program> Factory(params (string Key, string Value)[] settings)
        {
            return new WebApplicationFactory<LinkedIn.Api.Program>().WithWebHostBuilder(builder => builder.ConfigureAppConfiguration((context, config) =>
            {
                var overrides = config.Build().AsEnumerable().Where(s => s.Value?.Contains("localhost:5100") == true)
                    .ToDictionary(s => s.Key, s => s.Value.Replace("localhost:5100", StubAddress));
                overrides["Database:ConnectionString"] = ConnectionString;
                // Settings from a test are applied after the two rewrites above, so a test can
                // override them too, for example with ("Caching:Enabled", "true").
                foreach (var setting in settings) overrides[setting.Key] = setting.Value;
                // The in-memory source is added last, so its values win over every earlier source.
                config.AddInMemoryCollection(overrides);
            }));
        }

        /// <summary>
        /// The mediaType parameter lets a test send types such as application/json-patch+json with
        /// the same JSON serialisation.
        /// </summary>
        public static StringContent Json(object body, string mediaType = "application/json") => new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, mediaType);

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, and a query with no rows gives
        /// null.
        /// </summary>
        public string Scalar(string sql, params object[] values) => Execute(ConnectionString, sql, values)?.ToString();

        /// <summary>
        /// Accounts 601 (form 8001 with a lead of now, form 8002 with one of three days ago), 701 to 704
        /// for webhooks; the service "hook-service" has a webhook URL at the connector, "plain-service" none.
        /// </summary>
        private static JObject StubData()
        {
            // Milliseconds, because the stub compares submittedAt against submittedAtStart
            // multiplied by 1000.
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Each form has question 11 and consent 31, and its one lead answers "11" and accepts
            // "31". The stub's Lead therefore fills in the answer "Ann" and accepted true.
            JObject Form(int id, long submittedAt) => JObject.FromObject(new
            {
                id,
                name = $"Form {id}",
                questions = new object[] { new { id = 11, name = "firstName", question = "First name", typeSpecificQuestionDetails = new JObject { ["com.linkedin.ads.TextQuestionDetails"] = new JObject { ["maxResponseLength"] = 300 } } } },
                consents = new[] { new { consentId = 31, content = "I agree." } },
                hiddenFields = new[] { new { name = "Source", value = "linkedin" } },
                leads = new[] { new { id = $"lead-{id}", submittedAt, answers = new JObject { ["11"] = "Ann" }, consents = new JObject { ["31"] = true } } }
            });
            return JObject.FromObject(new
            {
                accessTokens = new[] { "valid-token" },
                refreshTokens = new[] { "valid-refresh" },
                webhookUrls = new JObject { ["hook-service"] = "http://localhost:5000/hook/{0}" },
                accounts = new object[] { new { id = 601, name = "Account 601", forms = new[] { Form(8001, now), Form(8002, now - 3 * 24 * 3600 * 1000L) } } }
                    .Concat(new[] { 701, 702, 703, 704 }.Select(id => new { id, name = $"Account {id}", forms = new JObject[0] }))
            });
        }

        private static object Execute(string connectionString, string sql, params object[] values)
        {
            using var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            // The parameters have no names, so the SQL refers to them as $1, $2 and so on in the
            // order given.
            foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value });
            return command.ExecuteScalar();
        }

        public void Dispose()
        {
            // The client and program are stopped first so they stop using the database, and then
            // the stub. ClearAllPools closes this process's idle pooled connections, and FORCE
            // ends any sessions still connected, so the drop can go ahead.
            Client.Dispose();
            _factory.Dispose();
            _stub.StopAsync().GetAwaiter().GetResult();
            NpgsqlConnection.ClearAllPools();
            Execute($"{_server};Database=postgres", $"DROP DATABASE {_database} WITH (FORCE)");
        }
    }

    /// <summary>
    /// Test classes marked [Collection("api")] share one ApiFixture, which is created before the
    /// first of them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
