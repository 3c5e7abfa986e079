/*
 * A plain link holding a target URL, a relation name and an HTTP method, implementing ILink.
 */
using Valribex.Api.Framework.Models.Interfaces;

namespace Valribex.Api.Framework.Models.Implementations
{
    public class Link : ILink
    {
        public string Href { get; set; }
        public string Rel { get; set; }
        public string Method { get; set; }

        public Link(string href, string rel, string method)
        {
            Href = href;
            Rel = rel;
            Method = method;
        }
    }
}
