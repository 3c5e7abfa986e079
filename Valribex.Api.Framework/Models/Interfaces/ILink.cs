/*
 * The shape of one hypermedia link: target, relation and HTTP method.
 */
namespace Valribex.Api.Framework.Models.Interfaces
{
    public interface ILink
    {
        string Href { get; set; }
        string Rel { get; set; }
        string Method { get; set; }
    }
}
