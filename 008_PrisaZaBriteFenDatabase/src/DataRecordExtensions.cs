/*
 * Typed readers for a named column of the current data record. Each one fetches the value by name,
 * returns a fixed default for DBNull and otherwise converts it with Convert.
 */
using System;
using System.Data;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Reads one column of the current row by name. A NULL column gives the type's default value
    /// (null for a string); a missing column throws IndexOutOfRangeException.
    /// </summary>
    internal static class DataRecordExtensions
    {
        internal static long AsInt64(this IDataRecord record, string column)
        {
            var value = record[column];
            // A value of another numeric type or a numeric string is converted; one outside the
            // long range throws OverflowException.
            return value is DBNull ? 0L : Convert.ToInt64(value);
        }

        internal static int AsInt32(this IDataRecord record, string column)
        {
            var value = record[column];
            return value is DBNull ? 0 : Convert.ToInt32(value);
        }

        internal static short AsInt16(this IDataRecord record, string column)
        {
            var value = record[column];
            return value is DBNull ? (short)0 : Convert.ToInt16(value);
        }

        internal static string AsString(this IDataRecord record, string column)
        {
            var value = record[column];
            return value is DBNull ? null : Convert.ToString(value);
        }

        internal static bool AsBoolean(this IDataRecord record, string column)
        {
            var value = record[column];
            // Convert.ToBoolean reads a number as true when it is nonzero, and a string only as
            // True or False, ignoring case.
            return value is DBNull ? false : Convert.ToBoolean(value);
        }

        internal static DateTime AsDateTime(this IDataRecord record, string column)
        {
            var value = record[column];
            // A NULL column gives DateTime.MinValue.
            return value is DBNull ? default(DateTime) : Convert.ToDateTime(value);
        }

        internal static decimal AsDecimal(this IDataRecord record, string column)
        {
            var value = record[column];
            return value is DBNull ? 0m : Convert.ToDecimal(value);
        }

        internal static float AsFloat(this IDataRecord record, string column)
        {
            var value = record[column];
            return value is DBNull ? 0f : Convert.ToSingle(value);
        }

        internal static Guid AsGuid(this IDataRecord record, string column)
        {
            var value = record[column];
            // A Guid value is returned as it is; anything else goes through its string form, so
            // text that is not a Guid throws FormatException.
            return value is DBNull ? Guid.Empty : value is Guid guid ? guid : new Guid(Convert.ToString(value));
        }
    }
}
