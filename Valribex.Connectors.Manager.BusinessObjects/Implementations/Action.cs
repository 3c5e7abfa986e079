/*
 * Holds a description and one Api, which the getter creates empty when unset, so reading Api never
 * yields null.
 */
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;

namespace Valribex.Connectors.Manager.BusinessObjects.Implementations
{
    public class Action : Entity, IAction
    {
        private Api _api;

        public string Description { get; set; }
        
        public Api Api
        {
            get { return _api ?? (_api = new Api()); }
            set { _api = value; }
        }
    }
}
