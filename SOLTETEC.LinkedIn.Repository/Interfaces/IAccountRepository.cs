/*
 * Reads accounts for an orchestrator, alone or by account id, and deletes an account;
 * AccountRepository implements these with stored procedures.
 */
using LinkedIn.BusinessObjects;
using Valribex.Api.Framework.Repository.Interfaces;
using System.Collections.Generic;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    public interface IAccountRepository
    {
        IList<Account> Get(int orchestratorId);
        Account Get(int orchestratorId, int accountId);
        bool Delete(int orchestratorId, int accountId);
    }
}
