using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DMF.Config;
using ZvitClientInterface;
using ZvitInterface;
using ZvitInterface.Adm;
using ZvitShared.Helpers;

namespace ZvitShared.Mechanics
{
    /// <summary>
    /// Access of the session's user to subsystems, from the user's rights on the server: an
    /// administrator may use everything; any other user may use a subsystem when he is in the role
    /// named after it ("Nal"), or for a particular setting in the role "Nal.Setting" or
    /// "Nal.Setting=value". Of several subsystems OR-ed together, any one is enough. The roles are not
    /// bound to firms, so excludeOrgId does not narrow the answer. Answers are cached until ResetCache.
    /// </summary>
    public static class SubSystemAccessShared
    {
        private const string DeniedMessage = "Доступ заборонено. Зверніться до адміністратора.";

        private static readonly Dictionary<string, bool> _Cache = new Dictionary<string, bool>();

        public static void ResetCache()
        {
            lock (_Cache)
            {
                _Cache.Clear();
            }
        }

        public static bool IsAccess(Ctx ctx, SubSystems ss, bool excludeOrgId)
        {
            return Check(ctx, ss, null, excludeOrgId, false);
        }

        public static bool IsAccess(Ctx ctx, SubSystems ss, SettingsType st, bool showMsg)
        {
            return Check(ctx, ss, "." + st, false, showMsg);
        }

        public static bool IsAccess(Ctx ctx, SubSystems ss, SettingsType st, object sv, bool showMsg)
        {
            return Check(ctx, ss, "." + st + "=" + sv, false, showMsg);
        }

        private static bool Check(Ctx ctx, SubSystems ss, string setting, bool excludeOrgId, bool showMsg)
        {
            string key = ctx.UserID + "/" + (excludeOrgId ? "*" : ctx.OrgID.ToString()) + "/" + (int)ss + setting;
            bool access;
            lock (_Cache)
            {
                if (!_Cache.TryGetValue(key, out access))
                {
                    access = DMFEnvironment.GetObject<IUser>().CheckUserAdministrator(ctx.UserID) || IsInSubSystemRole(ctx.UserID, ss, setting);
                    _Cache[key] = access;
                }
            }
            if (!access && showMsg)
                MsgBox.Show(DeniedMessage, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return access;
        }

        private static bool IsInSubSystemRole(long user, SubSystems ss, string setting)
        {
            IManageUsersData usersData = DMFEnvironment.GetObject<IManageUsersData>();
            foreach (SubSystems one in Enum.GetValues(typeof(SubSystems)))
            {
                if (one != SubSystems.None && (ss & one) == one && usersData.IsInRole(user, Enum.GetName(typeof(SubSystems), one) + setting))
                    return true;
            }
            return false;
        }
    }
}
