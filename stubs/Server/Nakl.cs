// Stand-in for the application server's tax invoice service: the firms' registry settings (ORG) and the tax
// service's registration of an invoice (CARD).
using System;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : INakl
    {
        private void SchemaNakl()
        {
            AddSchema("ORG", new[] { ("FETCHROWCNTRNN", typeof(int)) });
            AddSchema("CARD", new[] { ("SENDDPADATE", typeof(DateTime)), ("SENDDPANUM", typeof(string)) });
        }

        public int GetFetchRowCntRNN(long orgCode) => Org(orgCode)?["FETCHROWCNTRNN"] is int n ? n : 0;

        public void LogConvertNakl(long orgCode) =>
            ((IJournalEvents)this).CurrentEvent(LogEnum.Restore, "Податкові накладні перенесено", 0, Environment.MachineName, orgCode, null);

        public void FillSEND_DPA_InfoInNakl(long cardCode, DateTime regTime, string regNum)
        {
            var card = Row("CARD", "CODE", cardCode);
            card["SENDDPADATE"] = regTime;
            card["SENDDPANUM"] = regNum;
        }
    }
}
