/*
 * Builds SAP Business One goods receipt documents through the DI API wrapper
 * SBODIBOInventoryGenEntry, and runs SQL helpers for cost and price schemas and for production
 * order allocation dates. Both receipt builders first call
 * DoDummyUpdateToAvoidConcurrencyProblemsForDI on the same transaction. They then fill one DI line
 * per request row, set the header fields and call Add once, so the whole document is posted by a
 * single call. Thin overloads fill in a posting date from the connection's current time and a PDC
 * transaction type before reaching the full implementations. The MaCC helpers send SQL over an
 * ADO.NET transaction, and the expression helpers run caller text as a SELECT.
 */
using System;
using System.Collections.Generic;
using SAPbobsCOM;

using BxDALInterfaces;
using BxDALforADONET;
using BxDALforSBODIAPI;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using TxDataSets;

namespace BxPPSDALModules
{
    public partial class BxPPSDALModule : BxModuleBase, IDisposable
    {
        /* *** RICEVIMENTO DA PRODUZIONE / USCITA DA PRODUZIONE *** 
          Metodi per la creazione del documento di ricevimento da produzione automatizzato partendo dallo SdM. 
          L'assegnazione delle linee è attualmente ristretta ai soli prodotti principali in uscita: non è possibile
          assegnare le linee dello SdM alle componenti in immissione associate al prodotto principale in uscita.
        
          Ci sono diversi metodi (overload per gestire tutti i casi dell'utilizzo del metodo ReceiptFromProductionMainProduct, 
          sono stati mantenuti anche per poter mantenere compatibile la classe con ultime versioni rilasciate del software.
        */

        public virtual void ReceiptFromProductionMainProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionMainProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage, DateTime postingDate,
            int documentNumberingSeries, BxPPSDataSet.VVPDCTransactionTypeEnum pdcTransactionType)
        {
            /* Il postingDate (Data registrazione) è diverso dal docDate (Data documento).
             Documenting serie ha un valore a 0 se non utilizzato. */

            var poss = new BxDictionary<int, BxPPSDataSet.ProductionOrdersRow>();
            // First pass, done before any DI object exists: it caches the production order row for
            // each order whose request lines carry no order line number. The second pass reads the
            // cache only for the distribution rule.
            foreach (BxPPSDataSet.ReceiptFromProductionMainProductLineRequestRow lineRequest in lines)
            {
                // Lines that name a specific order line are skipped here, so their order enters
                // the cache only if another line of the same order has no line number.
                if (!lineRequest.IsProductionOrderDocLineTransNull())
                    continue;
                // The request's ProductionOrderDocNumTrans is matched against the order's
                // AbsoluteEntrySBO column, and the DI base entry below uses the same value.
                BxPPSDataSet.ProductionOrdersDataTable posTable = tx.QueryDataTable<BxPPSDataSet.ProductionOrdersDataTable>(
                    BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, lineRequest.ProductionOrderDocNumTrans), null);
                // An order that is not found is just left out of the cache; such a line still gets
                // a base entry, but no distribution rule from here.
                if (posTable.Count > 0)
                {
                    BxPPSDataSet.ProductionOrdersRow posRow = posTable[0];
                    // Several lines of one order are stored once. For example, three lines for
                    // entry 57 without line numbers cost three queries but leave one cache entry.
                    if (!poss.ContainsKey(posRow.AbsoluteEntrySBO))
                        poss.Add(posRow.AbsoluteEntrySBO, posRow);
                }
            }

            // Must run inside tx before the DI document is built, so that concurrent callers queue
            // on the same configuration row for the rest of the transaction.
            this.DoDummyUpdateToAvoidConcurrencyProblemsForDI(tx);

