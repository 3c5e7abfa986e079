/*
 * Describes one HTTP call by URL, RestSharp method, description and parameter list; the Parameters
 * getter creates an empty list when unset, so callers can add to it directly.
 */
using System.Collections.Generic;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;
using RestSharp;

namespace Valribex.Connectors.Manager.BusinessObjects.Implementations
{
    public class Api : Entity, IApi
    {
        private List<Parameter> _parameters;

        public string Url { get; set; }
        public Method Method { get; set; }
        public string Description { get; set; }
        
        public List<Parameter> Parameters
        {
            get { return _parameters ?? (_parameters = new List<Parameter>()); }
            set { _parameters = value; }
        }
    }
}
