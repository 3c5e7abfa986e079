/*
 * Reads and deletes accounts through stored procedures, using the procedure names and connection
 * string set on the properties before use. Each method creates a DataManager for one procedure,
 * adds the orchestrator id and, where needed, an account id, runs it, and then reads its results.
 * The two reads pass the procedure's return value and its @Response text to the RepositoryBase
 * helpers, which build the result. Delete decides success from the return value alone.
 */
using LinkedIn.BusinessObjects;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Api.Framework.Repository.Implementations;
using Valribex.Utilities.DataAccess.Core;
using System.Collections.Generic;
using System.Data;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    public class AccountRepository : RepositoryBase<Account>, IAccountRepository
    {
        public string ConnectionString { get; set; }
        public string SpNameAccountList { get; set; }
        public string SpNameAccountGet { get; set; }
        public string SpNameAccountDelete { get; set; }
        
        public IList<Account> Get(int orchestratorId)
        {
            IList<Account> accounts;

            using (DataManager dm = new DataManager(SpNameAccountList, ConnectionString))
            {
                dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                dm.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);

                dm.ExecuteNonQuery();

                // The return value and @Response are read only after ExecuteNonQuery, because
                // output values exist only once the procedure has run. ProcessDatabaseResponseList
                // takes both and produces the list returned below.
                int result = dm.ReturnValue;
                string response = dm.data<string>("@Response");

                accounts = ProcessDatabaseResponseList(result, response);
            }

            return accounts;
        }
        
        public Account Get(int orchestratorId, int accountId)
        {
            Account account;

            using (DataManager dm = new DataManager(SpNameAccountGet, ConnectionString))
            {
                dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                dm.Add("@AccountID", SqlDbType.Int, ParameterDirection.Input, accountId);
                dm.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);
                dm.ExecuteNonQuery();

                int result = dm.ReturnValue;
                string response = dm.data<string>("@Response");

                account = ProcessDatabaseResponseSingle(result, response);
            }

            return account;
        }

        public bool Delete(int orchestratorId, int accountId)
        {
            bool deleted;

            using (DataManager dm = new DataManager(SpNameAccountDelete, ConnectionString))
            {
                dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                dm.Add("@LinkedInAccountID", SqlDbType.Int, ParameterDirection.Input, accountId);

                dm.ExecuteNonQuery();

                // Any non-zero return value counts as deleted, so 1 gives true and only 0 gives
                // false. No @Response parameter is used here.
                deleted = dm.ReturnValue != 0;
            }

            return deleted;
        }
    }
}
