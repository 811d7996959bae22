/*
 * Drives the goods-receipt methods of BxPPSDALModule through the DI-API transaction from
 * TestCompany.Connect, then reads the written tables back with plain SQL. ProductionOrder10 seeds
 * order 10 for product P1 with distribution rule DR1, plus the rows a 12.5 price comes from. The
 * tests cover a full main-product receipt with a rejected line and a batch, the shorter overloads
 * under perpetual inventory, by- and unplanned-product receipts with serials, and refused
 * receipts.
 */
using System;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;
using static BxPPSDALModules.Tests.TestCompany;

namespace BxPPSDALModules.Tests
{
    public class ReceiptTests
    {
        private const string ProductionOrder10 = "INSERT INTO OWOR VALUES (10, 'P1', 'DR1'); INSERT INTO OITT VALUES ('P1', 2); INSERT INTO ITM1 VALUES ('P1', 2, 12.5);";
        private readonly DateTime docDate = new DateTime(2026, 3, 1);
        private readonly DateTime postingDate = new DateTime(2026, 3, 2);
        private readonly BxPPSDALModule module = new BxPPSDALModule();

        /// <summary>
        /// One main-product row naming only order, quantity and warehouse W1; tests add rows to it
        /// or pass it as is.
        /// </summary>
        private static BxPPSDataSet.ReceiptFromProductionMainProductLineRequestDataTable MainProductLine(int productionOrder, decimal quantity)
        {
            var lines = new BxPPSDataSet.ReceiptFromProductionMainProductLineRequestDataTable();
            AddRow(lines, "ProductionOrderDocNumTrans", productionOrder, "QuantityTrans", quantity, "WarehouseTrans", "W1");
            return lines;
        }

        [Fact]
        public void MainProductReceiptPostsLinesOnTheProductionOrderWithPriceRuleAndBatch()
        {
            string db = Create(ProductionOrder10);
            var lines = MainProductLine(10, 4m);
            AddRow(lines, "ProductionOrderDocNumTrans", 10, "ProductionOrderDocLineTrans", 1, "QuantityTrans", 1m, "RejectedTrans", true);
            var batches = new BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable();
            AddRow(batches, "LineNumTrans", 0, "BatchNumberTrans", "B1", "QuantityTrans", 4m);

            // The arguments 55, "2", "Comments", "Memo", series 3 and transaction type 2 come back
            // in OIGN. postingDate appears only on the batch row.
            module.ReceiptFromProductionMainProduct(Connect(db), lines, batches, 55, docDate, "2", "Comments", "Memo", true, out string error,
                postingDate, 3, (BxPPSDataSet.VVPDCTransactionTypeEnum)2);

            Assert.Null(error);
            Assert.Equal("1|2026-03-01 00:00:00|3|2|Comments|Memo|55|2", Query(db, "SELECT * FROM OIGN"));
            Assert.Equal("0|202|10||12.5|4|4|W1|DR1|C\n1|202|10|1||1|1||DR1|",
                Query(db, "SELECT LineNum, BaseType, BaseEntry, BaseLine, Price, Quantity, InvQty, WhsCode, OcrCode, TranType FROM IGN1"));
            Assert.Equal("1|0|B1|4|2026-03-02 00:00:00", Query(db, "SELECT * FROM OIBT"));
            // Each receipt also writes a [@TXCONFIG] row with U_Value 0 whose description names
            // the dummy update and then the calling method.
            Assert.StartsWith("0|DoDummyUpdateToAvoidConcurrencyProblemsForDI < ReceiptFromProductionMainProduct <", Query(db, "SELECT U_Value, U_Description FROM [@TXCONFIG]"));
        }

