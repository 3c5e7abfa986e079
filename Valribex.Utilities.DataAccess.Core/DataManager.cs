/*
 * Callers add input parameters, call ExecuteNonQuery, and then read results through data<T> or
 * ReturnValue. A read that comes before execution, or that names a column the function did not
 * return, gives default(T). One connection is opened on first execution and kept until Dispose, so
 * a manager can be executed more than once.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Valribex.Utilities.DataAccess.Core
{
    /// <summary>
    /// Runs one stored procedure, a PostgreSQL function whose IN parameters are the input parameters
    /// without '@' and whose OUT parameters are the output parameters (and ReturnValue), as
    /// SELECT * FROM function(name => $1, ...). Input values are always sent as typed parameters.
    /// </summary>
    public class DataManager : IDisposable
    {
        /// <summary>
        /// The function name is put into the SQL text as given, so it must already be a valid
        /// (optionally schema-qualified) identifier.
        /// </summary>
        private readonly string _procedureName;
        private readonly NpgsqlConnection _connection;
        private readonly List<NpgsqlParameter> _parameters = new List<NpgsqlParameter>();
        private readonly Dictionary<string, object> _outputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the OUT column named returnvalue. It is 0 when there is no such column or no row.
        /// </summary>
        public int ReturnValue => data<int>("ReturnValue");

        public DataManager(string procedureName, string connectionString)
        {
            _procedureName = procedureName;
            _connection = new NpgsqlConnection(connectionString);
        }

        public void Add(string name, SqlDbType type, ParameterDirection direction, object value = null)
        {
            Add(name, type, 0, direction, value);
        }

        /// <summary>
        /// Output parameters are only named here; their values come from the function's row.
        /// </summary>
        public void Add(string name, SqlDbType type, int size, ParameterDirection direction, object value = null)
        {
            // Output, InputOutput and ReturnValue parameters are dropped here, so they never
            // become arguments. Only a column of the result row can supply their value.
            if (direction != ParameterDirection.Input) return;
            var dbType = ToNpgsqlDbType(type);
            // "@Status" becomes the argument name "Status", and the value is converted to the CLR
            // type that matches the mapped database type.
            _parameters.Add(new NpgsqlParameter(name.TrimStart('@'), dbType) { Value = ToDbValue(value, dbType) });
        }

        /// <summary>
        /// Returns the number of rows the function gave.
        /// </summary>
        public int ExecuteNonQuery()
        {
            // With inputs "a" and "b" this gives "a => $1, b => $2". The names go into the SQL
            // text, and the values are bound by position, so argument order follows the order of
            // the Add calls.
            var arguments = _parameters.Select((p, i) => $"{p.ParameterName} => ${i + 1}");
            using (var command = new NpgsqlCommand($"SELECT * FROM {_procedureName}({string.Join(", ", arguments)})", _connection))
            {
                foreach (var parameter in _parameters)
                {
                    // The copies carry no name, so Npgsql binds them to $1, $2 and so on in list
                    // order, matching the placeholders built above.
                    command.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = parameter.NpgsqlDbType, Value = parameter.Value });
                }
                // Only the first call opens the connection. Later calls on the same manager reuse
                // it.
                if (_connection.State != ConnectionState.Open) _connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // No row gives 0 and leaves any outputs from an earlier execution in place.
                    if (!reader.Read()) return 0;
                    // Only the first row is read. Each column overwrites the entry of the same
                    // name, so a second execution replaces values column by column.
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        _outputs[reader.GetName(i)] = reader.GetValue(i);
                    }
                    return 1;
                }
            }
        }

        public T data<T>(string parameterName)
        {
            // TryGetValue leaves value null for an unknown name, and ConvertTo turns that null
            // into default(T).
            _outputs.TryGetValue(parameterName.TrimStart('@'), out var value);
            return DataRecordExtensions.ConvertTo<T>(value);
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        /// <summary>
        /// Every SqlDbType not listed, such as NVarChar, DateTime or Decimal, is sent as text.
        /// </summary>
        private static NpgsqlDbType ToNpgsqlDbType(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.UniqueIdentifier: return NpgsqlDbType.Uuid;
                case SqlDbType.Xml: return NpgsqlDbType.Xml;
                case SqlDbType.Bit: return NpgsqlDbType.Boolean;
                // TinyInt widens to smallint because PostgreSQL has no one-byte integer.
                case SqlDbType.TinyInt: return NpgsqlDbType.Smallint;
                case SqlDbType.Int: return NpgsqlDbType.Integer;
                case SqlDbType.BigInt: return NpgsqlDbType.Bigint;
                default: return NpgsqlDbType.Text;
            }
        }

        private static object ToDbValue(object value, NpgsqlDbType type)
        {
            // DBNull makes Npgsql send SQL NULL. A null Value would not do that.
            if (value == null) return DBNull.Value;
            switch (type)
            {
                // Convert accepts enums and numeric strings, so an enum member with number 2 is
                // sent as 2. A value outside the target range, such as 40000 for smallint, throws
                // OverflowException.
                case NpgsqlDbType.Smallint: return Convert.ToInt16(value);
                case NpgsqlDbType.Integer: return Convert.ToInt32(value);
                case NpgsqlDbType.Bigint: return Convert.ToInt64(value);
                case NpgsqlDbType.Text:
                case NpgsqlDbType.Xml: return value.ToString();
                // Uuid and Boolean values are passed on unchanged, so they must already be a Guid
                // and a bool.
                default: return value;
            }
        }
    }
}
