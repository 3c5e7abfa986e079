/*
 * Supplies LinkedIn connections, which carry the access token, from the cache or, on a cache miss,
 * from the connection repository. It adds repository results to the cache under a key built from
 * the connection reference. GetAccessTokenFromLinkedinApi posts the connection's configuration to
 * a token endpoint, saves the response as the new configuration, patches the stored connection,
 * and then reads it back through the same cache lookup.
 */
using System;
using Valribex.ApiCacheManager.Interfaces;
using LinkedIn.BusinessObjects.Implementations;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using Newtonsoft.Json.Linq;
 
namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class LinkedinTokenService: ILinkedinTokenService
    {
        private readonly ICacheManager _cacheManager;
        private readonly IRestService _restService;
        private readonly IConnectionRepository _connectionRepository;
        public LinkedinTokenService(ICacheManager cacheManager, IRestService restService, IConnectionRepository connectionRepository)
        {
            _cacheManager = cacheManager;
            _restService = restService;
            _connectionRepository = connectionRepository;
        }
        public Connection GetAccessTokenFromCacheOrDb(Guid connectionReference, bool refresh = false)
        {
            return GetConnection(connectionReference, refresh);
        }
        public Connection GetAccessTokenFromLinkedinApi(Connection connection, string accessTokenApi, bool refresh = false)
        {
            // The endpoint format string's {0} is filled with the client's service reference, and
            // the current configuration is sent as the JSON body.
            var response = _restService.CallApiAsJsonBody<JObject>(string.Format(accessTokenApi, connection.Client.ServiceReference), connection.Configuration);
            if (!response.IsSuccessful) return null;
            // The whole response body replaces the configuration, so the refreshed token is stored
            // with it.
            connection.Configuration = JObject.Parse(response.Content);
            // If the patch fails, null is returned, and the caller treats the token refresh as
            // failed.
            if (!_connectionRepository.Patch(connection)) return null;
            return GetConnection(connection.Reference, refresh);
        }
        private Connection GetConnection(Guid connectionReference, bool refresh = false)
        {
            // For example, a reference of all 1 digits gives
            // "ConnectionReference_11111111-1111-1111-1111-111111111111".
            var cacheKey = string.Format("ConnectionReference_{0}", connectionReference);
            var connection = _cacheManager.Get<Connection>(cacheKey, refresh);
            if (connection != null) return connection;
            connection = _connectionRepository.Get(connectionReference);
            if (connection != null)
            {
                // Only found connections are cached. A missing reference leaves the cache
                // untouched and returns null.
                _cacheManager.Create(cacheKey, connection, new DateTime());
            }
            return connection;
        }
    }
}
