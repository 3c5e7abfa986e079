/*
 * Contract for looking up connections, executing their APIs, and reading or refreshing their
 * access tokens.
 */
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using RestSharp;
using System;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    public interface IConnectionBusinessService
    {
        string GetAccessToken(IConnection connection);
        bool RefreshAccessToken(IConnection connection, IApi api);
        IRestResponse ExecuteApi(IApi api);
        IConnection Get(Guid connectionReference);
    }
}
