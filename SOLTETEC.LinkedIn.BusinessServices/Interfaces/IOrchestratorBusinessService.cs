using LinkedIn.BusinessObjects.Implementations;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// This interface exposes methods to process and send form responses to various services.
    /// </summary>
    public interface IOrchestratorBusinessService
    {
        /// <summary>
        /// Gets or sets the consent data template.
        /// </summary>
        /// <value>
        /// The consent data template.
        /// </value>
        string ConsentDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the categories template.
        /// </summary>
        /// <value>
        /// The categories template.
        /// </value>
        string CategoriesTemplate { get; set; }

        /// <summary>
        /// Gets or sets the job key.
        /// </summary>
        /// <value>
        /// The job key.
        /// </value>
        string JobKey { get; set; }

        /// <summary>
        /// Gets or sets the orchestrator identifier.
        /// </summary>
        /// <value>
        /// The orchestrator identifier.
        /// </value>
        string OrchestratorId { get; set; }

        /// <summary>
        /// Gets or sets the ignore fields.
        /// </summary>
        /// <value>
        /// The ignore fields.
        /// </value>
        string IgnoreFields { get; set; }

        /// <summary>
        /// Gets or sets the orchestrator data receiver URL.
        /// </summary>
        /// <value>
        /// The orchestrator data receiver URL.
        /// </value>
        string OrchestratorDataReceiverUrl { get; set; }

        /// <summary>
        /// Gets or sets the consent replace pattern.
        /// </summary>
        /// <value>
        /// The consent replace pattern.
        /// </value>
        string ConsentReplacePattern { get; set; }

        /// <summary>
        /// Processes the specified form response.
        /// </summary>
        /// <param name="formResponse">The form response.</param>
        /// <param name="target">The target.</param>
        /// <param name="linkedInLogId">The linked in log identifier.</param>
        /// <param name="config">The config.</param>
        void Process(FormResponse formResponse, FormTarget target, int linkedInLogId, Config config);
    }
}
