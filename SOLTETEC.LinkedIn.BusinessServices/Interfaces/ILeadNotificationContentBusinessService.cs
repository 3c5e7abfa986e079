namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// Exposes various LeadNotificationContent methods
    /// </summary>
    public interface ILeadNotificationContentBusinessService
    {

        /// <summary>
        /// Adds LeadNotificationContent to database. 
        /// </summary>
        /// <param name="data">jObject in string format containing leadgenform and authorization details.</param>
        void Add(string data);

    }
}
