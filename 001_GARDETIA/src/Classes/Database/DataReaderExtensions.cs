/*
 * Reads a column by name or index and converts it to T. A database NULL becomes default(T): null
 * for reference and nullable types, zero or false for plain value types.
 */
using System.Data;

namespace GARDETIA.Classes.Database
{
    public static class DataReaderExtensions
    {
        public static T? GetValue<T>(this IDataRecord reader, string columnName)
        {
            object value = reader[columnName];
            // Convert.ChangeType needs the underlying type for a nullable T such as int?.
            return value == DBNull.Value ? default : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        public static T? GetValue<T>(this IDataRecord reader, int columnIdx)
        {
            object value = reader[columnIdx];
            // For example, a long 5 read as int? gives 5.
            return value == DBNull.Value? default : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
