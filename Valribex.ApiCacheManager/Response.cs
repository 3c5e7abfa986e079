/*
 * Carries what Execute returns: content, success and status code, taken from a live response or
 * from cached content alone.
 */
using RestSharp;
using System.Net;

namespace Valribex.ApiCacheManager
{
    public class Response
    {
        public string Content { get; set; }
        public bool IsSuccess { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public Response(IRestResponse response)
        {
            Content = response.Content;
            IsSuccess = response.IsSuccessful;
            StatusCode = response.StatusCode;
        }

        /// <summary>
        /// Cached content is marked successful and leaves StatusCode at its default of 0.
        /// </summary>
        public Response(string content)
        {
            Content = content;
            IsSuccess = true;
        }
    }
}
