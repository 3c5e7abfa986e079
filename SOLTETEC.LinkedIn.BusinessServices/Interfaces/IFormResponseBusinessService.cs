/*
 * Contract for fetching one form response by id, or a form's new responses, each returning a log
 * id.
 */
using LinkedIn.BusinessObjects;
using System;
using System.Collections.Generic;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    public interface IFormResponseBusinessService
    {
        FormResponse Get(Guid connectionReference, Form form, string formResponseId, out int linkedInLogId);
        IList<FormResponse> List(Guid connectionReference, Form form, out int linkedInLogId);
    }
}
