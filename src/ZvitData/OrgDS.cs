/*
 * Typed DataSet with two tables about firms. ORG is the full record, with identifier codes, names
 * and several short columns; OrgShortList is a lighter list carrying only CODE, EDRPOU, DEPT and
 * NAME. The tables share column names but no relation, so a row of one is matched to the other by
 * CODE. Each row type casts its columns by name and pairs them with Is...Null checks.
 */
using System.Data;

namespace ZvitData
{
    /// <summary>Firms: the full ORG record and the short list of the login's firms.</summary>
    public class OrgDS : DataSet
    {
        public OrgDS() : base("OrgDS")
        {
            Tables.Add(ORG);
            // ORG is added first and OrgShortList second, which fixes their indexes in Tables.
            Tables.Add(OrgShortList);
        }

        public ORGDataTable ORG { get; } = new ORGDataTable();

        public OrgShortListDataTable OrgShortList { get; } = new OrgShortListDataTable();

        public class ORGDataTable : TypedTable<ORGRow>
        {
            /// <summary>
            /// The five columns after NAME are short, so their properties return short rather than
            /// bool, and any test for nonzero is left to the caller.
            /// </summary>
            public ORGDataTable() : base("ORG", "CODE", typeof(long), "EDRPOU", typeof(string), "DEPT", typeof(string),
                "SHORTNAME", typeof(string), "NAME", typeof(string), "CHILDORGSEND", typeof(short), "PROCPTAX", typeof(short),
                "USESHORTCURRENCY", typeof(short), "REGLIMITHIDE", typeof(short), "EXCISESPOILERHIDE", typeof(short))
            {
            }
        }

        public class ORGRow : DataRow
        {
            internal ORGRow(DataRowBuilder rb) : base(rb) { }

            /// <summary>
            /// CODE has no null check; the other getters throw InvalidCastException on DBNull, so
            /// call the matching Is...Null first.
            /// </summary>
            public long CODE { get => (long)this["CODE"]; set => this["CODE"] = value; }
            public string EDRPOU { get => (string)this["EDRPOU"]; set => this["EDRPOU"] = value; }
            public string DEPT { get => (string)this["DEPT"]; set => this["DEPT"] = value; }
            public string SHORTNAME { get => (string)this["SHORTNAME"]; set => this["SHORTNAME"] = value; }
            public string NAME { get => (string)this["NAME"]; set => this["NAME"] = value; }
            /// <summary>
            /// Example: for a row loaded with CHILDORGSEND as DBNull, this getter throws, while
            /// IsCHILDORGSENDNull returns true.
            /// </summary>
            public short CHILDORGSEND { get => (short)this["CHILDORGSEND"]; set => this["CHILDORGSEND"] = value; }
            public short PROCPTAX { get => (short)this["PROCPTAX"]; set => this["PROCPTAX"] = value; }
            public short USESHORTCURRENCY { get => (short)this["USESHORTCURRENCY"]; set => this["USESHORTCURRENCY"] = value; }
            public short REGLIMITHIDE { get => (short)this["REGLIMITHIDE"]; set => this["REGLIMITHIDE"] = value; }
            public short EXCISESPOILERHIDE { get => (short)this["EXCISESPOILERHIDE"]; set => this["EXCISESPOILERHIDE"] = value; }

            public bool IsEDRPOUNull() => IsNull("EDRPOU");
            public bool IsDEPTNull() => IsNull("DEPT");
            public bool IsSHORTNAMENull() => IsNull("SHORTNAME");
            public bool IsNAMENull() => IsNull("NAME");
            public bool IsCHILDORGSENDNull() => IsNull("CHILDORGSEND");
            public bool IsPROCPTAXNull() => IsNull("PROCPTAX");
            public bool IsUSESHORTCURRENCYNull() => IsNull("USESHORTCURRENCY");
            public bool IsREGLIMITHIDENull() => IsNull("REGLIMITHIDE");
            public bool IsEXCISESPOILERHIDENull() => IsNull("EXCISESPOILERHIDE");
        }

        public class OrgShortListDataTable : TypedTable<OrgShortListRow>
        {
            /// <summary>
            /// The short list has no SHORTNAME and none of the short columns, so code that moves
            /// data between the two tables cannot expect them here.
            /// </summary>
            public OrgShortListDataTable() : base("OrgShortList", "CODE", typeof(long), "EDRPOU", typeof(string),
                "DEPT", typeof(string), "NAME", typeof(string))
            {
            }
        }

        public class OrgShortListRow : DataRow
        {
            internal OrgShortListRow(DataRowBuilder rb) : base(rb) { }

            public long CODE { get => (long)this["CODE"]; set => this["CODE"] = value; }
            /// <summary>
            /// Unlike in ORG, EDRPOU has no null helper in this table; IsNull("EDRPOU") covers it.
            /// </summary>
            public string EDRPOU { get => (string)this["EDRPOU"]; set => this["EDRPOU"] = value; }
            public string DEPT { get => (string)this["DEPT"]; set => this["DEPT"] = value; }
            public string NAME { get => (string)this["NAME"]; set => this["NAME"] = value; }

            public bool IsDEPTNull() => IsNull("DEPT");
            public bool IsNAMENull() => IsNull("NAME");
        }
    }
}
