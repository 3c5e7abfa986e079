using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using RestSharp;

namespace Valribex.Connectors.Manager.BusinessObjects.Implementations
{
    /// <summary>
    /// Extends the RestSharp parameter so it gains a database Id and fits IEntity.
    /// </summary>
    public class Parameter : RestSharp.Parameter, IEntity
    {
        public int Id { get; set; }

        /// <summary>
        /// RestSharp 106 has no parameterless constructor; only a body parameter may start without a name.
        /// </summary>
        public Parameter() : base(null, null, ParameterType.RequestBody) { }
        
        /// <summary>
        /// Explicit IEntity mapping reuses the RestSharp Name, so both views share one value.
        /// </summary>
        string IEntity.Name { get => base.Name; set => Name = value; }
    }
}
