/*
 * Wraps a DI API Documents object so that modules can build a document line by line. The
 * constructor asks the company for a business object of the given type. Write-only properties
 * forward header values to the document, and line, batch and serial values to the line and entries
 * that DI currently points at. The Add methods move on to a fresh line, batch or serial, so a
 * module fills an entry before adding the next one. Add posts the whole document and turns DI's
 * result code into null or an error text.
 */
using System;
using SAPbobsCOM;

namespace BxDALforSBODIAPI
{
    /// <summary>
    /// Mapped only by Document_Lines_TransactionType: Rejected becomes botrntReject and any other
    /// value becomes botrntComplete.
    /// </summary>
    public enum SBODIVVBoTransactionTypeEnum
    {
        SBODIVVBO_TransactionType_Normal,
        SBODIVVBO_TransactionType_Rejected
    }

    public class SBODIBODocuments : IDisposable
    {
        public enum Document_Lines_BaseTypeEnum
        {
            /// <summary>
            /// The setter casts this member to int, so DI receives the number 202 as it stands.
            /// </summary>
            Document_Lines_BaseType_ProductionOrder = 202
        }

        private readonly Company company;
        private readonly Documents document;

        public SBODIBODocuments(Company company, BoObjectTypes objectType)
        {
            this.company = company;
            // The object type must give a Documents business object, or this cast throws
            // InvalidCastException.
            this.document = (Documents)company.GetBusinessObject(objectType);
        }

        public int Series { set => this.document.Series = value; }
        public DateTime DocDate { set => this.document.DocDate = value; }
        public string Reference2 { set => this.document.Reference2 = value; }
        public string Comments { set => this.document.Comments = value; }
        public string JournalMemo { set => this.document.JournalMemo = value; }
        public string Document_Lines_ItemCode { set => this.document.Lines.ItemCode = value; }
        public Document_Lines_BaseTypeEnum Document_Lines_BaseType { set => this.document.Lines.BaseType = (int)value; }
        public int Document_Lines_BaseEntry { set => this.document.Lines.BaseEntry = value; }
        public int Document_Lines_BaseLine { set => this.document.Lines.BaseLine = value; }
        public double Document_Lines_Quantity { set => this.document.Lines.Quantity = value; }
        public double Document_Lines_InventoryQuantity { set => this.document.Lines.InventoryQuantity = value; }
        public double Document_Lines_UnitPrice { set => this.document.Lines.UnitPrice = value; }
        public string Document_Lines_AccountCode { set => this.document.Lines.AccountCode = value; }
        public string Document_Lines_WarehouseCode { set => this.document.Lines.WarehouseCode = value; }
        public string Document_Lines_CostingCode { set => this.document.Lines.CostingCode = value; }
        /// <summary>
        /// Sets the same CostingCode field as Document_Lines_CostingCode, so when both are set the
        /// later value stands.
        /// </summary>
        public string Document_Lines_DistibutionRule { set => this.document.Lines.CostingCode = value; }
        public string Document_Lines_BatchNumbers_BatchNumber { set => this.document.Lines.BatchNumbers.BatchNumber = value; }
        public double Document_Lines_BatchNumbers_Quantity { set => this.document.Lines.BatchNumbers.Quantity = value; }
        public DateTime Document_Lines_BatchNumbers_AddmisionDate { set => this.document.Lines.BatchNumbers.AddmisionDate = value; }
        public string Document_Lines_SerialNumbers_InternalSerialNumber { set => this.document.Lines.SerialNumbers.InternalSerialNumber = value; }

        public SBODIVVBoTransactionTypeEnum Document_Lines_TransactionType
        {
            set => this.document.Lines.TransactionType = value == SBODIVVBoTransactionTypeEnum.SBODIVVBO_TransactionType_Rejected ? BoTransactionTypeEnum.botrntReject : BoTransactionTypeEnum.botrntComplete;
        }

        public void Document_Lines_Add() => this.document.Lines.Add();
        public void Document_Lines_BatchNumbers_Add() => this.document.Lines.BatchNumbers.Add();
        public void Document_Lines_SerialNumbers_Add() => this.document.Lines.SerialNumbers.Add();

        public void Document_SetUserFieldValue(string fieldName, object value)
        {
            // The user field is looked up by name on the document header, and the name must exist
            // there.
            this.document.UserFields.Fields.Item(fieldName).Value = value;
        }

        // adds the document: null, or DI's error (thrown when asked)
        public string Add(bool throwExceptionOnError)
        {
            // DI's Add returns 0 on success. Any other code is a failure, and its text is taken
            // from the company's last error description.
            if (this.document.Add() == 0)
                return null;
            string error = this.company.GetLastErrorDescription();
            // When asked to throw, the DI text becomes the message of a plain Exception instead of
            // the return value.
            if (throwExceptionOnError)
                throw new Exception(error);
            return error;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Fixes the object type to oInventoryGenEntry, a goods receipt.
    /// </summary>
    public class SBODIBOInventoryGenEntry : SBODIBODocuments
    {
        public SBODIBOInventoryGenEntry(Company company) : base(company, BoObjectTypes.oInventoryGenEntry)
        {
        }
    }
}
