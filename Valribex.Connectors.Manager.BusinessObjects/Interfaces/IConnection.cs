/*
 * Contract for a connection: owner, string-keyed configuration values of any type, a status flag,
 * a Guid reference and the concrete Service it links.
 */
using System;
using System.Collections.Generic;
using Valribex.Connectors.Manager.BusinessObjects.Implementations;

namespace Valribex.Connectors.Manager.BusinessObjects.Interfaces
{
    public interface IConnection : IEntity
    {
        string Owner { get; set; }
        
        Dictionary<string, object> Configuration { get; set; }
        
        bool Status { get; set; }
        
        Guid Reference { get; set; }
        
        Service Service { get; set; }
    }
}
