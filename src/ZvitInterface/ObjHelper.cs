/*
 * Exposes each server interface as a static property. A property body runs on every read, so each
 * use calls DMFEnvironment again and nothing is cached here; each read gets whatever the provider
 * returns at that moment.
 */
using DMF.Config;

namespace ZvitInterface
{
    /// <summary>
    /// Shortcuts to the server objects. Each getter resolves through the provider the caller set on
    /// DMFEnvironment, so it returns the same object as DMFEnvironment.GetObject&lt;T&gt;().
    /// </summary>
    public static class ObjHelper
    {
        public static IAccessToForms GetAccessToForms => DMFEnvironment.GetObject<IAccessToForms>();

        public static ICert GetCert => DMFEnvironment.GetObject<ICert>();

        public static IContribution GetContribution => DMFEnvironment.GetObject<IContribution>();

        public static IGlobalConfig GetGlobalConfig => DMFEnvironment.GetObject<IGlobalConfig>();

        public static IGovQry GetGovQry => DMFEnvironment.GetObject<IGovQry>();

        /// <summary>
        /// Named GetIMail, but its type is IZMail; search for it by type, not by name.
        /// </summary>
        public static IZMail GetIMail => DMFEnvironment.GetObject<IZMail>();

        public static IManageRolesData GetManageRolesData => DMFEnvironment.GetObject<IManageRolesData>();

        public static IManageUsersData GetManageUsersData => DMFEnvironment.GetObject<IManageUsersData>();

        public static INakl GetNakl => DMFEnvironment.GetObject<INakl>();

        public static IOrg GetOrg => DMFEnvironment.GetObject<IOrg>();

        public static IRTFs GetRTFs => DMFEnvironment.GetObject<IRTFs>();

        public static IRefBook GetRefBook => DMFEnvironment.GetObject<IRefBook>();

        public static IReps GetReps => DMFEnvironment.GetObject<IReps>();

        public static IUser GetUser => DMFEnvironment.GetObject<IUser>();

        /// <summary>
        /// Returns ILinkNumber despite the spelling of its name; keep the name as it stands when
        /// calling it.
        /// </summary>
        public static ILinkNumber GetLinckNunber => DMFEnvironment.GetObject<ILinkNumber>();

        /// <summary>
        /// Named Progress with no Get prefix, but it returns IServerFiles like any other getter
        /// here.
        /// </summary>
        public static IServerFiles Progress => DMFEnvironment.GetObject<IServerFiles>();
    }
}
