/*
 * Declares the typed tables of the module. Request tables are filled by callers and passed in. The
 * other tables carry a database table's name and column names, so QueryDataTable builds its SELECT
 * from them and where clauses can name their DataColumn fields. Me holds one shared instance of
 * each database table declared here, with ItemsDataTable and MaCCSchemaDataTable each used for two
 * tables. Row classes read values through casting properties, so value-typed request columns carry
 * defaults, while string properties use "as" and give null for DBNull.
 */
using System.Data;
using BxLibCore;

namespace BxPPSDataSets
{
    // The add-on's tables: SAP's own keep SAP's names, the add-on's are SAP user tables [@BXPPS_...] with U_ columns.
    public class BxPPSDataSet : DataSet
    {
        /// <summary>
        /// Static and created once, so rows added to its tables are seen by every user of Me.
        /// </summary>
        public static BxPPSDataSet Me { get; } = new BxPPSDataSet();

        public ProductionOrdersDataTable ProductionOrders { get; } = new ProductionOrdersDataTable();
        public ProductTreesDataTable ProductTrees { get; } = new ProductTreesDataTable();
        public GoodsReceiptDataTable GoodsReceipt { get; } = new GoodsReceiptDataTable();
        /// <summary>
        /// One class serves OITM and OITB, so the same two user-field columns address either table,
        /// depending on the instance.
        /// </summary>
        public ItemsDataTable Items { get; } = new ItemsDataTable("OITM");
        public ItemsDataTable ItemGroup { get; } = new ItemsDataTable("OITB");
        /// <summary>
        /// The cost and price schema tables share one class that differs only in table name.
        /// </summary>
        public MaCCSchemaDataTable MaCCCostSchema { get; } = new MaCCSchemaDataTable("@BXPPS_MACCCS");
        public MaCCCostSchemaLineDataTable MaCCCostSchemaLine { get; } = new MaCCCostSchemaLineDataTable();
        public MaCCCostAmountDataTable MaCCCostAmount { get; } = new MaCCCostAmountDataTable();
        public MaCCSchemaDataTable MaCCPriceSchema { get; } = new MaCCSchemaDataTable("@BXPPS_MACCPS");
        public MaCCPriceSchemaLineDataTable MaCCPriceSchemaLine { get; } = new MaCCPriceSchemaLineDataTable();
        public ResourceAllocationDataTable ResourceAllocation { get; } = new ResourceAllocationDataTable();

        public enum VVPDCTransactionTypeEnum
        {
            PDCTransactionType_Prinemex
        }

        public static class VVPDCTransactionType
        {
            /// <summary>
            /// Gives the member's position, so PDCTransactionType_Prinemex is stored as 0, the same
            /// number IsEmpty(int) treats as unset. A member added before it would change that
            /// stored number.
            /// </summary>
            public static int ToInt(VVPDCTransactionTypeEnum value) => (int)value;
        }

        // Request columns read without a null check have a default value.
        public class ReceiptLineRequestDataTable<TRow> : BxDataTable<TRow> where TRow : ReceiptLineRequestRow
        {
            /// <summary>
            /// The base constructor runs before the derived one, so these five columns come first
            /// in Rows.Add(values). An example is (4m, false, null, "W1", null, 10), where 10 lands
            /// in ProductionOrderDocNumTrans.
            /// </summary>
            public ReceiptLineRequestDataTable(string tableName) : base(tableName)
            {
                // These defaults keep the casts in QuantityTrans and RejectedTrans from failing on
                // rows that leave the values unset.
                this.Column("QuantityTrans", typeof(decimal), 0m);
                this.Column("RejectedTrans", typeof(bool), false);
                // The string columns need no default, because their properties turn DBNull into
                // null.
                this.Column("AccountCodeTrans");
                this.Column("WarehouseTrans");
                this.Column("CostingCodeTrans");
            }
        }

        public class ReceiptLineRequestRow : DataRow
        {
            /// <summary>
            /// BxDataTable reaches this protected internal constructor through reflection when the
            /// table creates a row.
            /// </summary>
            protected internal ReceiptLineRequestRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// An explicit cast that throws InvalidCastException if the value is DBNull.
            /// </summary>
            public decimal QuantityTrans => (decimal)this["QuantityTrans"];
            public bool RejectedTrans => (bool)this["RejectedTrans"];
            public string AccountCodeTrans => this["AccountCodeTrans"] as string;
            public string WarehouseTrans => this["WarehouseTrans"] as string;
            public string CostingCodeTrans => this["CostingCodeTrans"] as string;
        }

