/*
 * Registers the AutoMapper maps between landing pages, connections and their DTOs; the
 * constructor's applicationId is captured and written into every WebhookRequest mapped from a
 * LandingPage.
 */
using AutoMapper;
using LinkedIn.BusinessObjects;
using LinkedIn.BusinessObjects.Implementations;

namespace LinkedIn.Api.Models
{
    /// <summary>
    /// The maps the controllers call; the webhook request's application id is the LinkedIn application's.
    /// </summary>
    public class MappingProfile : Profile
    {
        public MappingProfile(string applicationId)
        {
            CreateMap<LandingPage, LandingPageDto>().ReverseMap();
            CreateMap<LandingPage, LandingPagePatchDto>().ReverseMap();
            CreateMap<LandingPage, WebhookRequest>()
                .ForMember(d => d.ApplicationId, o => o.MapFrom(s => applicationId));
            CreateMap<Connection, ConnectionDto>().ReverseMap();
            // The DTO's Status is wrapped in a new Client built with only Status set, replacing
            // any Client on the target.
            CreateMap<ConnectionPutDto, Connection>()
                .ForMember(d => d.Client, o => o.MapFrom(s => new Client { Status = s.Status }));
        }
    }
}
