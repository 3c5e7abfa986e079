/*
 * Keeps webhook state in the database through stored procedures, using two separate records. One
 * is an enabled flag keyed by orchestrator, connection reference and platform account: Add, Update
 * and Delete all pass a fixed or derived flag to the private AddEdit, and HasWebhook reads it
 * through its own procedure. The other is a status keyed by a string account id, read by Get and
 * written by the public AddEdit. Each call opens its own DataManager, so ConnectionString and the
 * procedure name that call uses must be set beforehand.
 */
using LinkedIn.BusinessObjects.Enumerators;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Utilities.DataAccess.Core;
using System;
using System.Data;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    /// <summary>
    /// Webhook state is one enabled flag per connection and account, written by a single procedure.
    /// </summary>
    public class WebhookRepository : IWebhookRepository
    {
        /// <summary>
        /// Shared by every method; the five procedure names below each serve one call path.
        /// </summary>
        public string ConnectionString { get; set; }
        public string SpNameWebhookAddEdit { get; set; }
        public string SpNameHasWebhook { get; set; }
        public string SpNameWebhookStatusGet { get; set; }
        public string SpNameWebhookStatusAddEdit { get; set; }

        /// <summary>
        /// The url argument is not passed on; adding a webhook only enables it.
        /// </summary>
        public bool Add(int? orchestratorId, Guid connectionReference, int accountId, string url)
        {
            return AddEdit(orchestratorId, connectionReference, accountId, true);
        }

        /// <summary>
        /// Unlike the write paths, the orchestrator id is required here and is always sent.
        /// </summary>
        public bool HasWebhook(int orchestratorId, Guid connectionReference, int accountId)
        {
            using (DataManager dm = new DataManager(SpNameHasWebhook, ConnectionString))
            {
                dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                dm.Add("@ConnectionReference", SqlDbType.UniqueIdentifier, ParameterDirection.Input, connectionReference);
                dm.Add("@LinkedInAccountId", SqlDbType.Int, ParameterDirection.Input, accountId);                
                // The procedure reports existence through this bit output, which is read back as a
                // bool.
                dm.Add("@Response", SqlDbType.Bit, ParameterDirection.Output);
                dm.ExecuteNonQuery();

                return dm.data<bool>("@Response");
            }
            
        }

        /// <summary>
        /// The url is not used. For example, ACTIVE gives isEnabled true, and any other
        /// WebhookStatus value gives false.
        /// </summary>
        public bool Update(int? orchestratorId, Guid connectionReference, int accountId, WebhookStatus status, string url)
        {
            // Any status other than Enabled disables the webhook.
            return AddEdit(orchestratorId, connectionReference, accountId, status == WebhookStatus.ACTIVE);
        }

        public bool Delete(int? orchestratorId, Guid connectionReference, int accountId)
        {
            // Deleting disables the webhook rather than removing a row.
            return AddEdit(orchestratorId, connectionReference, accountId, false);

        }

        public WebhookStatus Get(string accountId)
        {
            using (DataManager dm = new DataManager(SpNameWebhookStatusGet, ConnectionString))
            {
                // This record takes the account id as text of up to 50 characters, while the flag
                // record uses an int account id.
                dm.Add("@AccountId", SqlDbType.VarChar, 50, ParameterDirection.Input, accountId);
                dm.ExecuteNonQuery();

                // No stored status reads as 0, NONE.
                return dm.data<int>("@Status").ToEnum<WebhookStatus>();
            }
        }

        /// <summary>
        /// Writes the per-account status record, not the enabled flag that the other write methods
        /// change.
        /// </summary>
        public bool AddEdit(string accountId, WebhookStatus status)
        {
            using (DataManager dm = new DataManager(SpNameWebhookStatusAddEdit, ConnectionString))
            {
                dm.Add("@AccountId", SqlDbType.VarChar, 50, ParameterDirection.Input, accountId);
                // The enum is sent as its integer value.
                dm.Add("@Status", SqlDbType.Int, ParameterDirection.Input, status);
                dm.ExecuteNonQuery();

                // A return value of 0 or 2, for example, yields false.
                return dm.ReturnValue == 1;
            }
        }

        /// <summary>
        /// Common write path for Add, Update and Delete, so all three share the same rule for
        /// leaving out a null orchestrator id and the same success check.
        /// </summary>
        private bool AddEdit(int? orchestratorId, Guid connectionReference, int accountId, bool isEnabled)
        {
            bool updated;

            using (DataManager dm = new DataManager(SpNameWebhookAddEdit, ConnectionString))
            {
                // A null orchestrator id leaves the parameter out, so the procedure's default
                // applies.
                if (orchestratorId.HasValue)
                {
                    dm.Add("@OrchestratorID", SqlDbType.Int, ParameterDirection.Input, orchestratorId);
                }
                
                dm.Add("@ConnectionReference", SqlDbType.UniqueIdentifier, ParameterDirection.Input, connectionReference);
                dm.Add("@LinkedInAccountId", SqlDbType.Int, ParameterDirection.Input, accountId);                
                dm.Add("@IsEnabled", SqlDbType.Bit, ParameterDirection.Input, isEnabled);
                dm.ExecuteNonQuery();

                // Succeeds only when the return value is exactly 1.
                updated = dm.ReturnValue == 1;
            }

            return updated;
        }
    }
}
