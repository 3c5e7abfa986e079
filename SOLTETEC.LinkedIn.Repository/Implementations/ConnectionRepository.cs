namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    using System;
    using System.Data;
    using global::LinkedIn.BusinessObjects.Implementations;
    using SOLTETEC.LinkedIn.Repository.Interfaces;
    using Valribex.Utilities.DataAccess.Core;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Each public method opens its own DataManager on ConnectionString with the procedure name
    /// held in the matching property, so both must be set before any call.
    /// </summary>
    public class ConnectionRepository : IConnectionRepository
    {
        /// <value> Gets or Sets connection string </value>
        public string ConnectionString { get; set; }

        /// <value> Gets or Sets sp Name </value>
        public string SpNameConnectionPost { get; set; }

        /// <value> Gets or Sets sp Name </value>
        public string SpNameConnectionGet { get; set; }

        /// <value> Gets or Sets sp Name </value>
        public string SpNameConnectionPatch { get; set; }

        public Guid Post(Connection connection)
        {
            using (DataManager dataManager = new DataManager(this.SpNameConnectionPost, this.ConnectionString))
            {
                dataManager.Add("@ConnectionData", SqlDbType.NVarChar, -1, ParameterDirection.Input, JsonConvert.SerializeObject(connection));
                dataManager.Add("@ConnectionReference", SqlDbType.UniqueIdentifier, ParameterDirection.Output);

                dataManager.ExecuteNonQuery();
                // The key the database assigns is written back onto the caller's object.
                connection.Reference = dataManager.data<Guid>("@ConnectionReference");
                return connection.Reference;
            }
        }

        public Connection Get(Guid connectionReference)
        {
            using (DataManager dataManager = new DataManager(this.SpNameConnectionGet, this.ConnectionString))
            {
                dataManager.Add("@ConnectionReference", SqlDbType.UniqueIdentifier, ParameterDirection.Input, connectionReference);
                dataManager.Add("@Response", SqlDbType.NVarChar, -1, ParameterDirection.Output);

                dataManager.ExecuteNonQuery();
                var result = dataManager.data<String>("@Response");
                if (result == null)
                    return null;
                return JObject.Parse(result).ToObject<Connection>();
            }
        }

        /// <summary>
        /// Replaces the stored connection of the same reference; true when one was stored.
        /// </summary>
        public bool Patch(Connection connection)
        {
            using (DataManager dataManager = new DataManager(this.SpNameConnectionPatch, this.ConnectionString))
            {
                dataManager.Add("@ConnectionData", SqlDbType.NVarChar, -1, ParameterDirection.Input, JsonConvert.SerializeObject(connection));
                dataManager.Add("@ResponseStatus", SqlDbType.TinyInt, ParameterDirection.Output);
                dataManager.ExecuteNonQuery();
                return dataManager.data<byte>("@ResponseStatus") == 1;
            }
        }
    }
}
