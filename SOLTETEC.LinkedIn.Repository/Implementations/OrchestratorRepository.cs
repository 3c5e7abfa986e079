/*
 * Posts any object as a JSON body to OrchestratorDataRecieverUrl, which must be set first. It
 * returns the REST response without checking it, leaving the status for the caller to inspect.
 */
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Newtonsoft.Json;
using RestSharp;

namespace SOLTETEC.LinkedIn.Repository.Implementations
{
    public class OrchestratorRepository : IOrchestratorRepository
    {
        public string OrchestratorDataRecieverUrl { get; set; }

        public IRestResponse PostToOrchestratorDataReciever(object data, int linkedInLogId)
        {

            RestClient client = new RestClient(OrchestratorDataRecieverUrl);
            RestRequest request = new RestRequest(Method.POST);

            // Newtonsoft does the serializing, matching the JsonConvert use in the other
            // repositories.
            request.JsonSerializer = new RestSharp.Serializers.Newtonsoft.Json.NewtonsoftJsonSerializer();
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.AddJsonBody(data);

            return client.Execute(request);
        }
    }
}
