/*
 * Describes a landing page configuration: Guid references to its config and connection, client and
 * target references, status, modification time, a lead test flag and a capture form;
 * LandingPagePatch carries only a status and a form.
 */
using LinkedIn.BusinessObjects.Enumerators;
using LinkedIn.BusinessObjects.Implementations;
using System;

namespace LinkedIn.BusinessObjects
{
    public class LandingPage
    {
        public Guid ConfigReference { get; set; }

        public Guid ConnectionReference { get; set; }

        public string ClientReference { get; set; }

        public string TargetReference { get; set; }

        public DateTime LastModifiedOn { get; set; }

        public ConfigStatus Status { get; set; }

        public bool LeadTestStatus { get; set; }

        /// <summary>
        /// Starts as an empty Form with empty lists, so it is non-null unless reassigned.
        /// </summary>
        public Implementations.Form CaptureForm { get; set; } = new Implementations.Form();
    }

    public class LandingPagePatch
    {
        public ConfigStatus Status { get; set; }

        /// <summary>
        /// Form resolves to Implementations.Form through the using directive.
        /// </summary>
        public Form CaptureForm { get; set; }
    }
}
