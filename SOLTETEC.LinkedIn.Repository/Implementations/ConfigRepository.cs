/*
 * Lists configs through two stored procedures: one for all configs and one narrowed to an account
 * and a form. Both send an optional orchestrator id filter and read back a return code and an
 * @Response text. ProcessDatabaseResponseList from RepositoryBase turns these into the list. The
 * connection string and procedure names come from properties that must be set before either call.
 */
using LinkedIn.BusinessObjects;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Api.Framework.Repository.Implementations;
using Valribex.Utilities.DataAccess.Core;
using System.Collections.Generic;
using System.Data;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    public class ConfigRepository : RepositoryBase<Config>, IConfigRepository
    {
        public string ConnectionString { get; set; }
        public string SpNameConfigList { get; set; }
        public string SpNameConfigListByAccountAndForm { get; set; }

        public IList<Config> Get(string orchestratorIDs = "")
        {
            IList<Config> configs;

            using (DataManager dm = new DataManager(SpNameConfigList, ConnectionString))
            {
                dm.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);
                // A null, empty or whitespace-only filter is sent as SQL null rather than as text,
                // so "" and "  " both reach the procedure as null. Any other string is passed
                // unchanged.
                dm.Add("@OrchestratorIDs", SqlDbType.VarChar, 500, ParameterDirection.Input, string.IsNullOrWhiteSpace(orchestratorIDs) ? null : orchestratorIDs);
                // As in the other repositories, the result code is the procedure's return value.
                dm.ExecuteNonQuery();
                int result = dm.ReturnValue;
                string response = dm.data<string>("@Response");

                configs = ProcessDatabaseResponseList(result, response);
            }

            return configs;

        }

        public IList<Config> Get(int accountId, int formId, string orchestratorIDs = "")
        {
            IList<Config> configs;

            using (DataManager dm = new DataManager(SpNameConfigListByAccountAndForm, ConnectionString))
            {
                dm.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);
                dm.Add("@AccountID", SqlDbType.Int, ParameterDirection.Input, accountId);
                dm.Add("@FormID", SqlDbType.Int, ParameterDirection.Input, formId);
                // This uses the same blank-to-null rule as the other Get, so both procedures see a
                // missing filter in the same way.
                dm.Add("@OrchestratorIDs", SqlDbType.VarChar, 500, ParameterDirection.Input, string.IsNullOrWhiteSpace(orchestratorIDs) ? null : orchestratorIDs);
                dm.ExecuteNonQuery();
                int result = dm.ReturnValue;
                string response = dm.data<string>("@Response");

                configs = ProcessDatabaseResponseList(result, response);
            }

            return configs;

        }
    }
}
