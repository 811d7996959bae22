// Stand-in for SAP Business One's DI API: the recordset of a query, and the fields of a row or of a document's user fields.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace SAPbobsCOM
{
    public class Recordset
    {
        private readonly Company company;
        private readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        private int position;

        internal Recordset(Company company)
        {
            this.company = company;
        }

        public bool EoF => this.position >= this.rows.Count;

        public Fields Fields => new Fields(this.rows[this.position]);

        public void MoveNext() => this.position++;

        public void DoQuery(string QueryStr)
        {
            this.rows.Clear();
            this.position = 0;
            using (SqliteCommand command = this.company.Connection.CreateCommand())
            {
                command.CommandText = QueryStr;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        this.rows.Add(row);
                    }
                }
            }
        }
    }

    public class Fields
    {
        private readonly Dictionary<string, object> values;

        internal Fields(Dictionary<string, object> values)
        {
            this.values = values;
        }

        /// <summary>
        /// Only a field name works as the index here, since a number fails the cast with an
        /// InvalidCastException, whereas the DI API's Fields.Item also takes a column position.
        /// </summary>
        public Field Item(object Index) => new Field(this.values, (string)Index);
    }

    public class Field
    {
        private readonly Dictionary<string, object> values;
        private readonly string name;

        internal Field(Dictionary<string, object> values, string name)
        {
            this.values = values;
            this.name = name;
        }

        public object Value
        {
            get => this.values[this.name];
            set => this.values[this.name] = value;
        }
    }
}
