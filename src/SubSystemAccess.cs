/*
 * Static entry points for subsystem access checks that forward to SubSystemAccessShared, always
 * passing Globals.Ctx.
 */
using ZvitInterface;
using ZvitClientInterface.Client;
using ZvitInterface.Adm;
using DMF.Config;
using ZvitClientInterface;

namespace ZvitClientInterface
{
    public static class SubSystemAccess
    {
        public static void ResetCache()
        {
            ZvitShared.Mechanics.SubSystemAccessShared.ResetCache();
        }

        public static bool IsAccess(SubSystems ss)
        {
            // Passes false for excludeOrgId.
            return ZvitShared.Mechanics.SubSystemAccessShared.IsAccess(Globals.Ctx, ss, false);
        }

        public static bool IsAccess(SubSystems ss, bool excludeOrgId)
        {
            return ZvitShared.Mechanics.SubSystemAccessShared.IsAccess(Globals.Ctx, ss, excludeOrgId);
        }

        public static bool IsAccess(SubSystems ss, SettingsType st, bool showMsg)
        {
            return ZvitShared.Mechanics.SubSystemAccessShared.IsAccess(Globals.Ctx, ss, st, showMsg);
        }

        public static bool IsAccess(SubSystems ss, SettingsType st, object sv, bool showMsg)
        {
            return ZvitShared.Mechanics.SubSystemAccessShared.IsAccess(Globals.Ctx, ss, st, sv, showMsg);
        }

        public static bool IsAccessReceiveAll()
        {
            // Checks subsystem _135449 with excludeOrgId set to false.
            return ZvitShared.Mechanics.SubSystemAccessShared.IsAccess(Globals.Ctx, SubSystems._135449, false);
        }
    }
}
