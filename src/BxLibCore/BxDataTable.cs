/*
 * A DataTable base whose every row, including rows made by Rows.Add(values), is created as TRow,
 * so typed accessors work on all of them. The indexer and the enumerator cast rows to TRow. Column
 * declares columns in call order, with string as the default type, and that order is the position
 * order Rows.Add(values) fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace BxLibCore
{
    // Base of the typed tables: rows of type TRow, counted, indexed and enumerated as the table.
    public class BxDataTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
    {
        public BxDataTable(string tableName) : base(tableName)
        {
        }

        public int Count => this.Rows.Count;

        public TRow this[int index] => (TRow)this.Rows[index];

        public IEnumerator<TRow> GetEnumerator() => this.Rows.Cast<TRow>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            // DataTable calls this for each new row. The NonPublic flag reaches TRow's internal or
            // protected constructor that takes a DataRowBuilder, and a TRow without one fails with
            // MissingMethodException on its first row.
            return (TRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { builder }, null);
        }

        protected DataColumn Column(string name, Type type = null, object defaultValue = null)
        {
            DataColumn column = this.Columns.Add(name, type ?? typeof(string));
            // A default is set only when one is given; otherwise an unset value stays DBNull.
            if (defaultValue != null)
                column.DefaultValue = defaultValue;
            return column;
        }
    }
}
