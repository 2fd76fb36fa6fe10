// Stand-in for the application server's user service: the store's User table, and the government
// certificates waiting to be loaded (GOVCERT table).
using System;
using System.Collections.Generic;
using System.Linq;
using ZvitData;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IUser
    {
        private void SchemaUser()
        {
            AddSchema("User", new[] { ("ISADMIN", typeof(short)) });
            AddSchema("GOVCERT", new[] { ("TYPE", typeof(string)), ("ISUPDATE", typeof(short)), ("DATA", typeof(string)) });
        }

        public bool CheckUserAdministrator(long user) => Row("User", "CODE", user) is var r && r != null && !r.IsNull("ISADMIN") && (short)r["ISADMIN"] != 0;

        public UsersDS.UserDataTable GetUserData(int user) => Fill(new UsersDS().User, Rows("User", "CODE", user));

        public UserProxyDesc GetUserProxy(long user)
        {
            var r = Row("User", "CODE", user);
            if (r == null || r.IsNull("PXURL"))
                return null;
            return new UserProxyDesc
            {
                Url = (string)r["PXURL"],
                Login = r["PXLOGIN"] as string,
                Pass = r["PXPWD"] as string,
                UseProxyVar = r.IsNull("PX") ? ProxyUsageVariant.Global : (ProxyUsageVariant)(short)r["PX"]
            };
        }

        public Dictionary<string, byte[]> GetGovCertToLoad(bool update) =>
            Rows("GOVCERT").Where(r => (!r.IsNull("ISUPDATE") && (short)r["ISUPDATE"] != 0) == update)
                .ToDictionary(r => (string)r["TYPE"], r => Convert.FromBase64String((string)r["DATA"]));

        public void DeleteLoadedCert(List<string> types)
        {
            foreach (var r in Rows("GOVCERT").Where(r => types.Contains((string)r["TYPE"])).ToList())
                r.Delete();
        }
    }
}
