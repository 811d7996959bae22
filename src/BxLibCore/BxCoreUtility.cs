/*
 * Holds the helpers the modules share. Empty tests treat null, "" and zero as absent. Conversions
 * use the invariant culture. Values turn into SQL literals and names into bracket-quoted
 * identifiers, and ClauseEQ combines these into where clauses. GetCallChain names the methods on
 * the current call stack.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace BxLibCore
{
    public static class BxCoreUtility
    {
        /// <summary>
        /// Because 0 means "no value", IsEmpty cannot tell a real key of 0 from an unset one.
        /// </summary>
        public const int NULL_Int = 0;
        public static readonly DateTime NULL_Date = DateTime.MinValue;

        public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);
        public static bool IsEmpty(this int value) => value == NULL_Int;
        public static bool IsEmpty(this decimal value) => value == 0m;

        public static double DecimalToDouble(this decimal value) => (double)value;
        /// <summary>
        /// The invariant culture makes "12.5"-style text convert alike on every machine, and a null
        /// object converts to 0.
        /// </summary>
        public static int ToInt(this object value) => Convert.ToInt32(value, CultureInfo.InvariantCulture);
        public static decimal ToDecimal(this object value) => Convert.ToDecimal(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// For example, O'Brien becomes 'O''Brien' with its quote doubled, null becomes NULL, and
        /// 12.5m becomes 12.5 and never 12,5.
        /// </summary>
        public static string ToSQLString(this object value)
        {
            if (value == null)
                return "NULL";
            if (value is string text)
                return "'" + text.Replace("'", "''") + "'";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string DBTableName(this DataTable table) => table.TableName;
        public static string QDBTableName(this DataTable table) => "[" + table.TableName + "]";
        public static string DBColumnName(this DataColumn column) => column.ColumnName;
        public static string QDBColumnName(this DataColumn column) => "[" + column.ColumnName + "]";

        // column = value; a column as the value is written as that column
        public static string ClauseEQ(DataColumn column, object value)
        {
            // ClauseEQ(CostSchemaColumn, "CS1") gives "[U_BXPPS_CostSchema] = 'CS1'", and a
            // DataColumn as the value compares two columns. A null value gives "= NULL", which SQL
            // evaluates as unknown, so it matches no row.
            return column.QDBColumnName() + " = " + (value is DataColumn valueColumn ? valueColumn.QDBColumnName() : value.ToSQLString());
        }

        // the names of the methods that called the caller, nearest first
        public static string GetCallChain()
        {
            // StackTrace(1) skips only this method's frame, so the first name is GetCallChain's
            // own caller, as in "Load < Run < Main". A frame without a method adds an empty name.
            return string.Join(" < ", new StackTrace(1).GetFrames().Select(f => f.GetMethod()?.Name));
        }
    }
}
