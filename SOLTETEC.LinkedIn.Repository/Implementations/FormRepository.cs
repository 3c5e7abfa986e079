/*
 * Stores and reads forms through stored procedures named by the properties and run against
 * ConnectionString. Reads take the orchestrator and account ids, plus a form id for a single form.
 * Like AddEdit, they pass the procedure's return value and @Response text to the RepositoryBase
 * helpers that build the result. Delete and LastRecordTimeAddEdit read only the return value and
 * turn it into a bool, but by different rules.
 */
using LinkedIn.BusinessObjects;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Api.Framework.Repository.Implementations;
using Valribex.Utilities.DataAccess.Core;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    public class FormRepository : RepositoryBase<Form>, IFormRepository
    {
        public string ConnectionString { get; set; }
        public string SpNameFormAddEdit { get; set; }
        public string SpNameFormGet { get; set; }
        public string SpNameFormDelete { get; set; }
        public string SpNameFormList { get; set; }
        public string SpNameFormLastRecordTimeAddEdit { get; set; }

        public IEnumerable<Form> Get(int orchestratorId, int accountId)
        {
            IEnumerable<Form> forms;

            using (DataManager dm = new DataManager(SpNameFormList, ConnectionString))
            {
                dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                // Unlike AccountRepository's Get, the form procedures name the account parameter
                // @LinkedInAccountID.
                dm.Add("@LinkedInAccountID", SqlDbType.Int, ParameterDirection.Input, accountId);                
                dm.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);
                dm.ExecuteNonQuery();

                int result = dm.ReturnValue;
                string response = dm.data<string>("@Response");

                forms = ProcessDatabaseResponseList(result, response);
            }

            return forms;
        }

        public Form Get(int orchestratorId, int accountId, int formId)
        {
            Form form;

            using (DataManager dm = new DataManager(SpNameFormGet, ConnectionString))
            {
                dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                dm.Add("@LinkedInAccountID", SqlDbType.Int, ParameterDirection.Input, accountId);
                dm.Add("@LinkedInFormID", SqlDbType.Int, ParameterDirection.Input, formId);
                dm.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);

                dm.ExecuteNonQuery();

                int result = dm.ReturnValue;
                string response = dm.data<string>("@Response");

                // ProcessDatabaseResponseSingle receives the code and text after execution, when
                // the output parameter holds its value.
                form = ProcessDatabaseResponseSingle(result, response);
            }

            return form;
        }

        public Form AddEdit(XElement data)
        {
            Form form;

            using (DataManager dm = new DataManager(SpNameFormAddEdit, ConnectionString))
            {
                // The caller's XElement is the only input. The stored form is built from @Response
                // and the return value, not from data.
                dm.Add("@Xml", SqlDbType.Xml, ParameterDirection.Input, data);
                dm.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);
                dm.ExecuteNonQuery();

                int result = dm.ReturnValue;
                string response = dm.data<string>("@Response");

                form = ProcessDatabaseResponseSingle(result, response);
            }

            return form;
        }

        public bool Delete(int orchestratorId, int formId)
        {
            bool deleted;

            using (DataManager dm = new DataManager(SpNameFormDelete, ConnectionString))
            {
                dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                // Delete takes no account id, only the orchestrator and form ids.
                dm.Add("@LinkedInFormID", SqlDbType.Int, ParameterDirection.Input, formId);
                dm.ExecuteNonQuery();

                // Any non-zero return value counts as deleted; only 0 gives false.
                deleted = dm.ReturnValue != 0;
            }

            return deleted;
        }
        public bool LastRecordTimeAddEdit(Form form)
        {
            bool updated;

            using (DataManager dm = new DataManager(SpNameFormLastRecordTimeAddEdit, ConnectionString))
            {
                dm.Add("@ID", SqlDbType.Int, ParameterDirection.Input, form.Id);                
                // Only Id and SubmittedAt are sent, with SubmittedAt passed as a BigInt last
                // record time.
                dm.Add("@LastRecordTime", SqlDbType.BigInt, ParameterDirection.Input, form.SubmittedAt);
                dm.ExecuteNonQuery();

                // Unlike Delete, only a positive return value counts: 1 gives true, while 0 or -1
                // give false.
                updated = dm.ReturnValue > 0;
            }

            return updated;
        }
    }
}
