// Stand-in for SAP Business One's DI API (COM library SAPbobsCOM): the company, on a SQLite company database.
using SqlServer;

namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        oInventoryGenEntry = 59,
        BoRecordset = 300
    }

    public enum BoTransactionTypeEnum
    {
        botrntComplete,
        botrntReject
    }

    public class Company
    {
        internal SqlServerConnection Connection;
        internal string NewObjectKey = "";
        internal string LastErrorDescription = "";

        public string CompanyDB { get; set; }

        public int Connect()
        {
            this.Connection = new SqlServerConnection("Data Source=" + this.CompanyDB + ";Foreign Keys=True");
            this.Connection.Open();
            return 0;
        }

        public object GetBusinessObject(BoObjectTypes Object)
        {
            // Every type but BoRecordset gives a Documents here; the DI API gives an object of the
            // type asked for.
            return Object == BoObjectTypes.BoRecordset ? new Recordset(this) : (object)new Documents(this);
        }

        public string GetLastErrorDescription() => this.LastErrorDescription;

        public string GetNewObjectKey() => this.NewObjectKey;
    }
}
