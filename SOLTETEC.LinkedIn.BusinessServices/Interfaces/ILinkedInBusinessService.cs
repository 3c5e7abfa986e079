/*
 * Contract for running one processing pass over configured forms.
 */
namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    public interface ILinkedInBusinessService
    {
        bool Process();
    }
}
