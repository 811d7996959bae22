/*
 * Company-level parts of the data module. One reads from OADM whether the company keeps perpetual
 * inventory; the other copies a request line's serial numbers and batches onto the line a DI
 * document is building.
 */
using System;
using BxDALforSBODIAPI;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSDALModules
{
    public partial class BxPPSDALModule
    {
        public virtual bool CompanyGetUsePerpetualInventory(BxIDALTransaction tx)
        {
            using (TxISQLRecordset rs = tx.GetRecordset("SELECT PrmntInvnt FROM OADM"))
            {
                // Only an exact "Y" counts. No OADM row, or a null field that reads as "", gives
                // false.
                return !rs.EoF && rs.GetFieldString("PrmntInvnt") == "Y";
            }
        }

        // Puts on DI's current line the serial numbers and batches requested for lineRequest (by its position in its table).
        protected virtual void AddSerialOrBatchNumbersToDocLine(BxPPSDataSet.ReceiptLineRequestRow lineRequest, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            SBODIBODocuments DI, BxIDALTransaction tx, bool isReceipt, DateTime postingDate)
        {
            // The link is the row's 0-based position in its own request table, not a document line
            // number: the second request row is 1. A detached row gives -1.
            int lineNum = lineRequest.Table.Rows.IndexOf(lineRequest);
            foreach (BxPPSDataSet.IssueReceiptLineSerialBatchRequestRow serialBatch in serialsBatches)
            {
                if (serialBatch.LineNumTrans != lineNum)
                    continue;
                // A row with a serial number goes in as a serial, and its batch and quantity are
                // ignored. Any other row goes in as a batch with its quantity.
                if (!serialBatch.SerialNumberTrans.IsEmpty())
                {
                    DI.Document_Lines_SerialNumbers_InternalSerialNumber = serialBatch.SerialNumberTrans;
                    DI.Document_Lines_SerialNumbers_Add();
                }
                else
                {
                    DI.Document_Lines_BatchNumbers_BatchNumber = serialBatch.BatchNumberTrans;
                    DI.Document_Lines_BatchNumbers_Quantity = serialBatch.QuantityTrans.DecimalToDouble();
                    // An admission date is given only to batches on receipts, and it is the
                    // posting date.
                    if (isReceipt)
                        DI.Document_Lines_BatchNumbers_AddmisionDate = postingDate;
                    DI.Document_Lines_BatchNumbers_Add();
                }
            }
        }
    }
}
