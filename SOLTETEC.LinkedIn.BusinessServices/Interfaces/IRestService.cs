using RestSharp;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// This interface exposes methods of rest services.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Returns REST service response of a given GET api call.
        /// </summary>
        /// <param name="apiUrl">API URL to call.</param>
        /// <param name="authToken">Authorization token.</param>
        /// <returns>
        /// Rest service response.
        /// </returns>
        IRestResponse CallGetApi(string apiUrl, string authToken);

        /// <summary>
        /// Returns REST call response by calling Rest API with Authorization bearer token.
        /// </summary>
        /// <typeparam name="T">Any model which needs to convert into JSON.</typeparam>
        /// <param name="apiUrl">API URL to call.</param>
        /// <param name="authToken">Authorization token.</param>
        /// <param name="body">body of the object to post.</param>
        /// <param name="method">The method.</param>
        /// <returns>Rest Service response.</returns>
        IRestResponse CallApiWithAuth<T>(string apiUrl, string authToken, T body, Method method = Method.POST);

        /// <summary>
        /// Returns REST call response by calling Rest API with Body.
        /// </summary>
        /// <typeparam name="T">Any model which needs to convert into JSON.</typeparam>
        /// <param name="apiUrl">API URL to call.</param>
        /// <param name="body">body of the object to post.</param>
        /// <returns>Rest Service response.</returns>
        IRestResponse CallApiAsJsonBody<T>(string apiUrl, T body);

        /// <summary>
        /// Returns object from API.
        /// </summary>
        /// <typeparam name="T">Any model which needs to convert into JSON.</typeparam>
        /// <param name="apiUrl">API URL to call.</param>
        /// <returns>
        /// Model.
        /// </returns>
        T CallApi<T>(string apiUrl);
    }
}
