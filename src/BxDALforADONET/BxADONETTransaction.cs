/*
 * Runs commands on an ADO.NET connection inside one transaction. BxADONETTransaction opens the
 * connection only when it is not already open and begins the transaction. BxSqlCommand takes its
 * connection and transaction from any BxIADONETTransaction, so every command it runs joins that
 * transaction. BxSQLDataReader wraps a reader such as the one ExecuteReader returns, and maps null
 * dates to BxCoreUtility.NULL_Date.
 */
using System;
using System.Data;
using System.Data.Common;
using BxDALInterfaces;
using BxLibCore;

namespace BxDALforADONET
{
    // The caller's transaction on any ADO.NET connection: opens it and begins; not committed, it is rolled back on Dispose, which closes a connection it opened.
    public class BxADONETTransaction : BxIADONETTransaction, IDisposable
    {
        /// <summary>
        /// True only when the constructor found the connection in a state other than Open; Dispose
        /// closes the connection only then, so a connection the caller opened stays open
        /// afterwards.
        /// </summary>
        private readonly bool openedHere;

        public BxADONETTransaction(DbConnection connection)
        {
            this.openedHere = connection.State != ConnectionState.Open;
            if (this.openedHere)
                connection.Open();
            this.Connection = connection;
            // BeginTransaction needs an open connection, so it comes after the open step.
            this.Transaction = connection.BeginTransaction();
        }

        public DbConnection Connection { get; }
        public DbTransaction Transaction { get; }

        public void Commit() => this.Transaction.Commit();

        public void Dispose()
        {
            // The transaction is released first, while its connection is still open.
            this.Transaction.Dispose();
            if (this.openedHere)
                this.Connection.Close();
        }
    }

    public class BxSqlCommand : IDisposable
    {
        private readonly DbCommand command;

        /// <summary>
        /// Setting Transaction is what runs the command inside the caller's transaction rather than
        /// beside it on the same connection.
        /// </summary>
        public BxSqlCommand(string commandText, BxIADONETTransaction tx)
        {
            this.command = tx.Connection.CreateCommand();
            this.command.CommandText = commandText;
            this.command.Transaction = tx.Transaction;
        }

        /// <summary>
        /// This form throws every database error.
        /// </summary>
        public object ExecuteScalar() => this.ExecuteScalar(true);

        // without throwExceptionOnError a failing command gives null
        public object ExecuteScalar(bool throwExceptionOnError)
        {
            try
            {
                // Only a DbException is turned into null, and only when throwExceptionOnError is
                // false; other exceptions always propagate. A null result can also mean the query
                // gave no row.
                return this.command.ExecuteScalar();
            }
            catch (DbException) when (!throwExceptionOnError)
            {
                return null;
            }
        }

        public int ExecuteNonQuery() => this.command.ExecuteNonQuery();

        public DbDataReader ExecuteReader() => this.command.ExecuteReader();

        public void Dispose() => this.command.Dispose();
    }

    public class BxSQLDataReader : IDisposable
    {
        public BxSQLDataReader(DbDataReader dataReader)
        {
            this.DataReader = dataReader;
        }

        public DbDataReader DataReader { get; }

        /// <summary>
        /// IsDBNull is checked first, so a null column gives BxCoreUtility.NULL_Date and never
        /// reaches GetDateTime.
        /// </summary>
        public DateTime GetValueDate(int i) => this.DataReader.IsDBNull(i) ? BxCoreUtility.NULL_Date : this.DataReader.GetDateTime(i);

        public void Dispose() => this.DataReader.Dispose();
    }
}
