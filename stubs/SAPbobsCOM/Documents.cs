// Stand-in for SAP Business One's DI API: a goods receipt (OIGN/IGN1) with its lines, batches and serials.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SAPbobsCOM
{
    public class Documents
    {
        private readonly Company company;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal Documents(Company company)
        {
            this.company = company;
        }

        public Document_Lines Lines { get; } = new Document_Lines();
        public UserFields UserFields => new UserFields(this.values);
        public int Series { set => this.values["Series"] = value; }
        public DateTime DocDate { set => this.values["DocDate"] = value; }
        public string Reference2 { set => this.values["Ref2"] = value; }
        public string Comments { set => this.values["Comments"] = value; }
        public string JournalMemo { set => this.values["JrnlMemo"] = value; }

        /// <summary>
        /// This stub's Add always writes OIGN and IGN1 whatever document it was made for, and
        /// checks nothing beyond the SQLite table constraints. On failure it returns SQLite's error
        /// code. The DI API instead writes the tables of the document's object type, validates the
        /// document against the company's data and returns its own error codes.
        /// </summary>
        public int Add()
        {
            using (SqliteTransaction transaction = this.company.Connection.BeginTransaction())
            {
                try
                {
                    long docEntry = Insert(transaction, "OIGN", this.values);
                    for (int line = 0; line < this.Lines.Rows.Count; line++)
                    {
                        this.Lines.Rows[line]["DocEntry"] = docEntry;
                        this.Lines.Rows[line]["LineNum"] = line;
                        Insert(transaction, "IGN1", this.Lines.Rows[line]);
                        foreach (DIRows numbers in new DIRows[] { this.Lines.Batches[line], this.Lines.Serials[line] })
                        {
                            // Batch and serial entries that were added but never given values are
                            // skipped, and their BaseEntry and BaseLinNum are taken from the
                            // document and its line.
                            foreach (Dictionary<string, object> row in numbers.Rows.Where(r => r.Count > 0))
                            {
                                row["BaseEntry"] = docEntry;
                                row["BaseLinNum"] = line;
                                Insert(transaction, numbers.Table, row);
                            }
                        }
                    }
                    transaction.Commit();
                    this.company.NewObjectKey = docEntry.ToString();
                    return 0;
                }
                catch (SqliteException ex)
                {
                    this.company.LastErrorDescription = ex.Message;
                    return ex.SqliteErrorCode;
                }
            }
        }

        private static long Insert(SqliteTransaction transaction, string table, Dictionary<string, object> row)
        {
            using (SqliteCommand command = transaction.Connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", row.Keys) + ") VALUES ("
                    + string.Join(", ", row.Keys.Select(k => "$" + k)) + ") RETURNING rowid";
                foreach (KeyValuePair<string, object> value in row)
                    command.Parameters.AddWithValue("$" + value.Key, value.Value ?? DBNull.Value);
                return (long)command.ExecuteScalar();
            }
        }
    }

    // Lines, batches or serials: values go to the current row (by column), Add() starts the next; empty rows are not written.
    public class DIRows
    {
        internal readonly string Table;
        internal readonly List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>> { new Dictionary<string, object>() };

        internal DIRows(string table)
        {
            this.Table = table;
        }

        protected Dictionary<string, object> Current => this.Rows[this.Rows.Count - 1];

        public virtual void Add() => this.Rows.Add(new Dictionary<string, object>());
    }

    public class Document_Lines : DIRows
    {
        internal readonly List<BatchNumbers> Batches = new List<BatchNumbers> { new BatchNumbers() };
        internal readonly List<SerialNumbers> Serials = new List<SerialNumbers> { new SerialNumbers() };

        internal Document_Lines() : base("IGN1")
        {
        }

        public BatchNumbers BatchNumbers => this.Batches[this.Batches.Count - 1];
        public SerialNumbers SerialNumbers => this.Serials[this.Serials.Count - 1];
        public string ItemCode { set => this.Current["ItemCode"] = value; }
        public int BaseType { set => this.Current["BaseType"] = value; }
        public int BaseEntry { set => this.Current["BaseEntry"] = value; }
        public int BaseLine { set => this.Current["BaseLine"] = value; }
        public double Quantity { set => this.Current["Quantity"] = value; }
        public double InventoryQuantity { set => this.Current["InvQty"] = value; }
        public double UnitPrice { set => this.Current["Price"] = value; }
        public string AccountCode { set => this.Current["AcctCode"] = value; }
        public string WarehouseCode { set => this.Current["WhsCode"] = value; }
        public string CostingCode { set => this.Current["OcrCode"] = value; }
        public BoTransactionTypeEnum TransactionType { set => this.Current["TranType"] = value == BoTransactionTypeEnum.botrntReject ? "R" : "C"; }

        public override void Add()
        {
            base.Add();
            this.Batches.Add(new BatchNumbers());
            this.Serials.Add(new SerialNumbers());
        }
    }

    public class BatchNumbers : DIRows
    {
        internal BatchNumbers() : base("OIBT")
        {
        }

        public string BatchNumber { set => this.Current["BatchNum"] = value; }
        public double Quantity { set => this.Current["Quantity"] = value; }
        public DateTime AddmisionDate { set => this.Current["InDate"] = value; }
    }

    public class SerialNumbers : DIRows
    {
        internal SerialNumbers() : base("OSRI")
        {
        }

        public string InternalSerialNumber { set => this.Current["IntrSerial"] = value; }
    }

    public class UserFields
    {
        internal UserFields(Dictionary<string, object> values)
        {
            this.Fields = new Fields(values);
        }

        public Fields Fields { get; }
    }
}
