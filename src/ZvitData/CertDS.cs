/*
 * Typed DataSet holding one table, CERTIF, whose row type reads and writes each column by name.
 * The base builds the table from its name followed by pairs of column name and type, and the set
 * adds the table when it is constructed. Callers create a row with NewCERTIFRow, fill it, and
 * attach it with AddCERTIFRow.
 */
using System;
using System.Data;

namespace ZvitData
{
    /// <summary>Certificate registry (CERTIF).</summary>
    public class CertDS : DataSet
    {
        public CertDS() : base("CertDS")
        {
            // The property initializer has already created CERTIF by the time this runs; a
            // DataTable can belong to only one DataSet, so each set owns its own instance.
            Tables.Add(CERTIF);
        }

        public CERTIFDataTable CERTIF { get; } = new CERTIFDataTable();

        public class CERTIFDataTable : TypedTable<CERTIFRow>
        {
            /// <summary>
            /// After the table name, the arguments alternate column name and column type, so a new
            /// column needs both as one pair. CODE comes first and has no typed property on
            /// CERTIFRow, so it is read through the indexer.
            /// </summary>
            public CERTIFDataTable() : base("CERTIF", "CODE", typeof(long), "SERIAL", typeof(string), "ALTSERIAL", typeof(string),
                "EDRPOU", typeof(string), "DRFO", typeof(string), "DEPT", typeof(string), "ISNAME", typeof(string),
                "ISSUERNAME", typeof(string), "EMAIL", typeof(string), "SN", typeof(string), "CERTDATA", typeof(byte[]),
                "DTFROM", typeof(DateTime), "DTEND", typeof(DateTime), "DTIMP", typeof(DateTime), "ISGOV", typeof(int),
                "CERTBLOCK", typeof(int), "CERTTYPE", typeof(int), "SIGNLEVEL", typeof(int), "FORSIGN", typeof(int),
                "FORCRYPT", typeof(int))
            {
            }

            /// <summary>
            /// The cast needs NewRow to return a CERTIFRow; the new row stays detached until
            /// AddCERTIFRow is called.
            /// </summary>
            public CERTIFRow NewCERTIFRow() => (CERTIFRow)NewRow();

            /// <summary>
            /// Rows.Add throws if the row already belongs to a table, including this one.
            /// </summary>
            public void AddCERTIFRow(CERTIFRow row) => Rows.Add(row);
        }

        public class CERTIFRow : DataRow
        {
            internal CERTIFRow(DataRowBuilder rb) : base(rb) { }

            /// <summary>
            /// Each getter casts the stored value, so a DBNull column throws InvalidCastException.
            /// Test the matching Is...Null helper first, or call IsNull with the column name where
            /// no helper exists, as for DTFROM or DTEND.
            /// </summary>
            public string SERIAL { get => (string)this["SERIAL"]; set => this["SERIAL"] = value; }
            public string ALTSERIAL { get => (string)this["ALTSERIAL"]; set => this["ALTSERIAL"] = value; }
            public string EDRPOU { get => (string)this["EDRPOU"]; set => this["EDRPOU"] = value; }
            public string DRFO { get => (string)this["DRFO"]; set => this["DRFO"] = value; }
            public string DEPT { get => (string)this["DEPT"]; set => this["DEPT"] = value; }
            public string ISNAME { get => (string)this["ISNAME"]; set => this["ISNAME"] = value; }
            public string ISSUERNAME { get => (string)this["ISSUERNAME"]; set => this["ISSUERNAME"] = value; }
            public string EMAIL { get => (string)this["EMAIL"]; set => this["EMAIL"] = value; }
            public string SN { get => (string)this["SN"]; set => this["SN"] = value; }
            public byte[] CERTDATA { get => (byte[])this["CERTDATA"]; set => this["CERTDATA"] = value; }
            public DateTime DTFROM { get => (DateTime)this["DTFROM"]; set => this["DTFROM"] = value; }
            public DateTime DTEND { get => (DateTime)this["DTEND"]; set => this["DTEND"] = value; }
            public DateTime DTIMP { get => (DateTime)this["DTIMP"]; set => this["DTIMP"] = value; }
            public int ISGOV { get => (int)this["ISGOV"]; set => this["ISGOV"] = value; }
            public int CERTBLOCK { get => (int)this["CERTBLOCK"]; set => this["CERTBLOCK"] = value; }
            public int CERTTYPE { get => (int)this["CERTTYPE"]; set => this["CERTTYPE"] = value; }
            public int SIGNLEVEL { get => (int)this["SIGNLEVEL"]; set => this["SIGNLEVEL"] = value; }
            public int FORSIGN { get => (int)this["FORSIGN"]; set => this["FORSIGN"] = value; }
            public int FORCRYPT { get => (int)this["FORCRYPT"]; set => this["FORCRYPT"] = value; }

            public bool IsEDRPOUNull() => IsNull("EDRPOU");
            public bool IsDRFONull() => IsNull("DRFO");
            public bool IsISNAMENull() => IsNull("ISNAME");
            public bool IsSIGNLEVELNull() => IsNull("SIGNLEVEL");
            public bool IsFORSIGNNull() => IsNull("FORSIGN");
            public bool IsFORCRYPTNull() => IsNull("FORCRYPT");
        }
    }
}
