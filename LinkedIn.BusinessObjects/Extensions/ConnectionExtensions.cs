using Valribex.Connectors.Manager.BusinessObjects.Implementations;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using System;
using System.Linq;

namespace LinkedIn.BusinessObjects.Extensions
{
    public static class ConnectionExtensions
    {
        public static IApi GetApi(this IConnection connection, string name, bool updateAccessToken = true)
        {
            // Null when the service or action is absent; action names match ignoring case.
            IApi api = connection.Service?.Actions.FirstOrDefault(a => a.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))?.Api;

            // The bearer header is set only when the configuration holds access_token and the
            // action is found.
            if (connection.Configuration.TryGetValue("access_token", out object token))
            {
                api?.UpdateParemeter("authorization", $"Bearer {token}");
            }

            return api;
        }
    }
}
