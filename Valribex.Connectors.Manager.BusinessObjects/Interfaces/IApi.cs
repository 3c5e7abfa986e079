/*
 * Contract for an API call; Parameters is qualified with Implementations because RestSharp, also
 * imported here, defines its own Parameter type.
 */
using System.Collections.Generic;
using Valribex.Connectors.Manager.BusinessObjects.Implementations;
using RestSharp;

namespace Valribex.Connectors.Manager.BusinessObjects.Interfaces
{
    public interface IApi : IEntity
    {
        string Url { get; set; }
        Method Method { get; set; }
        string Description { get; set; }
        List<Implementations.Parameter> Parameters { get; set; }
    }
}
