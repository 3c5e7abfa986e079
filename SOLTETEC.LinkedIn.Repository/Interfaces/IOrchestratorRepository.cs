/*
 * Posts data as JSON to the orchestrator data receiver URL.
 */
using RestSharp;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    public interface IOrchestratorRepository
    {
        IRestResponse PostToOrchestratorDataReciever(object data, int linkedInLogId);
    }
}
