// Stand-in for the application server's mail service: the firms' mail settings (MAILSERVERS) and their mailboxes
// (MAILIN: messages that came for a firm, taken into its documents' journals when the correspondence is received).
using System;
using System.Data;
using System.Linq;
using ZvitData;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IZMail
    {
        private void SchemaMail()
        {
            AddSchema("MAILIN", new[] { ("CODE", typeof(long)), ("ORGCODE", typeof(long)), ("CARDCODE", typeof(long)), ("OPERTYPE", typeof(short)),
                ("FILENAME", typeof(string)), ("DATAFILE", typeof(byte[])), ("RECEIVED", typeof(short)) });
            AddSchema("CARDJOURNALOPER", new[] { ("UNREAD", typeof(short)), ("READUSER", typeof(long)) });
        }

        /// <summary>A row of CODE 0 is the settings of its firm (IDORG): they replace the firm's settings, or are added.</summary>
        public void SaveMailSettings(MailAddrBookDS.MAILSERVERSDataTable table)
        {
            foreach (MailAddrBookDS.MAILSERVERSRow row in table)
            {
                DataRow dst = row.CODE == 0 ? Row("MAILSERVERS", "IDORG", row.IDORG) : Row("MAILSERVERS", "CODE", row.CODE);
                if (dst == null)
                    Insert("MAILSERVERS", row)["CODE"] = NewKey("MAILSERVERS");
                else
                    foreach (DataColumn c in table.Columns)
                        if (c.ColumnName != "CODE")
                            dst[c.ColumnName] = row[c];
            }
        }

        /// <summary>Mailboxes at ukr.net get that service's current servers and ports (over SSL).</summary>
        public void CorrectUkrNetServers()
        {
            foreach (DataRow r in Rows("MAILSERVERS").Where(r => (r["EMAIL"] as string ?? "").EndsWith("@ukr.net", StringComparison.OrdinalIgnoreCase)))
            {
                r["SMTP_SERVER"] = "smtp.ukr.net";
                r["SMTP_PORT"] = 465;
                r["SMTP_SSL"] = 1;
                r["POP3_SERVER"] = "pop3.ukr.net";
                r["POP3_PORT"] = 995;
                r["POP3_SSL"] = 1;
            }
        }

        /// <summary>
        /// Takes the firm's new messages into the journals of their documents, unread; false when the firm has no
        /// mailbox set up.
        /// </summary>
        public bool ReceiveCorrespondence(long orgCode, long user)
        {
            if (Row("MAILSERVERS", "IDORG", orgCode) == null)
                return false;
            foreach (DataRow m in Rows("MAILIN", "ORGCODE", orgCode).Where(m => m.IsNull("RECEIVED") || (short)m["RECEIVED"] == 0).ToList())
            {
                DataRow op = Store.Tables["CARDJOURNALOPER"].NewRow();
                op["CODE"] = NewKey("CARDJOURNALOPER");
                foreach (string c in new[] { "CARDCODE", "OPERTYPE", "FILENAME", "DATAFILE" })
                    op[c] = m[c];
                op["UNREAD"] = 1;
                Store.Tables["CARDJOURNALOPER"].Rows.Add(op);
                m["RECEIVED"] = 1;
            }
            return true;
        }
    }
}
