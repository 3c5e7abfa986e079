/*
 * Routes messages to two NLog loggers that callers must set beforehand: errors to ErrorLogger,
 * information to NotificationLogger.
 */
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using NLog;

namespace SOLTETEC.LinkedIn.BusinessServices.Common
{
    public class LogService : ILogService
    {
        public Logger ErrorLogger { get; set; }

        public Logger NotificationLogger { get; set; }

        public void Error<T>(T value)
        {
            ErrorLogger.Error(value);
        }

        public void Error(System.Exception e)
        {
            // Flattens the exception to message|inner message|stack trace; without an inner
            // exception the middle part is empty.
            ErrorLogger.Error(e.Message + "|" + e.InnerException?.Message + "|" + e.StackTrace);
        }

        public void Info<T>(T value)
        {
            NotificationLogger.Info(value);
        }
    }
}
