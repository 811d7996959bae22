/*
 * Builds each test's SQLite company file from the stub company script, the module schema and the
 * test's own rows. Tests reach the file either through Connect, which goes via the stub Company
 * and BxSBODITransaction, or through Open, which wraps a connection in BxADONETTransaction. Query
 * reads results back on a separate Microsoft.Data.Sqlite connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using BxDALforADONET;
using BxDALforSBODIAPI;
using Microsoft.Data.Sqlite;
using SAPbobsCOM;
using SqlServer;

namespace BxPPSDALModules.Tests
{
    // The tests' one database helper: a fresh company database file a test, and the host's part around it.
    internal static class TestCompany
    {
        public static string Create(string rows)
        {
            // The GUID keeps tests from sharing a file; nothing here deletes the files.
            string file = Path.Combine(Path.GetTempPath(), "BxPPS-" + Guid.NewGuid() + ".db");
            // The company script runs first and Schema.sql next, so the test rows can fill tables
            // from both; all of it runs as one batch, and an empty rows string just gives empty
            // tables.
            Query(file, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SAPbobsCOM", "Company.sql"))
                + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")) + rows);
            return file;
        }

        public static BxSBODITransaction Connect(string file)
        {
            Company company = new Company { CompanyDB = file };
            // Connect opens the stub's connection, which the transaction needs.
            company.Connect();
            return new BxSBODITransaction(company);
        }

        /// <summary>
        /// Unlike the company from Connect, this connection string does not add Foreign Keys=True.
        /// </summary>
        public static BxADONETTransaction Open(string file) => new BxADONETTransaction(new SqlServerConnection("Data Source=" + file));

        /// <summary>
        /// Arguments alternate, a column name and then its value. A list of odd length fails on the
        /// last name, and a name that is not a string fails its cast.
        /// </summary>
        public static void AddRow(DataTable table, params object[] namesAndValues)
        {
            DataRow row = table.NewRow();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                row[(string)namesAndValues[i]] = namesAndValues[i + 1];
            table.Rows.Add(row);
        }

        // the rows the statements give: fields joined by '|', rows by a new line
        public static string Query(string file, string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    List<string> rows = new List<string>();
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
                    return string.Join("\n", rows);
                }
            }
        }
    }
}
