// Stand-in for the application server's resource lock service: the sessions holding firms (BLOCKUSER) and the
// patches downloaded to the server and not installed yet (PATCH).
using System;
using System.Collections.Generic;
using System.Linq;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IBlockResource
    {
        private void SchemaBlockResource()
        {
            AddSchema("BLOCKUSER", new[] { ("BLOCKUSERID", typeof(Guid)), ("USERNAME", typeof(string)), ("COMPUTER", typeof(string)),
                ("EDRPOU", typeof(string)), ("DEPT", typeof(string)) });
            AddSchema("PATCH", new[] { ("NAME", typeof(string)), ("IS1C", typeof(short)), ("INSTALLED", typeof(short)) });
        }

        public List<UserInfo> GetAllUserInfo(Guid blockUserId) =>
            Rows("BLOCKUSER").Where(r => (Guid)r["BLOCKUSERID"] != blockUserId).Select(r => new UserInfo
            {
                userName = r["USERNAME"] as string,
                computerName = r["COMPUTER"] as string,
                orgEDRPOU = r["EDRPOU"] as string,
                orgDEPT = r["DEPT"] as string
            }).ToList();

        public bool HasNewPatches(long user, bool is1C, out string info)
        {
            var names = Rows("PATCH").Where(r => !PatchFlag(r, "INSTALLED") && PatchFlag(r, "IS1C") == is1C).Select(r => (string)r["NAME"]).ToList();
            info = string.Join(Environment.NewLine, names);
            return names.Count > 0;
        }

        private static bool PatchFlag(System.Data.DataRow r, string column) => !r.IsNull(column) && Convert.ToInt32(r[column]) != 0;
    }
}
