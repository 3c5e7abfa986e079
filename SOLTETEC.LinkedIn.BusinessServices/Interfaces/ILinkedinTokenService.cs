using LinkedIn.BusinessObjects.Implementations;
using System;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// This interface exposes all methods used in LinkedInToken Generation Api
    /// </summary>
    public interface ILinkedinTokenService
    {
        /// <summary>
        /// Gets access token from API or cache or from database.
        /// </summary>
        /// <param name="connection">Api Connection Object.</param>
        /// <param name="accessTokenApi">The access token API.</param>
        /// <param name="refresh">If access token needs to make refreshed.</param>
        /// <returns></returns>
        Connection GetAccessTokenFromLinkedinApi(Connection connection, string accessTokenApi, bool refresh =false);

        /// <summary>
        /// Gets the access token from cache or database.
        /// </summary>
        /// <param name="connectionReference">The connection reference.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        /// <returns></returns>
        Connection GetAccessTokenFromCacheOrDb(Guid connectionReference, bool refresh = false);
    }
}
