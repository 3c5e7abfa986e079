/*
 * Groups one Connection, one Form and one FormSchedule into a single settable object.
 */
namespace LinkedIn.BusinessObjects.Implementations
{
    public class Config
    {
        public Connection Connection { get; set; }

        public Form Form { get; set; }

        public FormSchedule FormSchedule { get; set; }
    }
}
