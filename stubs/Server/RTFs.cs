// Stand-in for the application server's RTF document service: where a document goes (CARD.ROUTE).
using System;
using System.Collections.Generic;
using ZvitInterface;
using ZvitInterface.RstCommon;
using ZvitInterface.RTFDoc;

namespace Server
{
    public partial class AppServer : IRTFs
    {
        private void SchemaRTFs() => AddSchema("CARD", new[] { ("ROUTE", typeof(int)) });

        public Dictionary<string, int> GetRefBookValues(ProposedValListType book) => throw new NotImplementedException();

        public RTFDocRoute GetDocRoute(long cardCode) => Card(cardCode)["ROUTE"] is int route ? (RTFDocRoute)route : 0;

        public string GetCharcodeByCardcode(long cardCode) => throw new NotImplementedException();

        public string GetRDCardNumDate(long cardCode) => throw new NotImplementedException();
    }
}
