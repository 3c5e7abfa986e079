/*
 * Writes logs of REST calls to the database through two stored procedures. LinkedInLog stores a
 * call's URL and status, plus the body when the call failed, and returns the new id from @ID.
 * DataRecieverLog stores a call together with the data sent and the body, and takes a
 * linkedInLogId.
 */
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Utilities.DataAccess.Core;
using Newtonsoft.Json;
using RestSharp;
using System.Data;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    public class LogRepository : ILogRepository
    {
        public string SpNameLinkedInLog { get; set; }
        public string SpNameDataRecieverLog { get; set; }
        public string ConnectionString { get; set; }

        public int LinkedInLog(IRestResponse response)
        {
            // Uses the response's own URI; when that is null, the URL is sent as null.
            return LinkedInLog(response.ResponseUri?.ToString(), response);
        }

        public int LinkedInLog(string url, IRestResponse response)
        {
            using (DataManager dm = new DataManager(SpNameLinkedInLog, ConnectionString))
            {
                // The URL is limited to 500 characters.
                dm.Add("@Url", SqlDbType.VarChar, 500, ParameterDirection.Input, url);
                // StatusCode is the HttpStatusCode enum placed in an Int parameter, so NotFound is
                // stored as 404.
                dm.Add("@StatusCode", SqlDbType.Int, ParameterDirection.Input, response.StatusCode);
                dm.Add("@ID", SqlDbType.Int, ParameterDirection.Output);

                // The response body is added only for failed calls, so successful calls are logged
                // without their content.
                if (!response.IsSuccessful)
                {
                    dm.Add("@ResponseContent", SqlDbType.NVarChar, -1, ParameterDirection.Input, response.Content);
                }

                dm.ExecuteNonQuery();

                return dm.data<int>("@ID");
            }
        }

        public void DataRecieverLog(IRestResponse response, object data, int linkedInLogId)
        {
            using (DataManager dm = new DataManager(SpNameDataRecieverLog, ConnectionString))
            {
                dm.Add("@Url", SqlDbType.VarChar, 500, ParameterDirection.Input, response.ResponseUri?.ToString());
                dm.Add("@Data", SqlDbType.NVarChar, -1, ParameterDirection.Input, JsonConvert.SerializeObject(data));
                dm.Add("@StatusCode", SqlDbType.Int, ParameterDirection.Input, response.StatusCode);
                // Here the body is sent whatever the status.
                dm.Add("@ResponseContent", SqlDbType.NVarChar, -1, ParameterDirection.Input, response.Content);
                dm.Add("@LinkedInLogId", SqlDbType.Int, ParameterDirection.Input, linkedInLogId);

                dm.ExecuteNonQuery();
            }
        }


    }
}
