// Stand-in for the two outside servers the API calls: LinkedIn's marketing API (ad accounts, lead
// forms, lead search, lead webhooks) and the connector service (webhook URL, client registration,
// token refresh). Its state comes from the JSON data file named as the first argument; every answer is
// computed from that state and the request, and each request is printed on one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace LinkedIn.Stub
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// args[0] is the data file; the rest are the host's own arguments, such as --urls.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var data = JObject.Parse(File.ReadAllText(args[0]));
            var accessTokens = new HashSet<string>(data["accessTokens"].Values<string>());
            var refreshTokens = new HashSet<string>(data["refreshTokens"].Values<string>());
            var webhooks = new HashSet<string>();
            var clients = new Dictionary<string, JToken>();
            var app = WebApplication.CreateBuilder(args.Skip(1).ToArray()).Build();

            app.Use(async (context, next) =>
            {
                context.Request.EnableBuffering();
                var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                context.Request.Body.Position = 0;
                // In this stub tokens never expire or get revoked. Every token from the data file
                // or from a refresh stays valid while the process runs, whereas LinkedIn access
                // tokens expire after a fixed lifetime.
                var authorized = accessTokens.Contains(context.Request.Headers.Authorization.ToString().Replace("Bearer ", string.Empty));
                if (context.Request.Path.StartsWithSegments("/v2") && !authorized)
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                else
                    await next();
                Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} {context.Response.StatusCode} {body}");
            });

            JArray Accounts() => (JArray)data["accounts"];
            JToken Account(string urn) => Accounts().FirstOrDefault(a => $"urn:li:sponsoredAccount:{a["id"]}" == urn);
            JObject FormDefinition(JToken form) => new JObject(((JObject)form).Properties().Where(p => p.Name != "leads"));

            app.MapGet("/v2/adAccounts", () => Results.Text(new JObject(new JProperty("elements",
                new JArray(Accounts().Select(a => new JObject { ["id"] = a["id"], ["name"] = a["name"] })))).ToString(), "application/json"));

            app.MapGet("/v2/adForms", (string account) => Results.Text(new JObject(new JProperty("elements",
                new JArray(Account(account)?["forms"]?.Select(FormDefinition) ?? Enumerable.Empty<JObject>()))).ToString(), "application/json"));

            // The leads of the account's form submitted at or after submittedAtStart (seconds), newest first.
            app.MapGet("/v2/adFormResponses", (string account, string form, double submittedAtStart) =>
            {
                var formDefinition = Account(account)?["forms"]?.FirstOrDefault(f => $"urn:li:adForm:{f["id"]}" == form);
                var leads = formDefinition?["leads"]?.Where(l => l.Value<long>("submittedAt") >= submittedAtStart * 1000)
                    .OrderByDescending(l => l.Value<long>("submittedAt")).Select(l => Lead(formDefinition, l));
                return Results.Text(new JObject(new JProperty("elements", new JArray(leads ?? Enumerable.Empty<JObject>()))).ToString(), "application/json");
            });

            app.MapPost("/v2/leadNotifications", async (HttpRequest request) =>
            {
                var webhook = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var key = $"{webhook.SelectToken("key.sponsoredAccount")} {webhook.SelectToken("key.developerApplication")}";
                if (webhook.Value<string>("url") == null || webhook["key"] == null) return Results.BadRequest();
                return webhooks.Add(key) ? Results.StatusCode(StatusCodes.Status201Created) : Results.Conflict();
            });

            app.MapGet("/connector/{service}/webhook", (string service) => data["webhookUrls"]?[service] is JToken url
                ? Results.Text(new JObject { ["url"] = url }.ToString(), "application/json")
                : Results.NotFound());

            app.MapPost("/connector/{service}/client", async (string service, HttpRequest request) =>
            {
                clients[service] = JToken.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                return Results.NoContent();
            });

            app.MapPost("/connector/{service}/token", async (HttpRequest request) =>
            {
                var configuration = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                if (!refreshTokens.Contains(configuration.Value<string>("refresh_token"))) return Results.Unauthorized();
                var accessToken = Guid.NewGuid().ToString("N");
                accessTokens.Add(accessToken);
                configuration["access_token"] = accessToken;
                return Results.Text(configuration.ToString(), "application/json");
            });

            return app;
        }

        /// <summary>
        /// One lead in the shape of a lead search element, with its form's definition under "form~".
        /// </summary>
        private static JObject Lead(JToken form, JToken lead)
        {
            var formId = form["id"];
            return new JObject
            {
                ["id"] = lead["id"],
                ["submittedAt"] = lead["submittedAt"],
                ["formResponse"] = new JObject
                {
                    ["submittedAt"] = lead["submittedAt"],
                    ["answers"] = new JArray(form["questions"].Select(q => new JObject
                    {
                        ["question"] = $"urn:li:adFormQuestion:(urn:li:adForm:{formId},{q["id"]})",
                        ["answerDetails"] = new JObject { ["com.linkedin.ads.TextQuestionAnswer"] = new JObject { ["answer"] = lead["answers"]?[q.Value<string>("id")] } },
                        ["question~"] = new JObject { ["name"] = q["name"], ["question"] = q["question"], ["typeSpecificQuestionDetails"] = q["typeSpecificQuestionDetails"] }
                    })),
                    ["consentResponses"] = new JArray(form["consents"]?.Select(c => new JObject
                    {
                        ["consent"] = $"urn:li:adFormQuestionConsent:(urn:li:adForm:{formId},{c["consentId"]})",
                        ["accepted"] = lead["consents"]?[c.Value<string>("consentId")] ?? false
                    }) ?? Enumerable.Empty<JObject>())
                },
                ["form~"] = new JObject { ["form"] = new JObject { ["name"] = form["name"], ["hiddenFields"] = form["hiddenFields"] ?? new JArray(), ["consents"] = form["consents"] ?? new JArray() } }
            };
        }
    }
}
