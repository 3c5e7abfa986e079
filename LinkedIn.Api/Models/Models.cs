using System;
using LinkedIn.BusinessObjects.Enumerators;
using LinkedIn.BusinessObjects.Implementations;
using Newtonsoft.Json.Linq;

namespace LinkedIn.Api.Models
{
    /// <summary>
    /// A landing page configuration as a client sends and reads it.
    /// </summary>
    public class LandingPageDto
    {
        public Guid ConfigReference { get; set; }
        public Guid ConnectionReference { get; set; }
        public string ClientReference { get; set; }
        public string TargetReference { get; set; }
        public DateTime LastModifiedOn { get; set; }
        public ConfigStatus Status { get; set; }
        public bool LeadTestStatus { get; set; }
        public Form CaptureForm { get; set; }
    }

    /// <summary>
    /// One item of the configuration list.
    /// </summary>
    public class LandingPageGetDto : LandingPageDto
    {
    }

    /// <summary>
    /// What Put and Patch change of a landing page configuration.
    /// </summary>
    public class LandingPagePatchDto
    {
        public Guid ConnectionReference { get; set; }
        public ConfigStatus Status { get; set; }
        public bool LeadTestStatus { get; set; }
        public Form CaptureForm { get; set; }
    }

    public class ConnectionDto
    {
        public JObject Configuration { get; set; }
        public Client Client { get; set; }
    }

    public class ConnectionPutDto
    {
        public JObject Configuration { get; set; }
        public ConfigStatus Status { get; set; }
    }
}

namespace LinkedIn.Api.Model
{
    /// <summary>
    /// The form and account whose newest lead is read.
    /// </summary>
    public class TestLeadDto
    {
        public int FormId { get; set; }
        public int AccountId { get; set; }
    }
}