        public class ReceiptFromProductionMainProductLineRequestDataTable : ReceiptLineRequestDataTable<ReceiptFromProductionMainProductLineRequestRow>
        {
            public ReceiptFromProductionMainProductLineRequestDataTable() : base("ReceiptFromProductionMainProductLineRequest")
            {
                // Defaults to 0, which IsEmpty(int) reads as "no production order".
                this.Column("ProductionOrderDocNumTrans", typeof(int), 0);
                // There is no default, so the value stays DBNull unless it is set.
                // ProductionOrderDocLineTrans casts and throws on DBNull, so callers check
                // IsProductionOrderDocLineTransNull first.
                this.Column("ProductionOrderDocLineTrans", typeof(int));
            }
        }

        public class ReceiptFromProductionMainProductLineRequestRow : ReceiptLineRequestRow
        {
            internal ReceiptFromProductionMainProductLineRequestRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ProductionOrderDocNumTrans => (int)this["ProductionOrderDocNumTrans"];
            public int ProductionOrderDocLineTrans => (int)this["ProductionOrderDocLineTrans"];

            public bool IsProductionOrderDocLineTransNull() => this.IsNull("ProductionOrderDocLineTrans");
        }

        public class ReceiptFromProductionByOrUfProductLineRequestDataTable : ReceiptLineRequestDataTable<ReceiptFromProductionByOrUfProductLineRequestRow>
        {
            /// <summary>
            /// Adds a product code, null when unset, and a unit price that defaults to 0.
            /// </summary>
            public ReceiptFromProductionByOrUfProductLineRequestDataTable() : base("ReceiptFromProductionByOrUfProductLineRequest")
            {
                this.Column("ProductCodeTrans");
                this.Column("UnitPriceTrans", typeof(decimal), 0m);
            }
        }

        public class ReceiptFromProductionByOrUfProductLineRequestRow : ReceiptLineRequestRow
        {
            internal ReceiptFromProductionByOrUfProductLineRequestRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ProductCodeTrans => this["ProductCodeTrans"] as string;
            public decimal UnitPriceTrans => (decimal)this["UnitPriceTrans"];
        }

        // A serial number, or a batch with its quantity, for the request line at LineNumTrans.
        public class IssueReceiptLineSerialBatchRequestDataTable : BxDataTable<IssueReceiptLineSerialBatchRequestRow>
        {
            /// <summary>
            /// Each row is tied to one request line by LineNumTrans, compared with the request
            /// row's position in its table.
            /// </summary>
            public IssueReceiptLineSerialBatchRequestDataTable() : base("IssueReceiptLineSerialBatchRequest")
            {
                // With the default of 0, a row that leaves LineNumTrans unset goes with the first
                // request line.
                this.Column("LineNumTrans", typeof(int), 0);
                this.Column("SerialNumberTrans");
                this.Column("BatchNumberTrans");
                // Read only for batch rows; rows with a serial number ignore it.
                this.Column("QuantityTrans", typeof(decimal), 0m);
            }
        }

        public class IssueReceiptLineSerialBatchRequestRow : DataRow
        {
            internal IssueReceiptLineSerialBatchRequestRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int LineNumTrans => (int)this["LineNumTrans"];
            public string SerialNumberTrans => this["SerialNumberTrans"] as string;
            public string BatchNumberTrans => this["BatchNumberTrans"] as string;
            public decimal QuantityTrans => (decimal)this["QuantityTrans"];
        }

        public class ProductionOrdersDataTable : BxDataTable<ProductionOrdersRow>
        {
            /// <summary>
            /// The column fields let code name columns without string literals:
            /// ClauseEQ(AbsoluteEntrySBOColumn, 10) gives "[DocEntry] = 10".
            /// </summary>
            public readonly DataColumn AbsoluteEntrySBOColumn, ItemNoSBOColumn, DistributionRuleSBOColumn;

            public ProductionOrdersDataTable() : base("OWOR")
            {
                this.AbsoluteEntrySBOColumn = this.Column("DocEntry", typeof(int));
                this.ItemNoSBOColumn = this.Column("ItemCode");
                this.DistributionRuleSBOColumn = this.Column("OcrCode");
            }
        }

