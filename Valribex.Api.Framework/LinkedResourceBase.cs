/*
 * Base for resources that emit hypermedia links only when the request's Accept header includes the
 * HATEOAS media type. Without a UrlHelper, or without that media type, Links is null and left out
 * of the JSON.
 */
using System.Collections.Generic;
using Valribex.Api.Framework.Models.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Valribex.Api.Framework.Extensions;
using Newtonsoft.Json;

namespace Valribex.Api.Framework
{
    public abstract class LinkedResourceBase
    {
        private IList<ILink> _links;
        public abstract IList<ILink> CreateLinks();

        [JsonIgnore]
        public IUrlHelper UrlHelper { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IList<ILink> Links
        {
            // CreateLinks runs again on every read, so each serialization builds a fresh list of
            // links.
            get { return UrlHelper!=null && UrlHelper.RequestHeaderContainsValue("Accept", "application/vnd.soltetec.hateoas+json") ? CreateLinks() : null; }
            set => _links = value;
        }

        protected LinkedResourceBase(IUrlHelper urlHelper) => UrlHelper = urlHelper;

        protected LinkedResourceBase() { }
    }
}
