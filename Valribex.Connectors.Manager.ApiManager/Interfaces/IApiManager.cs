/*
 * Contract for running API definitions over RestSharp, resolving an action's API from a
 * connection, and loading a connection from an address.
 */
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using RestSharp;
using System.Collections.Generic;

namespace Valribex.Connectors.Manager.ApiManager.Interfaces
{
    public interface IApiManager
    {
        IRestResponse Execute(IApi api, IDictionary<string, object> aditionalParameters);

        IRestResponse<T> Execute<T>(IApi api, IDictionary<string, object> aditionalParameters) where T : new();

        IApi GetActionApi(string actionName, IConnection connection);

        IConnection GetConnection(string url);
    }
}
