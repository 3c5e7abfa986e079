/*
 * Contract for a service: status flag, Guid reference and a list of concrete actions, qualified so
 * they are not confused with System.Action.
 */
using System;
using System.Collections.Generic;
using Valribex.Connectors.Manager.BusinessObjects.Implementations;

namespace Valribex.Connectors.Manager.BusinessObjects.Interfaces
{
    public interface IService : IEntity
    {
        bool Status { get; set; }
        
        Guid Reference { get; set; }
        
        List<Implementations.Action> Actions { get; set; }
    }
}
