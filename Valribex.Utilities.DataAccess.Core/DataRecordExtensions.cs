/*
 * null and DBNull give default(T), and a value already of type T is returned as it is. Anything
 * else goes through Convert.ChangeType, which throws when no conversion exists. ToEnum accepts any
 * int, even one that matches no member: 7 becomes (T)7.
 */
using System;
using System.Data;

namespace Valribex.Utilities.DataAccess.Core
{
    public static class DataRecordExtensions
    {
        /// <summary>
        /// The named column as T; a database null gives default(T).
        /// </summary>
        public static T data<T>(this IDataRecord record, string name)
        {
            return ConvertTo<T>(record[name]);
        }

        public static T ToEnum<T>(this int value) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        internal static T ConvertTo<T>(object value)
        {
            if (value == null || value is DBNull) return default(T);
            if (value is T typed) return typed;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
