/*
 * Typed DataSet with three report tables. CARD pairs a card CODE with its FORM; CARDFULL adds the
 * period date and type, the document name and notes; DOCSIGN holds signature files tied to a card
 * through CARDCODE. No relation is declared, so DOCSIGN rows are matched to cards by comparing
 * CARDCODE with the CODE in CARD or CARDFULL.
 */
using System;
using System.Data;

namespace ZvitData
{
    /// <summary>Reports: cards (short and full) and the signing registry (DOCSIGN).</summary>
    public class RepDS : DataSet
    {
        public RepDS() : base("RepDS")
        {
            Tables.Add(CARD);
            Tables.Add(CARDFULL);
            // The order of adding sets the Tables indexes: CARD is 0, CARDFULL is 1 and DOCSIGN is
            // 2.
            Tables.Add(DOCSIGN);
        }

        public CARDDataTable CARD { get; } = new CARDDataTable();

        public CARDFULLDataTable CARDFULL { get; } = new CARDFULLDataTable();

        public DOCSIGNDataTable DOCSIGN { get; } = new DOCSIGNDataTable();

        public class CARDDataTable : TypedTable<CARDRow>
        {
            public CARDDataTable() : base("CARD", "CODE", typeof(long), "FORM", typeof(long))
            {
            }
        }

        public class CARDRow : DataRow
        {
            internal CARDRow(DataRowBuilder rb) : base(rb) { }

            /// <summary>
            /// CARD rows expose only FORM; CODE is read through the indexer.
            /// </summary>
            public long FORM { get => (long)this["FORM"]; set => this["FORM"] = value; }

            public bool IsFORMNull() => IsNull("FORM");
        }

        public class CARDFULLDataTable : TypedTable<CARDFULLRow>
        {
            public CARDFULLDataTable() : base("CARDFULL", "CODE", typeof(long), "FORM", typeof(long), "PERDATE", typeof(DateTime),
                "PERTYPE", typeof(int), "DOCNAME", typeof(string), "NOTES", typeof(string))
            {
            }
        }

        public class CARDFULLRow : DataRow
        {
            internal CARDFULLRow(DataRowBuilder rb) : base(rb) { }

            public long FORM { get => (long)this["FORM"]; set => this["FORM"] = value; }
            /// <summary>
            /// PERDATE and PERTYPE have no null helpers; the casts throw on DBNull, so guard them
            /// with IsNull and the column name.
            /// </summary>
            public DateTime PERDATE { get => (DateTime)this["PERDATE"]; set => this["PERDATE"] = value; }
            public int PERTYPE { get => (int)this["PERTYPE"]; set => this["PERTYPE"] = value; }
            public string DOCNAME { get => (string)this["DOCNAME"]; set => this["DOCNAME"] = value; }
            public string NOTES { get => (string)this["NOTES"]; set => this["NOTES"] = value; }

            public bool IsFORMNull() => IsNull("FORM");
            public bool IsDOCNAMENull() => IsNull("DOCNAME");
        }

        public class DOCSIGNDataTable : TypedTable<DOCSIGNRow>
        {
            /// <summary>
            /// FILENAME, SIGNTYPE and STATE exist only in the schema and have no typed properties.
            /// </summary>
            public DOCSIGNDataTable() : base("DOCSIGN", "CODE", typeof(long), "CARDCODE", typeof(long), "FILENAME", typeof(string),
                "SIGNTYPE", typeof(int), "STATE", typeof(int), "SIGNFILE", typeof(byte[]))
            {
            }
        }

        public class DOCSIGNRow : DataRow
        {
            internal DOCSIGNRow(DataRowBuilder rb) : base(rb) { }

            public long CARDCODE { get => (long)this["CARDCODE"]; set => this["CARDCODE"] = value; }
            /// <summary>
            /// SIGNFILE has no null helper, and a DBNull value makes the cast throw.
            /// </summary>
            public byte[] SIGNFILE { get => (byte[])this["SIGNFILE"]; set => this["SIGNFILE"] = value; }

            public bool IsCARDCODENull() => IsNull("CARDCODE");
        }
    }
}