        [Fact]
        public void MainProductReceiptOverloadsReachTheFullOneAndPerpetualInventoryTakesNoPrice()
        {
            // PrmntInvnt 'Y' in OADM switches the company to perpetual inventory.
            string db = Create(ProductionOrder10 + "UPDATE OADM SET PrmntInvnt = 'Y';");
            var tx = Connect(db);
            var lines = MainProductLine(10, 4m);

            // Three overloads: the first gives no posting date, the second gives no transaction
            // type and the third gives neither. Document number 0 and series 0 come back empty, as
            // do the null strings.
            module.ReceiptFromProductionMainProduct(tx, lines, null, 0, docDate, null, null, null, true, out string error, 0, (BxPPSDataSet.VVPDCTransactionTypeEnum)2);
            module.ReceiptFromProductionMainProduct(tx, lines, null, 0, docDate, null, null, null, true, out error, postingDate, 0);
            module.ReceiptFromProductionMainProduct(tx, lines, null, 0, docDate, null, null, null, true, out error, 0);

            // A transaction type that is not passed is written as 0.
            Assert.Equal("1||||2\n2||||0\n3||||0", Query(db, "SELECT DocEntry, Series, Ref2, U_BXPPS_OutPuODocNum, U_BXPPS_PDCTransType FROM OIGN"));
            // Under perpetual inventory no line gets a price, but DR1 is still copied from the
            // order.
            Assert.Equal("3", Query(db, "SELECT COUNT(*) FROM IGN1 WHERE Price IS NULL AND OcrCode = 'DR1'"));
        }

        [Fact]
        public void ByOrUnplannedProductReceiptReturnsTheNewDocumentKey()
        {
            string db = Create("");
            var tx = Connect(db);
            var lines = new BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestDataTable();
            AddRow(lines, "ProductCodeTrans", "BY1", "QuantityTrans", 2m, "UnitPriceTrans", 3.5m, "AccountCodeTrans", "A1");
            AddRow(lines, "ProductCodeTrans", "UF1", "QuantityTrans", 1m, "RejectedTrans", true);
            var serials = new BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable();
            AddRow(serials, "LineNumTrans", 1, "SerialNumberTrans", "S1");

            // Both methods return the new document's DocEntry as a string key: 1, then 2 for the
            // second document.
            Assert.Equal("1", module.GoodsReceipt(tx, lines, serials, 0, docDate, null, null, null, true, out string error, 0));
            Assert.Equal("2", module.ReceiptFromProductionByOrUfProduct(tx, lines, serials, 0, docDate, null, null, null, true, out error, postingDate, 0, (BxPPSDataSet.VVPDCTransactionTypeEnum)2));

            // Neither line has a base document; only BY1 carries price and account, and the
            // rejected line gets TranType R.
            Assert.Equal("BY1||3.5|2|A1|C\nUF1|||1||R", Query(db, "SELECT ItemCode, BaseEntry, Price, Quantity, AcctCode, TranType FROM IGN1 WHERE DocEntry = 2"));
            Assert.Equal("2|1|S1", Query(db, "SELECT * FROM OSRI WHERE BaseEntry = 2"));
            // GoodsReceipt writes transaction type 0; the by-product method writes the 2 it was
            // given.
            Assert.Equal("0\n2", Query(db, "SELECT U_BXPPS_PDCTransType FROM OIGN"));
            Assert.Contains("< ReceiptFromProductionByOrUfProduct <", Query(db, "SELECT U_Description FROM [@TXCONFIG]"));
        }

        [Fact]
        public void RefusedReceiptsWriteNoDocument()
        {
            string db = Create(ProductionOrder10);
            var tx = Connect(db);

            // A zero quantity is refused with the localized L.QuantityMustBeGreaterThanZero
            // message.
            var exception = Assert.Throws<Exception>(() => module.ReceiptFromProductionMainProduct(tx, MainProductLine(10, 0m), null, 0, docDate, null, null, null, true, out _, 0));
            Assert.Equal(L.QuantityMustBeGreaterThanZero, exception.Message);

            // Order 99 does not exist, so the insert fails on a foreign key. With
            // throwExceptionOnError false that failure comes back in error, and with true the same
            // text is thrown.
            module.ReceiptFromProductionMainProduct(tx, MainProductLine(99, 1m), null, 0, docDate, null, null, null, false, out string error, 0);
            Assert.Contains("FOREIGN KEY", error);
            exception = Assert.Throws<Exception>(() => module.ReceiptFromProductionMainProduct(tx, MainProductLine(99, 1m), null, 0, docDate, null, null, null, true, out _, 0));
            Assert.Equal(error, exception.Message);

            // None of the refused calls left an OIGN row behind.
            Assert.Equal("0", Query(db, "SELECT COUNT(*) FROM OIGN"));
        }
    }
}
