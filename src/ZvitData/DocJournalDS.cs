/*
 * Typed DataSet with one table, CARDJOURNALOPER, whose rows link to a card through CARDCODE and
 * carry an operation type, a file name and the file's bytes. The table has no NewRow or AddRow
 * wrapper, so rows are made with NewRow, cast to CARDJOURNALOPERRow, and added through Rows.
 */
using System.Data;

namespace ZvitData
{
    /// <summary>Document journal: the operations of a card (CARDJOURNALOPER).</summary>
    public class DocJournalDS : DataSet
    {
        public DocJournalDS() : base("DocJournalDS")
        {
            Tables.Add(CARDJOURNALOPER);
        }

        public CARDJOURNALOPERDataTable CARDJOURNALOPER { get; } = new CARDJOURNALOPERDataTable();

        public class CARDJOURNALOPERDataTable : TypedTable<CARDJOURNALOPERRow>
        {
            /// <summary>
            /// CARDCODE is in the schema but not on the row type, so it is read through the indexer
            /// by name.
            /// </summary>
            public CARDJOURNALOPERDataTable() : base("CARDJOURNALOPER", "CODE", typeof(long), "CARDCODE", typeof(long),
                "OPERTYPE", typeof(short), "FILENAME", typeof(string), "DATAFILE", typeof(byte[]))
            {
            }
        }

        public class CARDJOURNALOPERRow : DataRow
        {
            internal CARDJOURNALOPERRow(DataRowBuilder rb) : base(rb) { }

            public long CODE { get => (long)this["CODE"]; set => this["CODE"] = value; }
            /// <summary>
            /// OPERTYPE, FILENAME and DATAFILE may hold DBNull, and the casts throw in that case,
            /// so check their Is...Null helpers before reading.
            /// </summary>
            public short OPERTYPE { get => (short)this["OPERTYPE"]; set => this["OPERTYPE"] = value; }
            public string FILENAME { get => (string)this["FILENAME"]; set => this["FILENAME"] = value; }
            public byte[] DATAFILE { get => (byte[])this["DATAFILE"]; set => this["DATAFILE"] = value; }

            public bool IsOPERTYPENull() => IsNull("OPERTYPE");
            public bool IsFILENAMENull() => IsNull("FILENAME");
            public bool IsDATAFILENull() => IsNull("DATAFILE");
        }
    }
}
