/*
 * Typed DataSet with one table, RDCARD, whose rows carry a CODE and a CHARCODE string. Only
 * CHARCODE has a typed property, and it throws on DBNull because it has no null helper, so CODE
 * and null checks go through the indexer and IsNull.
 */
using System.Data;

namespace ZvitData
{
    /// <summary>Data of an RTF document template: its card (RDCARD) with the form's character code.</summary>
    public class RtfTmplDS : DataSet
    {
        public RtfTmplDS() : base("RtfTmplDS")
        {
            Tables.Add(RDCARD);
        }

        public RDCARDDataTable RDCARD { get; } = new RDCARDDataTable();

        public class RDCARDDataTable : TypedTable<RDCARDRow>
        {
            public RDCARDDataTable() : base("RDCARD", "CODE", typeof(long), "CHARCODE", typeof(string)) { }
        }

        public class RDCARDRow : DataRow
        {
            internal RDCARDRow(DataRowBuilder rb) : base(rb) { }

            public string CHARCODE { get => (string)this["CHARCODE"]; set => this["CHARCODE"] = value; }
        }
    }
}
