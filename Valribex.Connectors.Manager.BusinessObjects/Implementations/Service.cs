/*
 * A service carries a status flag, a Guid reference and its actions; the Actions getter creates an
 * empty list when unset, so it never returns null.
 */
using System;
using System.Collections.Generic;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;

namespace Valribex.Connectors.Manager.BusinessObjects.Implementations
{
    public class Service : Entity, IService
    {
        private List<Action> _actions;

        public bool Status { get; set; }

        public Guid Reference { get; set; }

        public List<Action> Actions
        {
            get { return _actions ?? (_actions = new List<Action>()); }
            set { _actions = value; }
        }
    }
}