        public class ProductionOrdersRow : DataRow
        {
            internal ProductionOrdersRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Casts to int and throws on DBNull. DistributionRuleSBO gives null instead.
            /// </summary>
            public int AbsoluteEntrySBO => (int)this["DocEntry"];
            public string DistributionRuleSBO => this["OcrCode"] as string;
        }

        public class ProductTreesDataTable : BxDataTable<DataRow>
        {
            /// <summary>
            /// Rows here are plain DataRows, so values are read through these column fields.
            /// </summary>
            public readonly DataColumn CodeColumn, PriceListSBOColumn;

            public ProductTreesDataTable() : base("OITT")
            {
                this.CodeColumn = this.Column("Code");
                this.PriceListSBOColumn = this.Column("PriceList", typeof(int));
            }
        }

        public class GoodsReceiptDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn OutsourcingPuODocNumberColumn, PDCTransactionTypeColumn;

            /// <summary>
            /// Only the two user fields are declared, so a QueryDataTable on OIGN selects just
            /// these two int columns.
            /// </summary>
            public GoodsReceiptDataTable() : base("OIGN")
            {
                this.OutsourcingPuODocNumberColumn = this.Column("U_BXPPS_OutPuODocNum", typeof(int));
                this.PDCTransactionTypeColumn = this.Column("U_BXPPS_PDCTransType", typeof(int));
            }
        }

        public class ItemsDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn CostSchemaColumn, PriceSchemaColumn;

            /// <summary>
            /// Only the two user fields are declared, so a query through this table selects neither
            /// the item code nor any other SAP column.
            /// </summary>
            public ItemsDataTable(string tableName) : base(tableName)
            {
                this.CostSchemaColumn = this.Column("U_BXPPS_CostSchema");
                this.PriceSchemaColumn = this.Column("U_BXPPS_PriceSchema");
            }
        }

        public class MaCCSchemaDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn CodeColumn;

            public MaCCSchemaDataTable(string tableName) : base(tableName)
            {
                this.CodeColumn = this.Column("Code");
            }
        }

        public class MaCCCostSchemaLineDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn CostSchemaColumn, CostType0Column, CostType1Column, CostType2Column, CostType3Column, CostType4Column,
                CostType5Column, CostType6Column, CostType7Column, CostType8Column, CostType9Column;

            /// <summary>
            /// QueryDataTable on this table selects exactly these eleven columns: the schema column
            /// and cost types 0 to 9.
            /// </summary>
            public MaCCCostSchemaLineDataTable() : base("@BXPPS_MACCCSL")
            {
                this.CostSchemaColumn = this.Column("U_CostSchema");
                this.CostType0Column = this.Column("U_CostType0");
                this.CostType1Column = this.Column("U_CostType1");
                this.CostType2Column = this.Column("U_CostType2");
                this.CostType3Column = this.Column("U_CostType3");
                this.CostType4Column = this.Column("U_CostType4");
                this.CostType5Column = this.Column("U_CostType5");
                this.CostType6Column = this.Column("U_CostType6");
                this.CostType7Column = this.Column("U_CostType7");
                this.CostType8Column = this.Column("U_CostType8");
                this.CostType9Column = this.Column("U_CostType9");
            }
        }

        public class MaCCCostAmountDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn CostTypeColumn;

            /// <summary>
            /// Declares only the cost type column of the cost amount table.
            /// </summary>
            public MaCCCostAmountDataTable() : base("@BXPPS_MACCCA")
            {
                this.CostTypeColumn = this.Column("U_CostType");
            }
        }

        public class MaCCPriceSchemaLineDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn PriceSchemaColumn;

            public MaCCPriceSchemaLineDataTable() : base("@BXPPS_MACCPSL")
            {
                this.PriceSchemaColumn = this.Column("U_PriceSchema");
            }
        }

        public class ResourceAllocationDataTable : BxDataTable<DataRow>
        {
            public readonly DataColumn ProductionOrderDocNumColumn, DateFromColumn, DateToColumn;

            public ResourceAllocationDataTable() : base("@BXPPS_RESALLOC")
            {
                // The production order number is an int; the two dates are DateTime columns.
                this.ProductionOrderDocNumColumn = this.Column("U_PODocNum", typeof(int));
                this.DateFromColumn = this.Column("U_DateFrom", typeof(System.DateTime));
                this.DateToColumn = this.Column("U_DateTo", typeof(System.DateTime));
            }
        }
    }
}
