/*
 * Typed DataSet with one table, MAILSERVERS, holding a firm's SMTP and POP3 settings: server,
 * port, login, password, authentication and SSL, plus an e-mail address. Rows are keyed by CODE
 * and tied to the firm by IDORG. Only CODE and IDORG have typed properties; every other column is
 * read and written through the row indexer by name.
 */
using System.Data;

namespace ZvitData
{
    /// <summary>Mail settings of a firm (MAILSERVERS).</summary>
    public class MailAddrBookDS : DataSet
    {
        public MailAddrBookDS() : base("MailAddrBookDS")
        {
            Tables.Add(MAILSERVERS);
        }

        public MAILSERVERSDataTable MAILSERVERS { get; } = new MAILSERVERSDataTable();

        public class MAILSERVERSDataTable : TypedTable<MAILSERVERSRow>
        {
            /// <summary>
            /// Ports are int and the AUTH and SSL columns are short, so values read through the
            /// indexer must be cast to those types.
            /// </summary>
            public MAILSERVERSDataTable() : base("MAILSERVERS", "CODE", typeof(long), "IDORG", typeof(long),
                "SMTP_SERVER", typeof(string), "SMTP_PORT", typeof(int), "SMTP_LOGIN", typeof(string), "SMTP_PASS", typeof(string),
                "SMTP_AUTH", typeof(short), "SMTP_SSL", typeof(short), "POP3_SERVER", typeof(string), "POP3_PORT", typeof(int),
                "POP3_LOGIN", typeof(string), "POP3_PASS", typeof(string), "POP3_AUTH", typeof(short), "POP3_SSL", typeof(short),
                "EMAIL", typeof(string))
            {
            }

            public MAILSERVERSRow NewMAILSERVERSRow() => (MAILSERVERSRow)NewRow();

            public void AddMAILSERVERSRow(MAILSERVERSRow row) => Rows.Add(row);
        }

        public class MAILSERVERSRow : DataRow
        {
            internal MAILSERVERSRow(DataRowBuilder rb) : base(rb) { }

            public long CODE { get => (long)this["CODE"]; set => this["CODE"] = value; }
            public long IDORG { get => (long)this["IDORG"]; set => this["IDORG"] = value; }
        }
    }
}
