/*
 * Stores and reads landing page configurations through stored procedures. The procedure names and
 * the connection string are taken from this repository's properties, so they must be set before
 * any method runs. Writes serialize the whole LandingPage to JSON, send it as one input parameter
 * and read a status byte back from an output parameter. Reads pass keys in and take the result as
 * JSON text from an output parameter. Each method creates and disposes its own DataManager, so
 * calls share no database state.
 */
namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    using System;
    using System.Data;
    using global::LinkedIn.BusinessObjects;
    using global::LinkedIn.BusinessObjects.Implementations;
    using SOLTETEC.LinkedIn.Repository.Interfaces;
    using Valribex.Utilities.DataAccess.Core;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class LandingPageRepository : ILandingPageRepository
    {
        /// <value> Gets or Sets connection string </value>
        public string ConnectionString
        {
            get;
            set;
        }

        /// <value> Gets or Sets sp Name </value>
        public string SpNameConfigPost
        {
            get;
            set;
        }

        /// <value> Gets or Sets sp Name </value>
        public string SpNameConfigGetByConfigReference
        {
            get;
            set;
        }

        /// <value> Gets or Sets sp Name </value>
        public string SpNameConfigGetByConfigReferenceAndTargetReference
        {
            get;
            set;
        }

        /// <value> Gets or Sets sp Name </value>
        public string SpNameConfigPatch
        {
            get;
            set;
        }

        /// <summary>
        /// Serializes the LandingPage to JSON and runs the insert procedure. The ConfigReference
        /// output is then written back onto the same object, so the caller's instance holds the new
        /// key after the call returns.
        /// </summary>
        public byte Post(LandingPage landingPage)
        {
            using (DataManager dataManager = new DataManager(this.SpNameConfigPost, this.ConnectionString))
            {
                dataManager.Add("@LeadPageData", SqlDbType.VarChar, -1, ParameterDirection.Input, JsonConvert.SerializeObject(landingPage));
                dataManager.Add("@ResponseStatus", SqlDbType.TinyInt, ParameterDirection.Output);
                dataManager.Add("@ConfigReference", SqlDbType.UniqueIdentifier, ParameterDirection.Output);

                dataManager.ExecuteNonQuery();
                // Output parameters are read only after ExecuteNonQuery, because the execution is
                // what fills them.
                var response = dataManager.data<byte>("@ResponseStatus");
                landingPage.ConfigReference = dataManager.data<Guid>("@ConfigReference");
                return response;
            }
        }

        public LandingPage Get(Guid configReference)
        {
            using (DataManager dataManager = new DataManager(this.SpNameConfigGetByConfigReference, this.ConnectionString))
            {
                dataManager.Add("@ConfigReference", SqlDbType.UniqueIdentifier, ParameterDirection.Input, configReference);
                dataManager.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);

                dataManager.ExecuteNonQuery();
                var result = dataManager.data<String>("@Response");
                if (result == null)
                    return null;
                return JObject.Parse(result).ToObject<LandingPage>();
            }
        }

        public string Get(string clientReference, string targetReference)
        {
            using (DataManager dataManager = new DataManager(this.SpNameConfigGetByConfigReferenceAndTargetReference, this.ConnectionString))
            {
                dataManager.Add("@ClientReference", SqlDbType.VarChar, 32, ParameterDirection.Input, clientReference);
                dataManager.Add("@TargetReference", SqlDbType.VarChar, 10, ParameterDirection.Input, targetReference);
                dataManager.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);

                dataManager.ExecuteNonQuery();
                return dataManager.data<String>("@Response");
            }
        }

        /// <summary>
        /// Sends the full serialized LandingPage, as Post does, but reads back only the status
        /// byte. Nothing is copied back onto the object, so any key the procedure needs must
        /// already be in the JSON.
        /// </summary>
        public byte Patch(LandingPage data)
        {
            using (DataManager dataManager = new DataManager(this.SpNameConfigPatch, this.ConnectionString))
            {
                dataManager.Add("@LeadPageData", SqlDbType.VarChar, -1, ParameterDirection.Input, JsonConvert.SerializeObject(data));
                dataManager.Add("@ResponseStatus", SqlDbType.TinyInt, ParameterDirection.Output);
                dataManager.ExecuteNonQuery();
                return dataManager.data<byte>("@ResponseStatus");
            }
        }

        /// <summary>
        /// Builds a LandingPage from a data record by column name. The CaptureForm column holds
        /// JSON that is deserialized into a Form, and the integer Status column is converted to
        /// ConfigStatus through ToEnum.
        /// </summary>
        private LandingPage BindLandingPage(IDataRecord dataRecord)
        {
            return new LandingPage
            {
                CaptureForm = JsonConvert.DeserializeObject<global::LinkedIn.BusinessObjects.Implementations.Form>(dataRecord.data<string>("CaptureForm")),
                ClientReference = dataRecord.data<string>("ClientReference"),
                ConfigReference = dataRecord.data<Guid>("ConfigReference"),
                ConnectionReference = dataRecord.data<Guid>("ConnectionReference"),
                LeadTestStatus = dataRecord.data<bool>("LeadTestStatus"),
                Status = dataRecord.data<int>("Status").ToEnum<global::LinkedIn.BusinessObjects.Enumerators.ConfigStatus>(),
                TargetReference = dataRecord.data<string>("TargetReference")
            };
        }
    }
}
