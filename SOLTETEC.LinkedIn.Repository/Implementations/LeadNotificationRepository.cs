/*
 * Saves lead notifications and their processed flag through stored procedures. Add and Get send
 * the form id and the whole notification serialized to JSON. They then write the @ID output onto
 * the same object and return it, so the caller's instance is changed. Edit sends only the id and
 * the Processed flag and reports success from the return value.
 */
using LinkedIn.BusinessObjects;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Api.Framework.Repository.Implementations;
using Valribex.Utilities.DataAccess.Core;
using Newtonsoft.Json;
using System.Data;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    public class LeadNotificationRepository : RepositoryBase<LeadNotification>, ILeadNotificationRepository
    {
        public string ConnectionString { get; set; }
        public string SpNameLeadNotificationAdd { get; set; }
        public string SpNameLeadNotificationEdit { get; set; }
        public string SpNameLeadNotificationGet { get; set; }

        public LeadNotification Add(LeadNotification data)
        {
            using (DataManager dm = new DataManager(SpNameLeadNotificationAdd, ConnectionString))
            {
                dm.Add("@LinkedInFormId", SqlDbType.Int, ParameterDirection.Input, data.FormId);
                // The JSON is built before the id is set, so for a new notification it carries the
                // Id the object had on entry, such as 0.
                dm.Add("@Data", SqlDbType.NVarChar, 2000, ParameterDirection.Input, JsonConvert.SerializeObject(data));
                dm.Add("@ID", SqlDbType.Int, ParameterDirection.Output);

                dm.ExecuteNonQuery();

                data.Id = dm.data<int>("@ID");
            }

            return data;

        }

        /// <summary>
        /// This has the same parameters and flow as Add but runs SpNameLeadNotificationGet. It is
        /// not on ILeadNotificationRepository.
        /// </summary>
        public LeadNotification Get(LeadNotification data)
        {
                        
            using (DataManager dm = new DataManager(SpNameLeadNotificationGet, ConnectionString))
            {
                dm.Add("@LinkedInFormId", SqlDbType.Int, ParameterDirection.Input, data.FormId);
                dm.Add("@Data", SqlDbType.NVarChar, 2000, ParameterDirection.Input, JsonConvert.SerializeObject(data));
                dm.Add("@ID", SqlDbType.Int, ParameterDirection.Output);

                dm.ExecuteNonQuery();

                data.Id = dm.data<int>("@ID");
            }

            return data;
        }

        public bool Edit(LeadNotification data)
        {
            bool updated;

            using (DataManager dm = new DataManager(SpNameLeadNotificationEdit, ConnectionString))
            {
                dm.Add("@ID", SqlDbType.Int, ParameterDirection.Input, data.Id);
                dm.Add("@Processed", SqlDbType.Bit, ParameterDirection.Input, data.Processed);
                dm.ExecuteNonQuery();

                // Only a return value of exactly 1 counts as updated, so 0 or 2 give false.
                updated = dm.ReturnValue == 1;
            }

            return updated;

        }
    }
}
