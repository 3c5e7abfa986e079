/*
 * Bundles config, settings and data entries with consent JSON and a category array; each starts
 * empty, so callers may add to them without null checks.
 */
using System.Collections.Generic;
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;
using Newtonsoft.Json.Linq;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class OrchInput
    {
        public List<Entity> Config { get; set; } = new List<Entity>();
        public List<Entity> Settings { get; set; } = new List<Entity>();
        public List<Entity> Data { get; set; } = new List<Entity>();
        public JObject ConsentData { get; set; } = new JObject();
        public JArray Categories { get; set; } = new JArray();
    }
}
