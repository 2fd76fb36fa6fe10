// Stand-in for the application server's RTF document service: where a document goes (CARD.ROUTE).
using System;
using System.Collections.Generic;
using System.Data;
using ZvitInterface;
using ZvitInterface.RstCommon;
using ZvitInterface.RTFDoc;

namespace Server
{
    public partial class AppServer : IRTFs
    {
        private void SchemaRTFs()
        {
            AddSchema("CARD", new[] { ("ROUTE", typeof(int)) });
            AddSchema("RDCARD", new[] { ("NUM", typeof(string)), ("DOCDATE", typeof(DateTime)) });
        }

        /// <summary>A reference book is the store table named after the book (without "PVLT_"): its names with their codes.</summary>
        public Dictionary<string, int> GetRefBookValues(ProposedValListType book)
        {
            Dictionary<string, int> values = new Dictionary<string, int>();
            foreach (DataRow r in Rows(book.ToString().Substring(5)))
                values[(string)r["NAME"]] = Convert.ToInt32(r["CODE"]);
            return values;
        }

        public RTFDocRoute GetDocRoute(long cardCode) => Card(cardCode)["ROUTE"] is int route ? (RTFDocRoute)route : 0;

        public string GetCharcodeByCardcode(long cardCode) => (string)Row("RDCARD", "CODE", cardCode)?["CHARCODE"];

        public string GetRDCardNumDate(long cardCode) =>
            Row("RDCARD", "CODE", cardCode) is DataRow r ? string.Format("№ {0} від {1:dd.MM.yyyy}", r["NUM"], r["DOCDATE"]) : "";
    }
}
