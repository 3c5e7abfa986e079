using LinkedIn.BusinessObjects.Implementations;
using Newtonsoft.Json.Linq;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// This interface exposes methods for creating lead object.
    /// </summary>
    public interface ILeadFormatService
    {
        /// <summary>
        /// Gets or sets the configuration field mapping.
        /// </summary>
        /// <value>
        /// The configuration field mapping.
        /// </value>
        string ConfigFieldMapping { get; set; }

        /// <summary>
        /// Formats the specified lead response.
        /// </summary>
        /// <param name="leadResponse">The lead response.</param>
        /// <param name="appFormId">The application form identifier.</param>
        /// <param name="linkedInLogId">The linked in log identifier.</param>
        /// <param name="config">The config.</param>
        void Format(JObject leadResponse, string appFormId, int linkedInLogId, Config config);

    }
}
