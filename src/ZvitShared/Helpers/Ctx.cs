using System;
using DMF.Config;
using ZvitInterface;

namespace ZvitShared.Helpers
{
    /// <summary>The session context: who works, in which firm, and the session's settings.</summary>
    public class Ctx : CtxBase
    {
        public Ctx(long userId, string userName, long orgId)
        {
            UserID = userId;
            UserName = userName;
            OrgID = orgId;
        }

        public long UserID { get; }

        public string UserName { get; }

        public long OrgID { get; }

        /// <summary>The session runs inside the unified automatic processing.</summary>
        public bool IsUnifiedAutoProc { get; set; }

        public int SwitchNaklRouteInterval { get; set; }

        public bool SwitchNaklRoute { get; set; }

        /// <summary>The session's user, computer and firm (EDRPOU and branch from the firm's card).</summary>
        public UserInfo GetUserInfo()
        {
            object[] fields = DMFEnvironment.GetObject<IOrg>().GetOrgFieldsByCode(OrgID, new string[] { "EDRPOU", "DEPT" });
            return new UserInfo
            {
                userName = UserName,
                computerName = Environment.MachineName,
                orgEDRPOU = fields[0] as string,
                orgDEPT = fields[1] as string
            };
        }
    }
}
