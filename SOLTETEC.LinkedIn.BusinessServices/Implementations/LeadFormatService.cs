/*
 * Turns a LinkedIn lead response into FormResponse objects and passes each one to the orchestrator
 * for processing. When ConfigFieldMapping is blank, it looks up the form's targets in the config
 * repository and builds and processes one FormResponse per target. When a mapping is set, it
 * builds a single FormResponse from that mapping instead and processes it once against an empty
 * FormTarget.
 */
using System.Collections.Generic;
using LinkedIn.BusinessObjects.Implementations;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Implementations;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
 
namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class LeadFormatService : ILeadFormatService
    {
        private readonly IOrchestratorBusinessService _orchestratorBusinessService;
        private readonly IConfigRepository _configRepository;
        /// <summary>
        /// Optional JSON field mapping. When it is null, empty or whitespace, Format falls back to
        /// the targets stored for the form.
        /// </summary>
        public string ConfigFieldMapping { get; set; }
        public LeadFormatService(IOrchestratorBusinessService orchestratorBusinessService, IConfigRepository configRepository)
        {
            _orchestratorBusinessService = orchestratorBusinessService;
            _configRepository = configRepository;
        }
        public void Format(JObject leadResponse, string appFormId, int linkedInLogId, Config config)
        {
            if (string.IsNullOrWhiteSpace(ConfigFieldMapping))
            {
                var targets = GetFormTarget(appFormId);
                // An empty target list means nothing is sent to the orchestrator for this lead.
                foreach (var target in targets )
                {
                    var formResponse = new FormResponse { Id = appFormId };
                    formResponse.BuildData(leadResponse, target);
                    _orchestratorBusinessService.Process(formResponse, target, linkedInLogId, config);
                }
            }
            else
            {
                // The mapping must deserialize as a nested string dictionary (outer key to inner
                // key-to-value map). Malformed JSON throws here, before anything is processed.
                var mappyfields = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(ConfigFieldMapping);
                var formResponse = new FormResponse { Id = appFormId };
                formResponse.GetObjectFromJson(leadResponse, mappyfields);
                // No stored target applies on this path, so a fresh FormTarget is passed.
                _orchestratorBusinessService.Process(formResponse, new FormTarget(), linkedInLogId, config);
            }
        }
        
        private IList<FormTarget> GetFormTarget(string formId)
        {
            return _configRepository.GetFormTarget(formId);
        }
    }
}
