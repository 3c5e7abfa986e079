using LinkedIn.BusinessObjects.Implementations;
using System;

namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    /// <summary>
    /// Connections with their configuration and client, stored as JSON.
    /// </summary>
    public interface IConnectionRepository
    {
        Guid Post(Connection connection);

        /// <summary>
        /// Null when no connection has this reference.
        /// </summary>
        Connection Get(Guid connectionReference);

        bool Patch(Connection connection);
    }
}
