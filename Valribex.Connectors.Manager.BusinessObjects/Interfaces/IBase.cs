namespace Valribex.Connectors.Manager.BusinessObjects.Interfaces
{
    /// <summary>
    /// Interface <c>IBase</c> Identifier of entity.
    /// </summary>
    public interface IBase
    {
        /// <value>
        /// Id of database.
        /// </value>
        int Id { get; set; }
    }
}
