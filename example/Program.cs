// The library's example: the host's part (a company database, SAP Business One's stand-in on it), then a receipt and a MaCC question.
using System;
using System.IO;
using BxDALforADONET;
using BxDALforSBODIAPI;
using BxPPSDALModules;
using BxPPSDataSets;
using Microsoft.Data.Sqlite;
using SAPbobsCOM;
using SqlServer;

string file = Path.Combine(Path.GetTempPath(), "BxPPSExample.db");
// File.Delete ignores a missing file, and clearing it keeps the fixed seed keys from colliding on
// a rerun.
File.Delete(file);
var database = new SqliteConnection("Data Source=" + file);
database.Open();
Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SAPbobsCOM", "Company.sql")) + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql"))
    + "INSERT INTO OWOR VALUES (10, 'P1', 'DR1'); INSERT INTO OITT VALUES ('P1', 2); INSERT INTO ITM1 VALUES ('P1', 2, 12.5);"
    + "INSERT INTO [@BXPPS_MACCCS] VALUES ('CS1'); INSERT INTO OITM VALUES ('P1', 'CS1', NULL);");

var company = new Company { CompanyDB = file };
company.Connect();
var module = new BxPPSDALModule();
var lines = new BxPPSDataSet.ReceiptFromProductionMainProductLineRequestDataTable();
lines.Rows.Add(4m, false, null, "W1", null, 10); // quantity, rejected, account, warehouse, costing code, production order
lines.Rows.Add(1m, true, null, "W1", null, 10);
module.ReceiptFromProductionMainProduct(new BxSBODITransaction(company), lines, null, 0, DateTime.Today, "2", "Example", null, false, out string error, 0);
// A null error means the receipt posted, so the new document key is read only in that case.
Console.WriteLine(error ?? "Receipt from production added: document " + company.GetNewObjectKey());
Run("SELECT 'OIGN', DocEntry, DocDate, Ref2, Comments FROM OIGN; SELECT 'IGN1', LineNum, BaseEntry, Quantity, Price, WhsCode, OcrCode, TranType FROM IGN1");

using (var tx = new BxADONETTransaction(new SqlServerConnection("Data Source=" + file)))
    Console.WriteLine("Cost schema CS1 in use: " + module.MaCCCostSchemaHasReference(tx, "CS1"));

// runs the statements and prints the rows they give
void Run(string sql)
{
    using (SqliteDataReader reader = new SqliteCommand(sql, database).ExecuteReader())
    {
        // The outer do-while walks NextResult, so each SELECT in the batch prints its own rows.
        do
            while (reader.Read())
                for (int i = 0; i < reader.FieldCount; i++)
                    Console.Write(reader.GetValue(i) + (i < reader.FieldCount - 1 ? " | " : "\n"));
        while (reader.NextResult());
    }
}
