// Stand-in for the application server's role service: roles (RoleCust) with their users and workgroups
// (link tables USERROLE, GROUPROLE, USERGROUP), and the roles' rights on report forms (ROLEFORM).
using System.Collections.Generic;
using System.Linq;
using ZvitData;
using ZvitInterface;
using ZvitInterface.Adm;

namespace Server
{
    public partial class AppServer : IManageRolesData
    {
        private void SchemaManageRoles()
        {
            AddSchema("USERROLE", new[] { ("USERID", typeof(long)), ("ROLEID", typeof(long)) });
            AddSchema("USERGROUP", new[] { ("USERID", typeof(long)), ("GROUPID", typeof(long)) });
            AddSchema("GROUPROLE", new[] { ("GROUPID", typeof(long)), ("ROLEID", typeof(long)) });
            AddSchema("ROLEFORM", new[] { ("ROLEID", typeof(long)), ("ORGCODE", typeof(long)), ("FORMID", typeof(long)) });
        }

        /// <summary>The other ends of the links of a table whose key column has the value.</summary>
        private IEnumerable<long> Linked(string table, string keyColumn, long key, string otherColumn) =>
            Rows(table, keyColumn, key).Select(r => (long)r[otherColumn]);

        /// <summary>Replaces the links of a key with links to the given values.</summary>
        private void Relink(string table, string keyColumn, long key, string otherColumn, long[] values)
        {
            foreach (var r in Rows(table, keyColumn, key).ToList())
                r.Delete();
            foreach (long v in values)
            {
                var row = Store.Tables[table].NewRow();
                row[keyColumn] = key;
                row[otherColumn] = v;
                Store.Tables[table].Rows.Add(row);
            }
        }

        /// <summary>The roles of a user: his own and those of his workgroups.</summary>
        private IEnumerable<long> UserRoles(long user) =>
            Linked("USERROLE", "USERID", user, "ROLEID").Concat(Linked("USERGROUP", "USERID", user, "GROUPID").SelectMany(g => Linked("GROUPROLE", "GROUPID", g, "ROLEID")));

        public ManageRolesDS.IUserDataTable GetUsersByRoleId(long roleId)
        {
            var table = new ManageRolesDS.IUserDataTable();
            foreach (long user in Linked("USERROLE", "ROLEID", roleId, "USERID"))
                table.Rows.Add(user);
            return table;
        }

        public ManageRolesDS.RoleCustDataTable GetRolesByGroupId(long groupId) =>
            Fill(new ManageRolesDS.RoleCustDataTable(), Rows("RoleCust").Where(r => Linked("GROUPROLE", "GROUPID", groupId, "ROLEID").Contains((long)r["code"])));

        public bool SaveRole(long roleId, long[] users, long[] groups)
        {
            Relink("USERROLE", "ROLEID", roleId, "USERID", users);
            Relink("GROUPROLE", "ROLEID", roleId, "GROUPID", groups);
            return true;
        }

        public bool SaveUser(long user, long[] groups, long[] roles)
        {
            Relink("USERGROUP", "USERID", user, "GROUPID", groups);
            Relink("USERROLE", "USERID", user, "ROLEID", roles);
            return true;
        }

        public bool SaveGroup(long groupId, long[] users, long[] roles, CopyGroupChange change)
        {
            Relink("USERGROUP", "GROUPID", groupId, "USERID", users);
            Relink("GROUPROLE", "GROUPID", groupId, "ROLEID", roles);
            return true;
        }

        public bool IsBlankAccess(long user, long firm, long formId) =>
            Rows("ROLEFORM", "FORMID", formId).Any(r => (long)r["ORGCODE"] == firm && UserRoles(user).Contains((long)r["ROLEID"]));
    }
}
