/*
 * Abstract layer that adds a Name to the Id inherited from Base.
 */
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;

namespace Valribex.Connectors.Manager.BusinessObjects.Implementations
{
    public abstract class Entity : Base, IEntity
    {
        public string Name { get; set; }
    }
}
