/*
 * Declares the data-access contracts the modules code against. BxIDALTransaction runs SQL into
 * forward-only recordsets read by field name, or fills a typed DataTable straight from its
 * database table. BxISBODITransaction marks the DI API kind of transaction, and
 * BxIADONETTransaction exposes an ADO.NET connection and its transaction.
 */
using System;
using System.Data;
using System.Data.Common;

namespace BxDALInterfaces
{
    public interface BxIDALTransaction
    {
        BxDBConnectionParams DBConnectionParams { get; }

        TxISQLRecordset GetRecordset(string sql);

        // the rows of T's database table that meet the where clause (none: all rows)
        T QueryDataTable<T>(string where, string orderBy) where T : DataTable, new();
    }

    public interface BxISBODITransaction : BxIDALTransaction
    {
    }

    public interface BxIADONETTransaction
    {
        DbConnection Connection { get; }
        DbTransaction Transaction { get; }
    }

    public interface TxISQLRecordset : IDisposable
    {
        /// <summary>
        /// True once the recordset has no current row, including right away when the query gave no
        /// rows.
        /// </summary>
        bool EoF { get; }
        string GetFieldString(string fieldName);
        int GetFieldInt(string fieldName);
        double GetFieldDouble(string fieldName);
    }

    public class BxDBConnectionParams
    {
        /// <summary>
        /// Virtual, so a subclass can supply another clock than the local machine time.
        /// </summary>
        public virtual DateTime GetDateTimeNow() => DateTime.Now;
    }
}
