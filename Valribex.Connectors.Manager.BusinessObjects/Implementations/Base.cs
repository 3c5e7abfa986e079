/*
 * Abstract root that gives each derived business object an integer Id.
 */
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;

namespace Valribex.Connectors.Manager.BusinessObjects.Implementations
{
    public abstract class Base : IBase
    {
        public int Id { get; set; }
    }
}
