/*
 * Stores, fetches and updates message-queue log records (LogQueue) through stored procedures,
 * passing MaxFailedCount to all three of them. LogData sends the queue and exchange names, status,
 * payload, unique id, exchange type, exception text and message type. It counts as a success only
 * when the procedure's return value is positive. GetList returns an empty list when no fetch
 * procedure is configured, and otherwise maps each returned record to a LogQueue. UpdateLogstatus
 * sends an integer id and a status and reports any exception as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using Valribex.Resubmit.BusinessObjects.Extensions;
using Valribex.Resubmit.BusinessObjects.Implementation;
using Valribex.Resubmit.Repository.Interfaces;
using Valribex.Utilities.DataAccess.Core;

namespace Valribex.Resubmit.Repository.Implementation
{
    /// <summary>
    /// Implements the same interface as LoggerRepository, but with fixed queue-specific parameters
    /// and no XML or table-valued parameter.
    /// </summary>
    public class QueueLoggerRepository : ILoggerRepository<LogQueue>
    {
        public string ConnectionStringName { get; set; }
        public string StoredProcedureNameAddLogData { get; set; }
        public string StoredProcedureNameUpdateLogData { get; set; }
        public string StoredProcedureNameGetData { get; set; }

        /// <remarks>
        /// To disable MaxFailedCount please set this property to 0 before calling LogData or UpdateLogStatus methods
        /// </remarks>
        public int MaxFailedCount { get; set; }

        public virtual bool LogData(LogQueue logRequest)
        {
            if (string.IsNullOrWhiteSpace(this.StoredProcedureNameAddLogData))
            {
                return false;
            }

            // Assigned on both the success and exception paths, so no default value is needed.
            bool isUpdated;

            try
            {
                using (var dataManager = new DataManager(this.StoredProcedureNameAddLogData, this.ConnectionStringName))
                {
                    dataManager.Add("@QueueName", SqlDbType.VarChar, 200, ParameterDirection.Input, logRequest.QueueName);
                    dataManager.Add("@ExchangeName", SqlDbType.VarChar, 200, ParameterDirection.Input, logRequest.ExchangeName);
                    // Status is sent as tinyint, so its value must fit in 0 to 255.
                    dataManager.Add("@Status", SqlDbType.TinyInt, ParameterDirection.Input, logRequest.Status);
                    dataManager.Add("@LogData", SqlDbType.VarChar, -1, ParameterDirection.Input, logRequest.LogData);
                    dataManager.Add("@UniqueDataId", SqlDbType.VarChar, 200, ParameterDirection.Input, logRequest.UniqueDataId);
                    // A null exchange type is sent as "direct".
                    dataManager.Add("@ExchangeType", SqlDbType.VarChar, 20, ParameterDirection.Input, logRequest.ExchangeType ?? "direct");
                    dataManager.Add("@ExceptionMessage", SqlDbType.VarChar, -1, ParameterDirection.Input, this.BuildExceptionMessage(logRequest.Exception));
                    // The enum is cast to byte to match the tinyint parameter.
                    dataManager.Add("@MessageType", SqlDbType.TinyInt, ParameterDirection.Input, (byte)logRequest.MessageType);
                    dataManager.Add("@MaxFailedCount", SqlDbType.Int, ParameterDirection.Input, this.MaxFailedCount);

                    dataManager.ExecuteNonQuery();

                    // Success depends on the procedure's return value, not just on the absence of
                    // an exception: a return of 0 or a negative number gives false even though the
                    // call completed.
                    isUpdated = dataManager.ReturnValue > 0;
                }
            }
            catch
            {
                isUpdated = false;
            }

            return isUpdated;
        }

        public virtual List<LogQueue> GetList()
        {
            var result = new List<LogQueue>();

            // Unlike LoggerRepository.GetList, a missing procedure name yields an empty list
            // instead of a database call.
            if (string.IsNullOrWhiteSpace(this.StoredProcedureNameGetData))
            {
                return result;
            }

            using (var dataManager = new DataManager(this.StoredProcedureNameGetData, this.ConnectionStringName))
            {
                dataManager.Add("@MaxFailedCount", SqlDbType.Int, ParameterDirection.Input, this.MaxFailedCount);

                // Only these six fields are read from each record; Status, UniqueDataId and
                // Exception keep their defaults. The message type column is read as a byte and
                // converted to the MessageType enum.
                result = dataManager.GetList<LogQueue>(record => new LogQueue
                {
                    Id = record.data<int>("QueueResubmitId"),
                    LogData = record.data<string>("LogData"),
                    QueueName = record.data<string>("QueueName"),
                    ExchangeName = record.data<string>("ExchangeName"),
                    ExchangeType = record.data<string>("ExchangeType"),
                    MessageType = record.data<byte>("MessageType").ToEnum<Resubmit.BusinessObjects.Enum.MessageType>()
                }).ToList();
            }

            return result;
        }

        public virtual bool UpdateLogstatus(LogQueue logRequest)
        {
            var isSuccess = true;

            try
            {
                using (var dataManager = new DataManager(this.StoredProcedureNameUpdateLogData, this.ConnectionStringName))
                {
                    // The id is sent as int here, while the generic repository sends it as
                    // varchar.
                    dataManager.Add("@QueueResubmitId", SqlDbType.Int, ParameterDirection.Input, logRequest.Id);
                    dataManager.Add("@Status", SqlDbType.TinyInt, ParameterDirection.Input, logRequest.Status);
                    dataManager.Add("@MaxFailedCount", SqlDbType.Int, ParameterDirection.Input, this.MaxFailedCount);

                    dataManager.ExecuteNonQuery();
                }
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Fresh DataColumn objects are created on each call, because a column cannot be added to
        /// two tables.
        /// </summary>
        public DataTable BuildDataTableWithData(Dictionary<string, string> dataList)
        {
            var columns = new List<DataColumn>
            {
                new DataColumn("ParameterName", typeof(string)),
                new DataColumn("ParameterValue", typeof(string))
            };

            var newDataTable = this.CreateDataTable(columns);

            foreach (var dataItem in dataList)
            {
                var row = newDataTable.NewRow();
                row["ParameterName"] = dataItem.Key;
                row["ParameterValue"] = dataItem.Value;
                newDataTable.Rows.Add(row);
            }

            return newDataTable;
        }

        /// <summary>
        /// Adds the columns in list order to a new, empty table.
        /// </summary>
        public DataTable CreateDataTable(List<DataColumn> columns)
        {
            var dataTable = new DataTable();

            foreach (var column in columns)
            {
                dataTable.Columns.Add(column);
            }

            return dataTable;
        }

        /// <summary>
        /// Joins the message, stack trace and first inner message with no separators, and returns
        /// null when there is no exception.
        /// </summary>
        private string BuildExceptionMessage(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            var exceptionMessageStringBuilder = new StringBuilder();
            exceptionMessageStringBuilder.Append("Message - " + exception.Message);
            exceptionMessageStringBuilder.Append("StackTrace - " + exception.StackTrace);

            if (exception.InnerException != null)
            {
                exceptionMessageStringBuilder.Append("InnerException - " + exception.InnerException.Message);
            }

            return exceptionMessageStringBuilder.ToString();
        }
    }
}
