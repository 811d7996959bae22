-- Stand-in for a SAP Business One company database: the standard tables the add-on and the DI API stand-in use, with just the columns used.
CREATE TABLE OADM (PrmntInvnt TEXT);
INSERT INTO OADM (PrmntInvnt) VALUES ('N');
CREATE TABLE OWOR (DocEntry INTEGER PRIMARY KEY, ItemCode TEXT, OcrCode TEXT);
CREATE TABLE OITT (Code TEXT PRIMARY KEY, PriceList INTEGER);
CREATE TABLE ITM1 (ItemCode TEXT, PriceList INTEGER, Price REAL);
CREATE TABLE OITM (ItemCode TEXT PRIMARY KEY);
CREATE TABLE OITB (ItmsGrpCod INTEGER PRIMARY KEY);
CREATE TABLE OIGN (DocEntry INTEGER PRIMARY KEY, DocDate TEXT, Series INTEGER, Ref2 TEXT, Comments TEXT, JrnlMemo TEXT);
-- receipts from production are based on production orders only here
CREATE TABLE IGN1 (DocEntry INTEGER REFERENCES OIGN, LineNum INTEGER, ItemCode TEXT, BaseType INTEGER, BaseEntry INTEGER REFERENCES OWOR,
    BaseLine INTEGER, Quantity REAL, InvQty REAL, Price REAL, AcctCode TEXT, WhsCode TEXT, OcrCode TEXT, TranType TEXT);
CREATE TABLE OIBT (BaseEntry INTEGER REFERENCES OIGN, BaseLinNum INTEGER, BatchNum TEXT, Quantity REAL, InDate TEXT);
CREATE TABLE OSRI (BaseEntry INTEGER REFERENCES OIGN, BaseLinNum INTEGER, IntrSerial TEXT);