            // The cast needs tx to be a BxSBODITransaction, because only that type exposes the
            // Company the DI object is bound to; any other implementation fails here with
            // InvalidCastException.
            using (SBODIBOInventoryGenEntry DI = new SBODIBOInventoryGenEntry(((BxSBODITransaction)tx).Company))
            {
                // i runs from 1 so that i == lines.Count marks the last row, which is what the
                // Document_Lines_Add test at the end of the loop relies on.
                for (int i = 1; i <= lines.Count; i++)
                {
                    BxPPSDataSet.ReceiptFromProductionMainProductLineRequestRow lineRequest = lines[i - 1];

                    // This check throws even when throwExceptionOnError is false, and since it
                    // comes before DI.Add, no document is posted if any row fails it.
                    if (lineRequest.QuantityTrans <= 0.0m)
                        throw new Exception(L.QuantityMustBeGreaterThanZero); // non è possibile mandare a magazzino una quantità negativa tramite DI API
                    
                    // Every line is linked to a production order: the base type is fixed and the
                    // base entry is the order's absolute entry.
                    DI.Document_Lines_BaseType = SBODIBODocuments.Document_Lines_BaseTypeEnum.Document_Lines_BaseType_ProductionOrder;
                    DI.Document_Lines_BaseEntry = lineRequest.ProductionOrderDocNumTrans;

                    // Filled only by the TryGetValue call further down, and read only when that
                    // call finds the order.
                    BxPPSDataSet.ProductionOrdersRow posRow_filter; // viene assegnata

                    // With a known order line the DI line is tied to it and no price is set.
                    // Without one, the line gets a normal or rejected transaction type and may get
                    // a list price.
                    if (!lineRequest.IsProductionOrderDocLineTransNull())
                        DI.Document_Lines_BaseLine = lineRequest.ProductionOrderDocLineTrans;
                    else
                    {
                        DI.Document_Lines_TransactionType = lineRequest.RejectedTrans ? SBODIVVBoTransactionTypeEnum.SBODIVVBO_TransactionType_Rejected : SBODIVVBoTransactionTypeEnum.SBODIVVBO_TransactionType_Normal;

                        #region aggiornamento prezzo
                        // The price lookup runs only when the company does not use perpetual
                        // inventory. With perpetual inventory the unit price is left to DI.
                        bool usePerpetualInventory = this.CompanyGetUsePerpetualInventory(tx);
                        if (!usePerpetualInventory)
                        {
                            string productCode = null;

                            // Three lookups in a row: the order's item, then that item's price
                            // list in the product tree, then the item's price in that list. Each
                            // step runs only if the one before it found a value.
                            string sql = "SELECT " + BxCoreUtility.QDBColumnName(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn) + " FROM " + BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductionOrders);
                            sql += " WHERE " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, lineRequest.ProductionOrderDocNumTrans);

                            //cerco il codice del prodotto di livello più alto associato all'ordine di produzione corrente.
                            using (TxISQLRecordset rs = tx.GetRecordset(sql))
                            {
                                // If the order is missing, productCode stays null and the rest of
                                // the price lookup is skipped.
                                if (!rs.EoF)
                                    productCode = rs.GetFieldString(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn));
                            }

                            //questa parte viene eseguita solo se esiste il prodotto...
                            if (!productCode.IsEmpty())
                            {
                                // NULL_Int marks "no price list found", so the IsEmpty test below
                                // skips the price query when the product tree has no row for the
                                // item.
                                int priceList = BxCoreUtility.NULL_Int;

                                //cerco il listino del prodotto corrente
                                sql = "SELECT " + BxCoreUtility.QDBColumnName(BxPPSDataSet.Me.ProductTrees.PriceListSBOColumn) + " FROM " + BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees) + " WHERE " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductTrees.CodeColumn, productCode);
                                using (TxISQLRecordset rs = tx.GetRecordset(sql))
                                {
                                    if (!rs.EoF)
                                        priceList = rs.GetFieldInt(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees.PriceListSBOColumn));
                                }

                                //Se il prodotto principale ha un listino valido, setto il prezzo nel doc. di DI
                                if (!priceList.IsEmpty())
                                {
                                    // ITM1 holds item prices per price list; when no row is found,
                                    // the price stays 0.
                                    double priceListPrice = 0.0d;
                                    sql = "SELECT Price FROM ITM1 WHERE ItemCode = " + productCode.ToSQLString() + " AND PriceList = " + priceList.ToSQLString();

                                    //cerco il prezzo del prodotto corrente nel listino
                                    using (TxISQLRecordset rs = tx.GetRecordset(sql))
                                    {
                                        // Only the first row is read. A price of zero or less is
                                        // treated as missing, so a list price of 0.00 leaves the
                                        // DI unit price unset.
                                        if (!rs.EoF)
                                            priceListPrice = rs.GetFieldDouble("Price");
                                    }

                                    //se ho il prezzo
                                    if (priceListPrice > 0)
                                        DI.Document_Lines_UnitPrice = priceListPrice;
                                }
                            }
                        }
                        #endregion
                    }
                    // The decimal request quantity is converted to double because the DI line
                    // fields are doubles.
                    DI.Document_Lines_Quantity = lineRequest.QuantityTrans.DecimalToDouble();
                    DI.Document_Lines_InventoryQuantity = lineRequest.QuantityTrans.DecimalToDouble(); /* mettere anche InventoryQuantity per evitare errore */

                    // Account, warehouse and costing code are set only when given, so empty
                    // request values leave DI's own defaults in place.
                    if (!lineRequest.AccountCodeTrans.IsEmpty())
                        DI.Document_Lines_AccountCode = lineRequest.AccountCodeTrans;
                    if (!lineRequest.WarehouseTrans.IsEmpty())
                        DI.Document_Lines_WarehouseCode = lineRequest.WarehouseTrans;
                    if (!lineRequest.CostingCodeTrans.IsEmpty())
                        DI.Document_Lines_CostingCode = lineRequest.CostingCodeTrans;

                    // postingDate reaches only this serial and batch helper; the document header
                    // below gets docDate.
                    if (serialsBatches != null && serialsBatches.Count > 0)
                        this.AddSerialOrBatchNumbersToDocLine(lineRequest, serialsBatches, DI, tx, true, postingDate);
                    //eventuale assegnamento regola ripartizione
                    if (poss.TryGetValue(lineRequest.ProductionOrderDocNumTrans, out posRow_filter))
                        if (!posRow_filter.DistributionRuleSBO.IsEmpty())
                            DI.Document_Lines_DistibutionRule = posRow_filter.DistributionRuleSBO;
                    // The current DI line is filled first and a new one is opened only between
                    // rows, so the last filled line is not followed by an empty one. With an empty
                    // table no line is filled, yet the header is still set and Add is still
                    // called.
                    if (i != lines.Count)
                        DI.Document_Lines_Add();
                }
                // non usiamo MANUAL_NUMBER nel tag docNum, perchè in alcuni casi DI API non ritorna errore ma crea un documento vuoto 
                if (documentNumberingSeries > 0)
                    DI.Series = documentNumberingSeries;
                DI.DocDate = docDate;
                if (ref2 != null)
                    DI.Reference2 = ref2;
                if (comments != null)
                    DI.Comments = comments;
                if (journalMemo != null)
                    DI.JournalMemo = journalMemo;
                // The outsourcing purchase order number goes into the user field only when
                // puODocNum is not the empty int value.
                if (!puODocNum.IsEmpty())
                    DI.Document_SetUserFieldValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.GoodsReceipt.OutsourcingPuODocNumberColumn), puODocNum);
                // The PDC transaction type is always written, converted to its int code by
                // VVPDCTransactionType.ToInt.
                DI.Document_SetUserFieldValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.GoodsReceipt.PDCTransactionTypeColumn), BxPPSDataSet.VVPDCTransactionType.ToInt(pdcTransactionType));
                errorMessage = DI.Add(throwExceptionOnError); // NOTA: con throwExceptionOnError = false l'errore caratterizzato da OITW e ITW1 bloccanti non viene gestito.
            }
        }

        /// <summary>
        /// Same as the full overload, but with PDCTransactionType_Prinemex as the transaction type.
        /// </summary>
        public virtual void ReceiptFromProductionMainProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionMainProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage, DateTime postingDate,
            int documentNumberingSeries)
        {
            ReceiptFromProductionMainProduct(tx, lines, serialsBatches, puODocNum, docDate, ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, postingDate, documentNumberingSeries, BxPPSDataSet.VVPDCTransactionTypeEnum.PDCTransactionType_Prinemex);
        }

        /// <summary>
        /// Uses the database connection's current time as postingDate, which here only reaches the
        /// serial and batch helper.
        /// </summary>
        public virtual void ReceiptFromProductionMainProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionMainProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage,
            int documentNumberingSeries, BxPPSDataSet.VVPDCTransactionTypeEnum pdcTransactionType)
        {
            ReceiptFromProductionMainProduct(tx, lines, serialsBatches, puODocNum, docDate, ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, tx.DBConnectionParams.GetDateTimeNow(), documentNumberingSeries, pdcTransactionType);
        }

        /// <summary>
        /// Chains into the overload above, so it takes both defaults: the connection's current time
        /// as postingDate and Prinemex as the transaction type.
        /// </summary>
        public virtual void ReceiptFromProductionMainProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionMainProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage,
            int documentNumberingSeries)
        {
            ReceiptFromProductionMainProduct(tx, lines, serialsBatches, puODocNum, docDate, ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, tx.DBConnectionParams.GetDateTimeNow(), documentNumberingSeries);
        }


        /* *** GOODS RECEIPT *** */

        public virtual string GoodsReceipt(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage, int documentNumberingSeries)
        {
            // Goes through the ByOrUf overload without posting date or transaction type, which
            // ends up with the connection's current time and Prinemex. It returns the new document
            // key.
            return ReceiptFromProductionByOrUfProduct(tx, lines, serialsBatches, puODocNum, docDate,
                ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, documentNumberingSeries);
        }

        /// <summary>
        /// Like the GoodsReceipt above, but with a caller-chosen transaction type; the posting date
        /// still comes from the connection's current time.
        /// </summary>
        public virtual string GoodsReceipt(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage,
            int documentNumberingSeries, BxPPSDataSet.VVPDCTransactionTypeEnum pdcTransactionType)
        {
            return ReceiptFromProductionByOrUfProduct(tx, lines, serialsBatches, puODocNum, docDate,
                ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, documentNumberingSeries, pdcTransactionType);
        }

        /* *** RICEVIMENTO DA PRODUZIONE / USCITA DA PRODUZIONE *** 
        Metodi per la creazione del documento da magazzino automatizzato partendo dallo SdM con/senza legami con ordini di produzione/distinte base */
        
        public virtual string ReceiptFromProductionByOrUfProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage, DateTime postingDate, int documentNumberingSeries)
        {
            // Full signature minus the transaction type, which defaults to
            // PDCTransactionType_Prinemex.
            return ReceiptFromProductionByOrUfProduct(tx, lines, serialsBatches, puODocNum, docDate, ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, postingDate, documentNumberingSeries, BxPPSDataSet.VVPDCTransactionTypeEnum.PDCTransactionType_Prinemex);
        }

        /// <summary>
        /// Unlike ReceiptFromProductionMainProduct, the lines are set by item code with no link to
        /// a production order, and the caller supplies any unit price. The new object key is
        /// returned.
        /// </summary>
        public virtual string ReceiptFromProductionByOrUfProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage, DateTime postingDate, int documentNumberingSeries, BxPPSDataSet.VVPDCTransactionTypeEnum pdcTransactionType)
        {
            /* Il postingDate (Data registrazione) è diverso dal docDate (Data documento).
             Documenting serie ha un valore a 0 se non utilizzato. */

            this.DoDummyUpdateToAvoidConcurrencyProblemsForDI(tx);

            // Takes the same lock as the main product receipt first, then builds the whole DI
            // document and adds it once.
            using (SBODIBOInventoryGenEntry DI = new SBODIBOInventoryGenEntry(((BxSBODITransaction)tx).Company))
            {
                for (int i = 1; i <= lines.Count; i++)
                {
                    BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestRow lineRequest = lines[i - 1];

                    if (lineRequest.QuantityTrans <= 0.0m)
                        throw new Exception(L.QuantityMustBeGreaterThanZero); // non è possibile mandare a magazzino una quantità negativa tramite DI API

                    // The item comes straight from the request row, and every line gets a normal
                    // or rejected transaction type, whether or not it has an order.
                    DI.Document_Lines_ItemCode = lineRequest.ProductCodeTrans;
                    DI.Document_Lines_TransactionType = lineRequest.RejectedTrans ? SBODIVVBoTransactionTypeEnum.SBODIVVBO_TransactionType_Rejected : SBODIVVBoTransactionTypeEnum.SBODIVVBO_TransactionType_Normal;
                    DI.Document_Lines_Quantity = lineRequest.QuantityTrans.DecimalToDouble();
                    // A unit price is set only when the request carries one; otherwise DI picks
                    // the price.
                    if (!lineRequest.UnitPriceTrans.IsEmpty())
                        DI.Document_Lines_UnitPrice = lineRequest.UnitPriceTrans.DecimalToDouble();
                    if (!lineRequest.AccountCodeTrans.IsEmpty())
                        DI.Document_Lines_AccountCode = lineRequest.AccountCodeTrans;
                    if (!lineRequest.WarehouseTrans.IsEmpty())
                        DI.Document_Lines_WarehouseCode = lineRequest.WarehouseTrans;
                    if (!lineRequest.CostingCodeTrans.IsEmpty())
                        DI.Document_Lines_CostingCode = lineRequest.CostingCodeTrans;

                    // postingDate is used only by the serial and batch helper; the header below
                    // gets docDate.
                    if (serialsBatches != null && serialsBatches.Count > 0)
                        this.AddSerialOrBatchNumbersToDocLine(lineRequest, serialsBatches, DI, tx, true, postingDate);
                    // Same rule as above: a new line is opened only between rows, so the last row
                    // stays the current line when Add runs.
                    if (i != lines.Count)
                        DI.Document_Lines_Add();
                }

                // A series of 0 or less keeps DI's default numbering.
                if (documentNumberingSeries > 0)
                    DI.Series = documentNumberingSeries;
                DI.DocDate = docDate;
                if (ref2 != null)
                    DI.Reference2 = ref2;
                if (comments != null)
                    DI.Comments = comments;
                if (journalMemo != null)
                    DI.JournalMemo = journalMemo;
                if (!puODocNum.IsEmpty())
                    DI.Document_SetUserFieldValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.GoodsReceipt.OutsourcingPuODocNumberColumn), puODocNum);
                DI.Document_SetUserFieldValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.GoodsReceipt.PDCTransactionTypeColumn), BxPPSDataSet.VVPDCTransactionType.ToInt(pdcTransactionType));
                // The result is stored in errorMessage; the key is read afterwards whatever Add
                // reported.
                errorMessage = DI.Add(throwExceptionOnError); // NOTA: con throwExceptionOnError = false l'errore caratterizzato da OITW e ITW1 bloccanti non viene gestito.

                // GetNewObjectKey reads the key of the last object added on this Company
                // connection, so it has to be read right after Add and before anything else is
                // added on that connection.
                return ((BxSBODITransaction)tx).Company.GetNewObjectKey();
            }
        }

        public virtual string ReceiptFromProductionByOrUfProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage,
            int documentNumberingSeries)
        {
            // Uses the connection's current time as postingDate and, through the overload it
            // calls, Prinemex as the transaction type.
            return ReceiptFromProductionByOrUfProduct(tx, lines, serialsBatches, puODocNum, docDate, ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, tx.DBConnectionParams.GetDateTimeNow(), documentNumberingSeries);
        }

        public virtual string ReceiptFromProductionByOrUfProduct(BxISBODITransaction tx, BxPPSDataSet.ReceiptFromProductionByOrUfProductLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialsBatches,
            int puODocNum, DateTime docDate,
            string ref2, string comments, string journalMemo, bool throwExceptionOnError, out string errorMessage,
            int documentNumberingSeries, BxPPSDataSet.VVPDCTransactionTypeEnum pdcTransactionType)
        {
            // Uses the connection's current time as postingDate and keeps the caller's transaction
            // type.
            return ReceiptFromProductionByOrUfProduct(tx, lines, serialsBatches, puODocNum, docDate, ref2, comments, journalMemo, throwExceptionOnError, out errorMessage, tx.DBConnectionParams.GetDateTimeNow(), documentNumberingSeries, pdcTransactionType);
        }

        /// <summary>
        /// Updates the configuration row with code TXLOCKDI inside tx. Under SQL Server, HOLDLOCK
        /// keeps the row lock until tx ends, so other transactions that call this wait here instead
        /// of meeting later inside the DI work.
        /// </summary>
        public void DoDummyUpdateToAvoidConcurrencyProblemsForDI(BxIDALTransaction tx)
        {
            // Questo metodo contiene la stessa query eliminata in rev. 7794. Va mantenuta cosi per evitare problemi di concorrenza ora che il riesegui-errore cerca di avvicinarsi di piu -> deadlocks --
            string cmdTxt = "UPDATE " + TxDataSet.Me.Configuration.QDBTableName() + " WITH(HOLDLOCK, ROWLOCK)";
            // The Value column is set from itself, and Description takes the current call chain,
            // which records which caller last took the lock.
            cmdTxt += " SET " + BxCoreUtility.ClauseEQ(TxDataSet.Me.Configuration.ValueColumn, TxDataSet.Me.Configuration.ValueColumn) + ", " + BxCoreUtility.ClauseEQ(TxDataSet.Me.Configuration.DescriptionColumn, BxCoreUtility.GetCallChain());
            cmdTxt += " WHERE " + BxCoreUtility.ClauseEQ(TxDataSet.Me.Configuration.CodeColumn, "TXLOCKDI");

            // GetRecordset is used only to run the statement; the recordset is disposed at once,
            // while the lock stays with the transaction.
            using (var recordset = tx.GetRecordset(cmdTxt))
            { }
        }

        /// <summary>
        /// A cost type counts as referenced if any of the ten cost type columns of a schema line,
        /// or any cost amount row, uses it.
        /// </summary>
        public virtual bool MaCCCostTypeHasReference(BxIADONETTransaction tx, string costType)
        {
            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "SELECT COUNT(*) FROM [" + BxPPSDataSet.Me.MaCCCostSchemaLine.DBTableName() + "]" +
                        " WHERE " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType0Column.DBColumnName() + " = " +
                        costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType1Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType2Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType3Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType4Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType5Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType6Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType7Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType8Column.DBColumnName() + " = " + costType.ToSQLString() +
                        " OR " + BxPPSDataSet.Me.MaCCCostSchemaLine.CostType9Column.DBColumnName() + " = " + costType.ToSQLString(), tx))
            {
                // Returns as soon as the schema lines match, so the cost amount table is queried
                // only when no line uses the type.
                if (cmd.ExecuteScalar().ToInt() > 0)
                    return true;
            }

            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "SELECT COUNT(*) FROM [" + BxPPSDataSet.Me.MaCCCostAmount.DBTableName() + "]" +
                        " WHERE " + BxPPSDataSet.Me.MaCCCostAmount.CostTypeColumn.DBColumnName() + " = " + costType.ToSQLString(), tx))
            {
                // Any count above zero means the cost type is still in use.
                if (cmd.ExecuteScalar().ToInt() > 0)
                    return true;
            }

            return false;
        }

        public virtual bool MaCCIntermediateCostHasReference(BxIADONETTransaction tx, string intermediateCost)
        {
            return false;
        }

        /// <summary>
        /// A cost schema counts as referenced when an item (OITM) or an item group (OITB) points to
        /// it; items are checked first.
        /// </summary>
        public virtual bool MaCCCostSchemaHasReference(BxIADONETTransaction tx, string costSchemaCode)
        {
            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "SELECT COUNT(*) FROM OITM WHERE " + BxPPSDataSet.Me.Items.CostSchemaColumn.DBColumnName() + " = " +
                        costSchemaCode.ToSQLString(), tx))
            {
                // A match among the items ends the check before the item groups are queried.
                if (cmd.ExecuteScalar().ToInt() > 0)
                    return true;
            }

            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "SELECT COUNT(*) FROM OITB WHERE " + BxPPSDataSet.Me.ItemGroup.CostSchemaColumn.DBColumnName() + " = " +
                        costSchemaCode.ToSQLString(), tx))
            {
                if (cmd.ExecuteScalar().ToInt() > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes the schema's lines and then its header, without any reference check;
        /// MaCCCostSchemaHasReference is that separate check.
        /// </summary>
        public virtual void MaCCCostSchemaDelete(BxIADONETTransaction tx, string costSchemaCode)
        {
            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "DELETE FROM [" + BxPPSDataSet.Me.MaCCCostSchemaLine.DBTableName() + "] WHERE " +
                        BxPPSDataSet.Me.MaCCCostSchemaLine.CostSchemaColumn.DBColumnName() + " = " + costSchemaCode.ToSQLString(),
                        tx))
            {
                // Lines go first, so that no line is left pointing at a header that is already
                // deleted.
                cmd.ExecuteNonQuery();
            }

            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "DELETE FROM [" + BxPPSDataSet.Me.MaCCCostSchema.DBTableName() + "] WHERE " +
                        BxPPSDataSet.Me.MaCCCostSchema.CodeColumn.DBColumnName() + " = " + costSchemaCode.ToSQLString(), tx))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same two-step check as for cost schemas, using the price schema columns of items and
        /// item groups.
        /// </summary>
        public virtual bool MaCCPriceSchemaHasReference(BxIADONETTransaction tx, string priceSchemaCode)
        {
            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "SELECT COUNT(*) FROM OITM WHERE " + BxPPSDataSet.Me.Items.PriceSchemaColumn.DBColumnName() + " = " +
                        priceSchemaCode.ToSQLString(), tx))
            {
                if (cmd.ExecuteScalar().ToInt() > 0)
                    return true;
            }

            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "SELECT COUNT(*) FROM OITB WHERE " + BxPPSDataSet.Me.ItemGroup.PriceSchemaColumn.DBColumnName() + " = " +
                        priceSchemaCode.ToSQLString(), tx))
            {
                if (cmd.ExecuteScalar().ToInt() > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes price schema lines before the header, without checking references; that check is
        /// MaCCPriceSchemaHasReference.
        /// </summary>
        public virtual void MaCCPriceSchemaDelete(BxIADONETTransaction tx, string priceSchemaCode)
        {
            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "DELETE FROM [" + BxPPSDataSet.Me.MaCCPriceSchemaLine.DBTableName() + "] WHERE " +
                        BxPPSDataSet.Me.MaCCPriceSchemaLine.PriceSchemaColumn.DBColumnName() + " = " + priceSchemaCode.ToSQLString(),
                        tx))
            {
                cmd.ExecuteNonQuery();
            }

            using (
                BxSqlCommand cmd =
                    new BxSqlCommand(
                        "DELETE FROM [" + BxPPSDataSet.Me.MaCCPriceSchema.DBTableName() + "] WHERE " +
                        BxPPSDataSet.Me.MaCCPriceSchema.CodeColumn.DBColumnName() + " = " + priceSchemaCode.ToSQLString(), tx))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Checks that the expression compiles as a SELECT without running it, and returns true
        /// only when SQL Server accepts it. The server's message goes to error otherwise.
        /// </summary>
        public virtual bool MaCCCheckExpression(BxIADONETTransaction tx, string expression, out string error)
        {
            error = null;
            bool result = false;

            // While NOEXEC is on, SQL Server compiles later statements in the session but does not
            // run them, so syntax and name errors show up while errors that arise only from
            // computed values do not.
            using (BxSqlCommand cmd = new BxSqlCommand("SET NOEXEC ON", tx))
            {
                cmd.ExecuteNonQuery();

                try
                {
                    // The expression text is placed after SELECT exactly as given, so it must be a
                    // valid select list.
                    using (BxSqlCommand cmd2 = new BxSqlCommand("SELECT " + expression, tx))
                    {
                        cmd2.ExecuteScalar();
                        // Reached only if compiling raised no exception; nothing the statement
                        // returns is used.
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the exception message is handed back and result stays false.
                    error = ex.Message;
                }
                finally
                {
                    // Runs whether or not the check failed; without it every later command on this
                    // transaction would be compiled but silently not run.
                    using (BxSqlCommand cmd2 = new BxSqlCommand("SET NOEXEC OFF", tx))
                    {
                        cmd2.ExecuteNonQuery();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs "SELECT " + expression and converts the first value to decimal; for example,
        /// "2*3.5" gives 7.0. The false flag is passed on to ExecuteScalar as given.
        /// </summary>
        public virtual decimal MaCCCalculateExpression(BxIADONETTransaction tx, string expression)
        {
            using (BxSqlCommand cmd = new BxSqlCommand("SELECT " + expression, tx))
            {
                return cmd.ExecuteScalar(false).ToDecimal();
            }
        }

        /// <summary>
        /// One query per expression, in order, so each result sits at the same index as its
        /// expression; an exception from any expression ends the call with no list returned.
        /// </summary>
        public virtual List<decimal> MaCCCalculateExpressionList(BxIADONETTransaction tx, List<string> expressionList)
        {
            List<decimal> returnList = new List<decimal>();

            foreach (string s in expressionList)
            {
                returnList.Add(this.MaCCCalculateExpression(tx, s));
            }

            return returnList;
        }

        // Restituisce la data di inizio dell'ordine di produzione in esame
        public virtual DateTime ProdOrderGetFirstAllocationDate(BxIADONETTransaction tx, int docNum)
        {
            // Set to NULL_Date first, so that value is returned if the reader gives no row.
            DateTime orderDate = BxCoreUtility.NULL_Date;
            // Takes the earliest DateFrom of all resource allocations of the order. MIN always
            // returns one row, which is NULL when the order has no allocations.
            string cmdTxt = "SELECT MIN(" + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ResourceAllocation.DateFromColumn) + ") FROM " + BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ResourceAllocation) + " WHERE " + ClauseEQ(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn, docNum);
            using BxSqlCommand objCommand = new BxSqlCommand(cmdTxt, tx);
            using BxSQLDataReader objReader = new BxSQLDataReader(objCommand.ExecuteReader());

            while (objReader.DataReader.Read())
            {
                // The single aggregate row is read; a NULL value is turned into a date by
                // GetValueDate.
                orderDate = objReader.GetValueDate(0);
            }
            // The reader is closed before the return; the using declarations dispose reader and
            // command when the method ends.
            objReader.DataReader.Close();
            return orderDate;
        }

        // Restituisce la data di fine dell'ordine di produzione in esame
        public virtual DateTime ProdOrderGetLastAllocationDate(BxIADONETTransaction tx, int docNum)
        {
            // Starts from NULL_Date, which is returned when the reader yields no row.
            DateTime orderDate = BxCoreUtility.NULL_Date;
            // Takes the latest DateTo of the order's resource allocations; with no allocations,
            // MAX gives a single NULL row.
            string cmdTxt = "SELECT MAX(" + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ResourceAllocation.DateToColumn) + ") FROM " + BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ResourceAllocation) + " WHERE " + ClauseEQ(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn, docNum);
            using BxSqlCommand objCommand = new BxSqlCommand(cmdTxt, tx);
            using BxSQLDataReader objReader = new BxSQLDataReader(objCommand.ExecuteReader());

            while (objReader.DataReader.Read())
            {
                // Only one aggregate row exists, so the loop body runs at most once.
                orderDate = objReader.GetValueDate(0);
            }
            // Closed explicitly first; the using declarations then dispose both objects on return.
            objReader.DataReader.Close();
            return orderDate;
        }
    }
}
