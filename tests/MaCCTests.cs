/*
 * Checks the MaCC methods of BxPPSDALModule against a database from TestCompany.Create, reached
 * through an ADO.NET transaction from Open. The first test seeds cost and price schemas, their
 * lines, an item and an item group. It asks which cost types and schemas are referenced, deletes
 * unreferenced ones and reads the tables back after Commit. The other tests check and evaluate
 * arithmetic expressions and read a production order's allocation bounds.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using Xunit;
using static BxPPSDALModules.Tests.TestCompany;

namespace BxPPSDALModules.Tests
{
    public class MaCCTests
    {
        private readonly BxPPSDALModule module = new BxPPSDALModule();

        [Fact]
        public void CostTypesAndSchemasInUseAreFoundAndADeleteTakesOnlyItsSchemaAndLines()
        {
            // LAB is used on a cost schema line and MAT in [@BXPPS_MACCCA]. C3 appears only on
            // item group 100 and P3 only on item I1, yet both count as referenced; C2 and P2 are
            // the only schemas nothing refers to.
            string db = Create("INSERT INTO [@BXPPS_MACCCS] VALUES ('C1'), ('C2'); INSERT INTO [@BXPPS_MACCCSL] (Code, U_CostSchema, U_CostType9) VALUES ('1', 'C1', 'LAB'), ('2', 'C2', NULL);"
                + "INSERT INTO [@BXPPS_MACCCA] VALUES ('1', 'MAT'); INSERT INTO [@BXPPS_MACCPS] VALUES ('P1'), ('P2'); INSERT INTO [@BXPPS_MACCPSL] VALUES ('1', 'P1'), ('2', 'P2');"
                + "INSERT INTO OITM VALUES ('I1', 'C1', 'P3'); INSERT INTO OITB VALUES (100, 'C3', 'P1');");
            var tx = Open(db);

            Assert.True(module.MaCCCostTypeHasReference(tx, "LAB") && module.MaCCCostTypeHasReference(tx, "MAT"));
            Assert.False(module.MaCCCostTypeHasReference(tx, "ENE"));
            Assert.True(module.MaCCCostSchemaHasReference(tx, "C1") && module.MaCCCostSchemaHasReference(tx, "C3"));
            Assert.False(module.MaCCCostSchemaHasReference(tx, "C2"));
            Assert.True(module.MaCCPriceSchemaHasReference(tx, "P1") && module.MaCCPriceSchemaHasReference(tx, "P3"));
            Assert.False(module.MaCCPriceSchemaHasReference(tx, "P2"));
            // Each delete must also remove that schema's line with Code '2', leaving the C1 and P1
            // schemas and lines that the final union lists as C1, C1, P1, P1.
            module.MaCCCostSchemaDelete(tx, "C2");
            module.MaCCPriceSchemaDelete(tx, "P2");
            // Query reads through its own connection, so the deletes have to be committed to be
            // seen there.
            tx.Commit();
            Assert.Equal("C1\nC1\nP1\nP1", Query(db, "SELECT Code FROM [@BXPPS_MACCCS] UNION ALL SELECT U_CostSchema FROM [@BXPPS_MACCCSL]"
                + " UNION ALL SELECT Code FROM [@BXPPS_MACCPS] UNION ALL SELECT U_PriceSchema FROM [@BXPPS_MACCPSL]"));
        }

        [Fact]
        public void ExpressionsAreCheckedWithoutRunningThemAndCalculated()
        {
            var tx = Open(Create(""));

            // A valid expression gives true and a null error. A bad one gives false with a message
            // naming the problem, such as the unknown name UnknownCost.
            Assert.True(module.MaCCCheckExpression(tx, "2 * (3 + 1)", out string error));
            Assert.Null(error);
            Assert.False(module.MaCCCheckExpression(tx, "2 *", out error));
            Assert.Contains("incomplete input", error);
            Assert.False(module.MaCCCheckExpression(tx, "2 * UnknownCost", out error));
            Assert.Contains("UnknownCost", error);
            // The list form gives one result per expression in input order: 2 * (3 + 1) gives 8
            // and 3 / 2.0 gives 1.5.
            Assert.Equal(7m, module.MaCCCalculateExpression(tx, "2 * 3.5"));
            Assert.Equal(new List<decimal> { 8m, 1.5m }, module.MaCCCalculateExpressionList(tx, new List<string> { "2 * (3 + 1)", "3 / 2.0" }));
        }

        [Fact]
        public void AllocationDatesAreTheOrdersEarliestStartAndLatestEnd()
        {
            // Order 7 takes its earliest start from row 2 and its latest end from row 3, so the
            // two answers come from different rows; order 8's wider range must not count.
            var tx = Open(Create("INSERT INTO [@BXPPS_RESALLOC] VALUES ('1', 7, '2026-03-05 08:00:00', '2026-03-06 12:00:00'), ('2', 7, '2026-03-02 08:00:00', '2026-03-03 12:00:00'),"
                + "('3', 7, '2026-03-04 08:00:00', '2026-03-09 12:00:00'), ('4', 8, '2026-01-01 00:00:00', '2026-12-31 00:00:00');"));

            Assert.Equal(new DateTime(2026, 3, 2, 8, 0, 0), module.ProdOrderGetFirstAllocationDate(tx, 7));
            Assert.Equal(new DateTime(2026, 3, 9, 12, 0, 0), module.ProdOrderGetLastAllocationDate(tx, 7));
            // An order with no allocations gives BxCoreUtility.NULL_Date for both bounds, not an
            // exception.
            Assert.Equal(BxCoreUtility.NULL_Date, module.ProdOrderGetFirstAllocationDate(tx, 9));
            Assert.Equal(BxCoreUtility.NULL_Date, module.ProdOrderGetLastAllocationDate(tx, 9));
        }
    }
}
