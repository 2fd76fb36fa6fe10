// Stand-in for the application server's event journal: events go to the store's EVENTS table.
using System;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IJournalEvents
    {
        public void CurrentEvent(LogEnum eventType, string text, long user, string machine, long? firm, long? cardCode)
        {
            Store.Tables["EVENTS"].Rows.Add(NewKey("EVENTS"), user, (object)firm ?? DBNull.Value, (int)eventType, text,
                (object)cardCode ?? DBNull.Value, DateTime.Now);
        }
    }
}
