/*
 * Declares the typed table for the @TXCONFIG user table, where each row has a code, a value and a
 * description. The single static TxDataSet.Me holds it, and QueryDataTable can fill it.
 */
using System.Data;
using BxLibCore;

namespace TxDataSets
{
    public class TxDataSet : DataSet
    {
        public static TxDataSet Me { get; } = new TxDataSet();

        public ConfigurationDataTable Configuration { get; } = new ConfigurationDataTable();

        public class ConfigurationDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn CodeColumn, ValueColumn, DescriptionColumn;

            public ConfigurationDataTable() : base("@TXCONFIG")
            {
                // ClauseEQ(CodeColumn, "X") gives "[Code] = 'X'", a where clause that selects one
                // setting.
                this.CodeColumn = this.Column("Code");
                this.ValueColumn = this.Column("U_Value");
                this.DescriptionColumn = this.Column("U_Description");
            }
        }
    }
}
