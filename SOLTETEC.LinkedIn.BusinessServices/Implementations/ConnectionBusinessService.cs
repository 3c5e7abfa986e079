/*
 * Wraps a connection repository to look up connections, run their APIs and manage bearer tokens.
 * GetAccessToken reads the token from the connection's configuration and lets ConfigAccessToken
 * override it. RefreshAccessToken asks the repository for new tokens and writes them into both the
 * api's authorization parameter and the connection's configuration. Callers refresh after an
 * unauthorised response and then execute the same api object again.
 */
using LinkedIn.BusinessObjects.Extensions;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class ConnectionBusinessService : IConnectionBusinessService
    {
        private readonly IConnectionRepository _connectionRepository;
        /// <summary>
        /// When set, this replaces the stored token, but only for connections whose configuration
        /// already has an access_token entry.
        /// </summary>
        public string ConfigAccessToken { get; set; }

        public ConnectionBusinessService(IConnectionRepository connectionRepository)
        {
            _connectionRepository = connectionRepository;
        }

        /// <summary>
        /// For example, a configuration of {"access_token":"abc"} with ConfigAccessToken "xyz"
        /// gives "xyz". With no access_token key the result is null, even if ConfigAccessToken is
        /// set.
        /// </summary>
        public string GetAccessToken(IConnection connection)
        {
            object accessToken;
            if (connection.Configuration.TryGetValue("access_token", out accessToken))
            {
                if (!string.IsNullOrWhiteSpace(ConfigAccessToken))
                {
                    accessToken = ConfigAccessToken;
                }
                return accessToken.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns true whenever the refresh response succeeds and its body deserializes to a
        /// non-null dictionary, even if neither token is in it. Configuration entries are only
        /// overwritten, never added, so a missing key stays missing.
        /// </summary>
        public bool RefreshAccessToken(IConnection connection, IApi api)
        {
            var response = _connectionRepository.RefreshToken(connection.Reference);
            if (response.IsSuccessful)
            {
                var json = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content);
                if (json != null)
                {
                    string accessToken;
                    if (json.TryGetValue("access_token", out accessToken))
                    {
                        // The api's header is changed in place, so the caller can execute the same
                        // api object again without rebuilding its parameters.
                        api.UpdateParemeter("authorization", "Bearer " + accessToken);
                        if (connection.Configuration.ContainsKey("access_token"))
                        {
                            connection.Configuration["access_token"] = accessToken;
                        }
                    }
                    string refreshToken;
                    if (json.TryGetValue("refresh_token", out refreshToken))
                    {
                        if (connection.Configuration.ContainsKey("refresh_token"))
                        {
                            connection.Configuration["refresh_token"] = refreshToken;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public IRestResponse ExecuteApi(IApi api)
        {
            return _connectionRepository.ExecuteApi(api);
        }

        public IConnection Get(Guid connectionReference)
        {
            return _connectionRepository.Get(connectionReference);
        }
    }
}
