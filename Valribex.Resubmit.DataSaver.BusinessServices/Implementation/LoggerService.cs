/*
 * Runs a logger repository's synchronous LogData call on the thread pool through Task.Run and
 * returns its bool result as an awaitable task, with the repository injected through the
 * constructor.
 */
using Valribex.Resubmit.DataSaver.BusinessServices.Interfaces;
using Valribex.Resubmit.Repository.Interfaces;
using System.Threading.Tasks;

namespace Valribex.Resubmit.DataSaver.BusinessServices.Implementation
{
    public class LoggerService<T> : ILoggerService<T>
    {
        #region Properties
        public ILoggerRepository<T> LoggerRepository { get; set; }
        public T Request { get; set; }
        #endregion

        #region Constructor
        public LoggerService(ILoggerRepository<T> loggeRepository)
        {
            this.LoggerRepository = loggeRepository;
        }
        #endregion

        /// <summary>
        /// Logs whatever Request holds when the task runs, so set it first; if it was never set,
        /// default(T) is passed.
        /// </summary>
        public virtual async Task<bool> LogData()
        {
            return await Task.Run(() =>
            {
                return this.LoggerRepository.LogData(Request);
            });
        }

        public virtual async Task<bool> LogData(T request)
        {
            return await Task.Run(() =>
            {
                return this.LoggerRepository.LogData(request);
            });
        }
    }
}
