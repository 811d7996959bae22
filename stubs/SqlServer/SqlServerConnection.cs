// Stand-in for SQL Server, the add-on's company database: SQLite in-process (Microsoft.Data.Sqlite) taking the T-SQL the add-on sends.
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public class SqlServerConnection : SqliteConnection
    {
        private bool noExec;

        public SqlServerConnection(string connectionString) : base(connectionString)
        {
        }

        public override SqliteCommand CreateCommand()
        {
            return new SqlServerCommand { Connection = this, Transaction = this.Transaction };
        }

        private class SqlServerCommand : SqliteCommand
        {
            public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
            {
                SqlServerConnection connection = (SqlServerConnection)this.Connection;
                // Table hints such as WITH (NOLOCK) are removed before SQLite sees the text, so
                // hints SQL Server would honor have no effect.
                string sql = Regex.Replace(this.CommandText, @"\bWITH\s*\([^)]*\)", "", RegexOptions.IgnoreCase);
                Match noExec = Regex.Match(sql, @"^\s*SET\s+NOEXEC\s+(ON|OFF)\s*;?\s*$", RegexOptions.IgnoreCase);
                if (noExec.Success)
                {
                    connection.noExec = noExec.Groups[1].Value.ToUpperInvariant() == "ON";
                    sql = "SELECT NULL WHERE 0";
                }
                else if (connection.noExec)
                    sql = "EXPLAIN " + sql; // compiled, not run: SQLite still reports bad syntax and unknown names
                this.CommandText = sql;
                return base.ExecuteReader(behavior);
            }
        }
    }
}
