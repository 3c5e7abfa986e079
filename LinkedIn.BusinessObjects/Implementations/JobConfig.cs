/*
 * Holds a list of Entity items under JobKeyConfig, starting empty.
 */
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;
using System.Collections.Generic;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class JobConfig
    {
        public List<Entity> JobKeyConfig { get; set; } = new List<Entity>();
    }
}
