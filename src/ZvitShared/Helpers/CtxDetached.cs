/*
 * Builds, once per user and organisation, a copy of a session context moved to the firm's main
 * organisation, and caches it until ClearCache empties the cache; one lock covers both the lookup
 * and the insert.
 */
using System;
using System.Collections.Generic;
using DMF.Config;
using ZvitInterface;

namespace ZvitShared.Helpers
{
    /// <summary>Contexts derived from a session context, cached until ClearCache.</summary>
    public static class CtxDetached
    {
        private static readonly Dictionary<Tuple<long, long>, Ctx> _MainOrgInstances = new Dictionary<Tuple<long, long>, Ctx>();

        /// <summary>
        /// The same session in the firm's main organisation (the firm's ORGMAIN); a firm without a
        /// main organisation is its own.
        /// </summary>
        public static Ctx GetMainOrgInstance(Ctx ctx)
        {
            // The key is only the user and the caller's own organisation, so a later ctx with
            // different flag values still gets the first cached copy.
            Tuple<long, long> key = Tuple.Create(ctx.UserID, ctx.OrgID);
            lock (_MainOrgInstances)
            {
                Ctx main;
                if (!_MainOrgInstances.TryGetValue(key, out main))
                {
                    // Runs inside the lock, so concurrent callers wait for this server call.
                    object mainOrg = DMFEnvironment.GetObject<IOrg>().GetOrgFieldsByCode(ctx.OrgID, new string[] { "ORGMAIN" })[0];
                    // Null or DBNull keeps the caller's own organisation, so an empty ORGMAIN for
                    // org 42 gives 42; any other value is converted to long.
                    long mainOrgId = mainOrg == null || mainOrg == DBNull.Value ? ctx.OrgID : Convert.ToInt64(mainOrg);
                    // Apart from user id, name and organisation, only these four flags are carried
                    // over.
                    main = new Ctx(ctx.UserID, ctx.UserName, mainOrgId)
                    {
                        IsUnifiedAutoProc = ctx.IsUnifiedAutoProc,
                        SwitchNaklRoute = ctx.SwitchNaklRoute,
                        SwitchNaklRouteInterval = ctx.SwitchNaklRouteInterval,
                        AutoProcMailReceiving = ctx.AutoProcMailReceiving
                    };
                    _MainOrgInstances[key] = main;
                }
                return main;
            }
        }

        public static void ClearCache()
        {
            lock (_MainOrgInstances)
            {
                _MainOrgInstances.Clear();
            }
        }
    }
}
