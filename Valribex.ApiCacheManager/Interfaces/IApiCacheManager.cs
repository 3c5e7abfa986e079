/*
 * Contract for building RestSharp requests and running them through a response cache, with an
 * option to force revalidation.
 */
using RestSharp;
using System.Collections.Generic;

namespace Valribex.ApiCacheManager.Interfaces
{
    public interface IApiCacheManager
    {
        IRestRequest BuildRequest(Method method, string resource = null, IList<Parameter> parameters = null, DataFormat requestFormat = DataFormat.Json);
        Response Execute(string url, IRestRequest request, bool forceRevalidation = false);
    }
}
