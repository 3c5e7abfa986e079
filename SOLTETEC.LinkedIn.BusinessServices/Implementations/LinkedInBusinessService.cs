/*
 * Runs one polling pass. It loads the configurations for ConfigOrchestratorIDs, lists the new
 * responses of every form of every account, and hands each batch with its log id to the
 * orchestrator service. Returns false only when no configuration is found, otherwise true.
 */
using LinkedIn.BusinessObjects;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class LinkedInBusinessService : ILinkedInBusinessService
    {
        /// <summary>
        /// Passed unchanged to the config repository. The empty default applies when nothing sets
        /// it.
        /// </summary>
        public string ConfigOrchestratorIDs { get; set; } = "";
        private readonly IConfigRepository _configRepository;
        private readonly IOrchestratorBusinessService _orchestratorBusinessService;
        private readonly IFormResponseBusinessService _formResponseBusinessService;


        public LinkedInBusinessService(IConfigRepository configRepository, IOrchestratorBusinessService orchestratorBusinessService, IFormResponseBusinessService formResponseBusinessService)
        {
            _configRepository = configRepository;
            _orchestratorBusinessService = orchestratorBusinessService;
            _formResponseBusinessService = formResponseBusinessService;
        }

        public bool Process()
        {
            var configs = _configRepository.Get(ConfigOrchestratorIDs);
            if (configs == null || !configs.Any())
            {
                // No Configurations Found.
                return false;
            }
            // Forms are processed one after another, and each gets its own List call and its own
            // log id.
            foreach (var config in configs)
            {
                foreach (var account in config.Accounts)
                {
                    foreach (var form in account.Forms)
                    {
                        // List returns null when the connection or api cannot be resolved or the
                        // call fails. That null, with a log id of 0 or of the logged failure, is
                        // still passed to the orchestrator.
                        var formResponses = _formResponseBusinessService.List(config.ConnectionReference, form, out var linkedInLogId);
                        _orchestratorBusinessService.Process(formResponses, linkedInLogId);
                    }
                }
            }
            return true;
        }
    }
}
