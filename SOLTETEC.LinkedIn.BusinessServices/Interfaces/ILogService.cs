using NLog;

namespace SOLTETEC.LinkedIn.BusinessServices.Interfaces
{
    /// <summary>
    /// Separates errors from notifications by writing to two loggers; both must be assigned by the
    /// caller before any method is called, since none creates them.
    /// </summary>
    public interface ILogService
    {
        /// <summary>
        /// Gets or sets the error logger.
        /// </summary>
        /// <value>
        /// The error logger.
        /// </value>
        Logger ErrorLogger { get; set; }

        /// <summary>
        /// Gets or sets the notification logger.
        /// </summary>
        /// <value>
        /// The notification logger.
        /// </value>
        Logger NotificationLogger { get; set; }

        /// <summary>
        /// Errors the specified exception.
        /// </summary>
        /// <param name="e">The e.</param>
        void Error(System.Exception e);

        /// <summary>
        /// Errors the specified value.
        /// </summary>
        /// <typeparam name="T">Generic Message</typeparam>
        /// <param name="value">The value.</param>
        void Error<T>(T value);

        /// <summary>
        /// Infoes the specified value.
        /// </summary>
        /// <typeparam name="T">Generic Message</typeparam>
        /// <param name="value">The value.</param>
        void Info<T>(T value);
    }
}
