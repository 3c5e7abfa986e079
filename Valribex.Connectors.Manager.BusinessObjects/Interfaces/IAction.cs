/*
 * Contract for an action: a named entity with a description and a concrete Api.
 */
using Valribex.Connectors.Manager.BusinessObjects.Implementations;

namespace Valribex.Connectors.Manager.BusinessObjects.Interfaces
{
    public interface IAction : IEntity
    {
        string Description { get; set; }

        Api Api { get; set; }
    }
}
