/*
 * Declares landing page storage: Post and Patch return a status byte, and lookups go by config
 * reference or by client and target reference.
 */
namespace SOLTETEC.LinkedIn.Repository.Interfaces
{
    using System;
    using global::LinkedIn.BusinessObjects;

    public interface ILandingPageRepository
    {
        byte Post(LandingPage landingPage);

        LandingPage Get(Guid configReference);

        string Get(String clientReference, String targetReference);

        byte Patch(LandingPage data);
    }
}
