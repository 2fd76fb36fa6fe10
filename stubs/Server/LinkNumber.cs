// Stand-in for the application server's usage statistics service: the daily statistics it is sent (OSDAYSTAT).
using System;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : ILinkNumber
    {
        private void SchemaLinkNumber() => AddSchema("OSDAYSTAT", new[] { ("USERID", typeof(long)), ("EDRPOU", typeof(string)),
            ("DEPT", typeof(string)), ("OSNAME", typeof(string)), ("HWID", typeof(string)), ("CPUID", typeof(string)),
            ("NETID", typeof(string)), ("DATE", typeof(DateTime)) });

        public bool SendOSDayStat(long user, string edrpou, string dept, string osName, string hwid, string cpuId, string netId)
        {
            Store.Tables["OSDAYSTAT"].Rows.Add(user, edrpou, dept, osName, hwid, cpuId, netId, DateTime.Now);
            return true;
        }
    }
}
