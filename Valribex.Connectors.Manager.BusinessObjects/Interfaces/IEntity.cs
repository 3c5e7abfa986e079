/*
 * Adds a Name to the integer Id required by IBase.
 */
namespace Valribex.Connectors.Manager.BusinessObjects.Interfaces
{
    public interface IEntity : IBase
    {
        string Name { get; set; }
    }
}
