using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using RestSharp;
using System;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    /// <summary>
    /// Connection data, token refresh, and raw API execution.
    /// </summary>
    public interface IConnectionRepository
    {
        IConnection Get(Guid connectionReference);
        IRestResponse ExecuteApi(IApi api);

        IRestResponse RefreshToken(Guid connectionReference);
    }
}
