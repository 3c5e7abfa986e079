/*
 * Turns one lead into an OrchInput and posts it to OrchestratorDataReceiverUrl wrapped as an Input
 * object, then logs the response. BuildPostData fills the Config and Settings entities, the
 * consent data, optional categories and the data entities. The provisioner comes from a hidden
 * field, or else from a job config that is fetched through JobConfigApiUrl and cached by job key.
 * BuildConsentData runs before BuildCategories, and both strip ConsentReplacePattern from consent
 * names on the shared FormResponse in place, so the categories see names that may already be
 * stripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valribex.ApiCacheManager.Interfaces;
using Valribex.Processing.BusinessObjects.Base.Standard.Extension;
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;
using LinkedIn.BusinessObjects.Implementations;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Implementations;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rensavio.Common.UniqueIdGenerator.Standard;
using RestSharp;
using RestSharp.Serializers.Newtonsoft.Json;
 
namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class OrchestratorBusinessService : IOrchestratorBusinessService
    {
        private readonly ILogRepository _logRepository;
        private readonly ICacheManager _cacheManager;
        private readonly IRestService _restService;
        public string ConsentDataTemplate { get; set; }
        public string CategoriesTemplate { get; set; }
        public string JobKey { get; set; }
        public string OrchestratorId { get; set; }
        public string IgnoreFields { get; set; }
        public string OrchestratorDataReceiverUrl { get; set; }

        public string JobConfigApiUrl { get; set; }

        public string ConsentReplacePattern { get; set; }
        public OrchestratorBusinessService(ILogRepository logRepository, ICacheManager cacheManager, IRestService restService)
        {
            _logRepository = logRepository;
            _cacheManager = cacheManager;
            _restService = restService;
        }
        /// <summary>
        /// A null response posts nothing; a null target is logged without a config reference.
        /// </summary>
        public void Process(FormResponse formResponse, FormTarget target, int linkedInLogId, Config config)
        {
            if (formResponse == null) return;
            var dataToPost = new OrchInput();
            BuildPostData(dataToPost, formResponse, target, config);

            // The anonymous wrapper makes the JSON body look like {"Input": {...}}, with the
            // OrchInput nested under Input.
            var data = new {Input = dataToPost};
            var restResponse = PostToOrchestratorDataReceiver(data);
            // RestSharp's Execute reports transport and HTTP failures in the response instead of
            // throwing, so this log call also runs for posts that failed.
            _logRepository.DataRecieverLog(restResponse, dataToPost, linkedInLogId, target?.ConfigReference);
        }

        private List<string> GetIgnoreFields()
        {
            // IgnoreFields is a pipe-separated list, e.g. "email|phone" ignores both, compared
            // case-insensitively.
            return string.IsNullOrWhiteSpace(IgnoreFields) ? new List<string>() : IgnoreFields.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Fills dataToPost in place, so the order of the Add calls below is the order the entities
        /// appear in the posted lists.
        /// </summary>
        private void BuildPostData(OrchInput dataToPost, FormResponse data, FormTarget target, Config config)
        {
            var ignoreFields = GetIgnoreFields();
            // Target references win over the configured defaults.
            var jobKey = target?.ClientReference ?? JobKey;
            var orchestratorId = target?.TargetReference ?? OrchestratorId;

            // A new GUID in "D" form, hyphenated with 36 characters, is made on every call, so
            // posting the same lead twice sends two different TransactionIDs.
            dataToPost.Config.Add(CreateEntity("TransactionID", Guid.NewGuid().ToString("D")));
            dataToPost.Config.Add(CreateEntity("ProvenanceID", UniqueIdGenerator.GenerateUniqueId()));
            dataToPost.Config.Add(CreateEntity("JobKey", jobKey));
            dataToPost.Settings.Add(CreateEntity("OrchId", orchestratorId));
            //Provisioner
            var provisioner = data.HiddenFields.Where(x => x.Name.ToLower().Contains("provisioner")).FirstOrDefault()?.Value;
            // The first hidden field whose name contains "provisioner" in any case supplies the
            // value. For example, a hidden "LeadProvisioner" of "North" skips the lookup, while a
            // blank value falls back to the job config.
            if (string.IsNullOrWhiteSpace(provisioner))
            {
                provisioner = GetProvisionerFromCache(jobKey);
            }
            dataToPost.Settings.Add(CreateEntity("Provisioner", provisioner));
            // When ConsentDataTemplate is set, this call renames the consents, so
            // ConsentReplacePattern must be set as well or Replace throws.
            dataToPost.ConsentData = BuildConsentData(data, ConsentDataTemplate);
            if (!string.IsNullOrWhiteSpace(CategoriesTemplate))
            {
                // The template is parsed again for every lead, so the Channels values written by
                // BuildCategories never carry over from one lead to the next.
                dataToPost.Categories = BuildCategories(data, JArray.Parse(CategoriesTemplate));
            }
            // Answers and hidden fields go first, so the fixed LinkedIn fields follow them in the
            // output.
            dataToPost.Data.AddRange(data.Answers.Where(x => !ignoreFields.Contains(x.Name, StringComparer.OrdinalIgnoreCase)));
            dataToPost.Data.AddRange(data.HiddenFields.Where(x => !ignoreFields.Contains(x.Name, StringComparer.OrdinalIgnoreCase)));
            // These fixed entities are always added, because the ignore list filters only the
            // answers and the hidden fields.
            dataToPost.Data.AddRange(new []
        {
            CreateEntity("Source", "LinkedIn"),
            CreateEntity("sub_id", data.Id),
            CreateEntity("sub_source", data.Name),
            CreateEntity("li_id", data.FormResponseId),
            CreateEntity("li_account", data.Account),
            CreateEntity("li_creative", data.Creative),
            CreateEntity("li_campaign", data.Campaign),
            CreateEntity("li_leadtype", data.LeadType)
        });
            // The full JSON is attached only for polled forms; webhook forms skip it.
            if (config != null && !config.FormSchedule.HasWebhook)
                dataToPost.Data.Add(CreateEntity("linkedin_fulljson", JsonConvert.SerializeObject(data.FullJson)));
        }

        private Entity CreateEntity(string name, string value)
        {
            return new Entity { Name = name, Value = value };
        }
        /// <summary>
        /// With no template, every consent name starts unselected; with one, the pipe-separated
        /// template entries are the candidates.
        /// </summary>
        private JObject BuildConsentData(FormResponse data, string consentDataTemplate)
        {
            var selected = new List<string>();
            // Example: with template "Email|SMS|Phone", a ConsentReplacePattern of "consent_", and
            // one consent "consent_Email" with value "True", the name becomes "Email". The result
            // is Selected [Email] and UnSelected [SMS, Phone].
            var unSelected = string.IsNullOrWhiteSpace(consentDataTemplate)
                            ? data.Consents.Select(x => x.Name).ToList()
                            : consentDataTemplate.Split(new[] { '|' }).ToList();

            foreach (var consent in data.Consents)
            {
                if (!string.IsNullOrWhiteSpace(consentDataTemplate))
                    consent.Name = consent.Name.Replace(ConsentReplacePattern, "").Trim();

                // Matching is by substring, so one consent may select several template entries.
                selected.AddRange(unSelected.Where(v => consent.Value.Equals("True", StringComparison.InvariantCultureIgnoreCase) && v.Contains(consent.Name)));

                // Selected entries leave the unselected list so each appears in one list only.
                unSelected.RemoveAll(v => selected.Contains(v));
            }
            // The result serializes as {"Selected":[...],"UnSelected":[...]}, and unmatched
            // template entries stay in UnSelected.
            return JObject.FromObject(new { Selected = selected, UnSelected = unSelected });
        }

        /// <summary>
        /// Walks the category tree recursively, writing each matching consent's lowercased value
        /// into Channels; every category needs Channels and Categories tokens or this throws.
        /// </summary>
        private JArray BuildCategories(FormResponse data, JArray categories)
        {
            foreach (var category in categories)
            {
                // The cast requires Channels to be a JSON object whose property names are consent
                // names.
                var channels = (JObject)category.SelectToken("Channels");
                foreach (var cons in data.Consents)
                {
                    // The replacement repeats on every category, so ConsentReplacePattern must be
                    // non-empty here.
                    cons.Name = cons.Name.Replace(ConsentReplacePattern, "").Trim();
                    if (channels.Property(cons.Name) != null)
                    {
                        // Example: Channels {"Email": null} and consent Email with value "True"
                        // give {"Email": "true"}. A consent whose value is null writes null.
                        channels.Property(cons.Name).Value = cons.Value?.ToLower();
                    }
                }
                var subCategory = category.SelectToken("Categories");
                // An empty Categories array has no values, which ends the recursion at that
                // branch.
                if (subCategory.HasValues)
                {
                    BuildCategories(data, (JArray)subCategory);
                }
            }
            // The returned array is the same instance that was passed in, now changed in place.
            return categories;
        }

        private IRestResponse PostToOrchestratorDataReceiver(object data)
        {
            // A new client is created for every post, addressed at the receiver URL as it stands
            // at the time of the call.
            var client = new RestClient(OrchestratorDataReceiverUrl);
            var request = new RestRequest(Method.POST)
            {
                JsonSerializer = new NewtonsoftJsonSerializer(),
                RequestFormat = DataFormat.Json                 
            };
            request.AddJsonBody(data);
            return client.Execute(request);
        }

        private string GetProvisionerFromCache(string jobKey)
        {
            // With no job config URL, no lookup or caching happens and the provisioner is empty.
            if (string.IsNullOrWhiteSpace(JobConfigApiUrl))
            {
                return string.Empty;
            }
            // Example: job key "J1" gives the cache key "JobConfig_J1".
            var cacheKey = string.Format("{0}_{1}", "JobConfig", jobKey);
            var jobConfig = _cacheManager.Get<JobConfig>(cacheKey);
            if (jobConfig == null)
            {
                // JobConfigApiUrl is a format template that takes the job key as {0}.
                jobConfig = _restService.CallApi<JobConfig>(string.Format(JobConfigApiUrl, jobKey));
                if (jobConfig != null)
                {
                    // Only non-null configs are cached, so a failed lookup is tried again on the
                    // next post for the same job key.
                    _cacheManager.Create(cacheKey, jobConfig, new DateTime());
                }
            }
            // The provisioner is the job config's "CompanyName" value, or empty when none is
            // found.
            return jobConfig?.JobKeyConfig.GetValueBasedOnName("CompanyName") ?? string.Empty;
        }
    }
}
