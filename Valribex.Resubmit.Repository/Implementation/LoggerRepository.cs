/*
 * Writes API-call log records of type T to a database and reads them back, using stored procedures
 * named by the settable properties. LogData sends the call's URL, key, status and formatted
 * exception text, plus its parameter dictionary as a table-valued parameter built by
 * BuildDataTableWithData. GetList reads a single XML output parameter and unpacks it into T items,
 * and UpdateLogstatus sends an id and a new status. Each call opens its own DataManager in a using
 * block, so ConnectionStringName and the procedure names must be set first. LogData and
 * UpdateLogstatus turn any database exception into false, while GetList lets exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Valribex.Resubmit.BusinessObjects.Extensions;
using Valribex.Resubmit.BusinessObjects.Implementation;
using Valribex.Resubmit.Repository.Interfaces;
using Valribex.Utilities.DataAccess.Core;

namespace Valribex.Resubmit.Repository.Implementation
{
    /// <summary>
    /// The LogRequest constraint is what gives access to ApiUrl, ApiKey, Status, Exception,
    /// ParameterValues and Id in the methods below.
    /// </summary>
    public class LoggerRepository<T> : ILoggerRepository<T> where T : LogRequest, new()
    {
        public virtual string ConnectionStringName { get; set; }

        public virtual string StoredProcedureNameAddLogData { get; set; }

        public virtual string StoredProcedureNameUpdateLogData { get; set; }

        public virtual string StoredProcedureNameGetData { get; set; }

        public int MaxFailedCount { get; set; }

        public virtual bool LogData(T logRequest)
        {
            // The whitespace test alone already covers the empty case, and returning false here
            // means missing configuration looks the same to the caller as a failed write.
            if (string.IsNullOrEmpty(this.StoredProcedureNameAddLogData) ||
                string.IsNullOrWhiteSpace(this.StoredProcedureNameAddLogData))
            {
                return false;
            }

            // Built before the try block, so an exception while filling the table, such as from a
            // null ParameterValues dictionary, reaches the caller instead of becoming false.
            var dataTable = BuildDataTableWithData(logRequest.ParameterValues);
            var isSuccess = true;

            try
            {
                using (var dataManager = new DataManager(this.StoredProcedureNameAddLogData, this.ConnectionStringName))
                {
                    dataManager.Add("@ApiUrl", SqlDbType.VarChar, 500, ParameterDirection.Input, logRequest.ApiUrl);
                    dataManager.Add("@ApiKey", SqlDbType.VarChar, 255, ParameterDirection.Input, logRequest.ApiKey);
                    dataManager.Add("@Status", SqlDbType.Int, ParameterDirection.Input, logRequest.Status);
                    // A size of -1 maps to varchar(max), and a null Exception sends a null
                    // message.
                    dataManager.Add("@ExceptionMessage", SqlDbType.VarChar, -1, ParameterDirection.Input,
                        this.BuildExceptionMessage(logRequest.Exception));

                    // The Structured parameter sends the whole DataTable at once, so TypeName and
                    // the table's two string columns must match the table type defined on the
                    // server.
                    var sqlParameter = new SqlParameter()
                    {
                        ParameterName = "@DataTable", 
                        SqlDbType = SqlDbType.Structured,
                        TypeName = "[DATA].[ApiInputParameters]",
                        Direction = ParameterDirection.Input,
                        Value = dataTable
                    };

                    dataManager.Add(sqlParameter);

                    dataManager.ExecuteNonQuery();
                }
            }
            catch
            {
                // Every exception, including connection or procedure errors, becomes a false
                // result with no detail kept.
                isSuccess = false;
            }

            // Runs after the using block whether the call succeeded or failed.
            dataTable?.Dispose();

            return isSuccess;
        }

        /// <summary>
        /// Parts are joined with no separators, so Message "x" and StackTrace "y" give "Message -
        /// xStackTrace - y". Only the first inner exception's message is added, not its stack trace
        /// or deeper inner exceptions.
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

        public virtual List<T> GetList()
        {
            var result = new List<T>();

            using (var dataManager = new DataManager(this.StoredProcedureNameGetData, this.ConnectionStringName))
            {
                // The procedure returns its data only through this XML output parameter.
                dataManager.Add("@Xml", SqlDbType.Xml, ParameterDirection.Output);

                dataManager.ExecuteNonQuery();

                // A database null comes back as DBNull, whose ToString is empty, so a null or
                // blank output leaves the list empty.
                if (!string.IsNullOrEmpty(dataManager["@Xml"].Value.ToString()) && !string.IsNullOrWhiteSpace(dataManager["@Xml"].Value.ToString()))
                {
                    // Malformed XML makes Parse throw, and the exception reaches the caller.
                    XElement xe = XElement.Parse(dataManager["@Xml"].Value.ToString());

                    result.UnpackXml<T>(xe);
                }
            }

            return result;
        }

        public virtual bool UpdateLogstatus(T logRequest)
        {
            var isSuccess = true;

            try
            {
                using (var dataManager = new DataManager(this.StoredProcedureNameUpdateLogData, this.ConnectionStringName))
                {
                    // The id is sent as varchar(500), not as an integer.
                    dataManager.Add("@ResubmitId", SqlDbType.VarChar, 500, ParameterDirection.Input, logRequest.Id);
                    dataManager.Add("@Status", SqlDbType.Int, ParameterDirection.Input, logRequest.Status);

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
        /// This function build a datatable with predefined columns called ParameterName and ParameterValue
        /// </summary>
        public virtual DataTable BuildDataTableWithData(Dictionary<string, string> dataList)
        {
            // Each call creates new DataColumn objects, because a column can belong to only one
            // DataTable at a time.
            var columns = new List<DataColumn>
            {
                new DataColumn("ParameterName", typeof(string)),
                new DataColumn("ParameterValue", typeof(string))
            };

            var newDataTable = this.CreateDataTable(columns);

            // Each key/value pair becomes one row, and an empty dictionary gives a table with the
            // two columns and no rows.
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
        /// Columns are added in list order, which sets the column order the table-valued parameter
        /// relies on.
        /// </summary>
        public virtual DataTable CreateDataTable(List<DataColumn> columns)
        {
            var dataTable = new DataTable();

            foreach (var column in columns)
            {
                dataTable.Columns.Add(column);
            }

            return dataTable;
        }
    }
}
