/*
 * Records an owner's link to a Service with a status flag and a Guid reference; reading Service
 * creates an empty one when unset.
 */
using System;
using System.Collections.Generic;
using Valribex.Connectors.Manager.BusinessObjects.Interfaces;

namespace Valribex.Connectors.Manager.BusinessObjects.Implementations
{
    public class Connection : Entity, IConnection
    {
        private Service _service;
        
        public string Owner { get; set; }
        
        /// <summary>
        /// Unlike Service, this has no lazy default, so it stays null until assigned.
        /// </summary>
        public Dictionary<string, object> Configuration { get; set; }
        
        public bool Status { get; set; }
        
        public Guid Reference { get; set; }
        
        public Service Service
        {
            get { return _service ?? (_service = new Service()); }
            set { _service = value; }
        }
    }
}
