/*
 * Runs SQL through SAP Business One's DI API, using recordsets the Company hands out for each
 * query. GetRecordset wraps a recordset in SBODIRecordset, which reads fields by name.
 * QueryDataTable builds a SELECT from a typed table's own TableName and column names, then copies
 * each recordset row into a new row of that table. The column names must therefore equal the
 * database's column names.
 */
using System;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using SAPbobsCOM;

namespace BxDALforSBODIAPI
{
    // A transaction through SAP Business One's DI API: its SQL runs in DI recordsets.
    public class BxSBODITransaction : BxISBODITransaction
    {
        public BxSBODITransaction(Company company)
        {
            this.Company = company;
        }

        public Company Company { get; }

        public BxDBConnectionParams DBConnectionParams { get; } = new BxDBConnectionParams();

        public TxISQLRecordset GetRecordset(string sql) => new SBODIRecordset(this.DoQuery(sql));

        private Recordset DoQuery(string sql)
        {
            Recordset recordset = (Recordset)this.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            recordset.DoQuery(sql);
            return recordset;
        }

        public T QueryDataTable<T>(string where, string orderBy) where T : DataTable, new()
        {
            T table = new T();
            // For ProductionOrdersDataTable this gives "SELECT [DocEntry], [ItemCode], [OcrCode]
            // FROM [OWOR]", which selects only the declared columns.
            string sql = "SELECT " + string.Join(", ", table.Columns.Cast<DataColumn>().Select(c => c.QDBColumnName())) + " FROM " + table.QDBTableName();
            // The where and orderBy texts are pasted in verbatim, so their values must already be
            // SQL literals, for example built with ClauseEQ.
            if (!where.IsEmpty())
                sql += " WHERE " + where;
            if (!orderBy.IsEmpty())
                sql += " ORDER BY " + orderBy;
            for (Recordset recordset = this.DoQuery(sql); !recordset.EoF; recordset.MoveNext())
            {
                DataRow row = table.NewRow();
                foreach (DataColumn column in table.Columns)
                    row[column] = recordset.Fields.Item(column.ColumnName).Value ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }

    public class SBODIRecordset : TxISQLRecordset
    {
        private readonly Recordset recordset;

        public SBODIRecordset(Recordset recordset)
        {
            this.recordset = recordset;
        }

        public bool EoF => this.recordset.EoF;

        /// <summary>
        /// Convert turns a null field value into "" here and into 0 in the two numeric readers.
        /// </summary>
        public string GetFieldString(string fieldName) => Convert.ToString(this.recordset.Fields.Item(fieldName).Value);

        public int GetFieldInt(string fieldName) => Convert.ToInt32(this.recordset.Fields.Item(fieldName).Value);

        public double GetFieldDouble(string fieldName) => Convert.ToDouble(this.recordset.Fields.Item(fieldName).Value);

        public void Dispose()
        {
        }
    }
}
