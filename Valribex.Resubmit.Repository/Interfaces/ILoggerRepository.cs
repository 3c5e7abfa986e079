/*
 * Defines the contract both logger repositories implement: configurable connection and procedure
 * names, a failure limit, and methods to add, list and update log records of type T, plus
 * DataTable helpers.
 */
using System.Collections.Generic;
using System.Data;
using Valribex.Resubmit.BusinessObjects.Implementation;

namespace Valribex.Resubmit.Repository.Interfaces
{
    public interface ILoggerRepository<T>
    {
        string ConnectionStringName { get; set; }

        string StoredProcedureNameAddLogData { get; set; }

        string StoredProcedureNameUpdateLogData { get; set; }

        string StoredProcedureNameGetData { get; set; }

        /// <remarks>
        /// To disable MaxFailedCount please set this property to 0 before calling LogData or UpdateLogStatus methods
        /// </remarks>
        int MaxFailedCount { get; set; }

        /// <summary>
        /// Both implementations report failure as false rather than throwing.
        /// </summary>
        bool LogData(T logRequest);

        List<T> GetList();

        bool UpdateLogstatus(T logRequest);

        DataTable BuildDataTableWithData(Dictionary<string, string> dataList);

        DataTable CreateDataTable(List<DataColumn> columns);
    }
}
