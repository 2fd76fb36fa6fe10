// Stand-in for the application server's government query service: the queries and answers (GOVQRY) of the firms' documents.
using System;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IGovQry
    {
        private void SchemaGovQry() => AddSchema("GOVQRY", new[] { ("CODE", typeof(long)), ("IDORG", typeof(long)), ("PART", typeof(int)),
            ("QRYDATE", typeof(DateTime)), ("REGDATE", typeof(DateTime)), ("QRYNUM", typeof(string)), ("REGNUM", typeof(string)),
            ("CARDCODE", typeof(long)), ("QRYTEXT", typeof(byte[])), ("FORMCODE", typeof(long)), ("PROCEEDTEXT", typeof(byte[])), ("IDQRYPARENT", typeof(long)) });

        public void InsertQry(int orgId, ZFormPart part, DateTime qryDate, DateTime regDate, string qryNum, string regNum, long cardCode, byte[] qryText, long formCode) =>
            Store.Tables["GOVQRY"].Rows.Add(NewKey("GOVQRY"), orgId, (int)part, qryDate, regDate, qryNum, regNum, cardCode, qryText, formCode);

        public void UpdateQry(long cardCode, byte[] proceedText) => Row("GOVQRY", "CARDCODE", cardCode)["PROCEEDTEXT"] = proceedText;
    }
}
