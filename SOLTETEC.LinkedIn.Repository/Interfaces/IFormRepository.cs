/*
 * Reads forms by orchestrator and account, deletes by orchestrator and form id, saves a form from
 * XML, and records a form's last record time.
 */
using LinkedIn.BusinessObjects;
using Valribex.Api.Framework.Repository.Interfaces;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    public interface IFormRepository
    {
        Form Get(int orchestratorId, int accountId, int formId);
        IEnumerable<Form> Get(int orchestratorId, int accountId);
        bool Delete(int orchestratorId, int formId);
        bool LastRecordTimeAddEdit(Form form);
        Form AddEdit(XElement data);
    }
}
