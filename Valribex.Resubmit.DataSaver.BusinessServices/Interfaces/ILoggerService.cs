/*
 * Contract for an awaitable logger over a generic request type, exposing its repository and a
 * stored request alongside both LogData forms.
 */
using Valribex.Resubmit.Repository.Interfaces;
using System.Threading.Tasks;

namespace Valribex.Resubmit.DataSaver.BusinessServices.Interfaces
{
    public interface ILoggerService<T>
    {
        #region Properties
        ILoggerRepository<T> LoggerRepository { get; set; }
        T Request { get; set; }
        #endregion

        Task<bool> LogData();
        Task<bool> LogData(T request);
    }
}
