using RestSharp;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    /// <summary>
    /// Log ids returned by LinkedInLog tie receiver logs to API calls.
    /// </summary>
    public interface ILogRepository
    {
        int LinkedInLog(IRestResponse response);
        /// <summary>
        /// Logs like LinkedInLog(response), with the url that was called.
        /// </summary>
        int LinkedInLog(string url, IRestResponse response);
        void DataRecieverLog(IRestResponse response, object data, int linkedInLogId);
    }
}
