/*
 * Carries a webhook registration request; data-annotation validation marks reference, URL and
 * status as required, while the application id is optional.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LinkedIn.BusinessObjects.Enumerators;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class WebhookRequest
    {
        public string ApplicationId { get; set; }
        [Required] public Guid ConnectionReference { get; set; }
        [Required] public string Url { get; set; }
        [Required] public WebhookStatus Status { get; set; }
    }
}
