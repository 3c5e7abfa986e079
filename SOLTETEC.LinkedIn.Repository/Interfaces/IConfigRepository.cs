/*
 * Lists configs, either all of them or by account and form, each optionally narrowed by an
 * orchestrator id string.
 */
using LinkedIn.BusinessObjects;
using Valribex.Api.Framework.Repository.Interfaces;
using System.Collections.Generic;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    public interface IConfigRepository
    {
        IList<Config> Get(string orchestratorIDs = "");
        IList<Config> Get(int accountId, int formId, string orchestratorIDs = "");
    }
}
