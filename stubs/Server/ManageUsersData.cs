// Stand-in for the application server's user administration service: workgroups (Workgroups), roles
// (RoleCust) and users, linked through the tables of ManageRolesData.cs.
using System.Linq;
using ZvitData;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IManageUsersData
    {
        public ManageUsersDS.WorkgroupsDataTable GetWorkGroupsByRoleId(long roleId) =>
            Fill(new ManageUsersDS.WorkgroupsDataTable(), Rows("Workgroups").Where(r => Linked("GROUPROLE", "ROLEID", roleId, "GROUPID").Contains((long)r["code"])));

        public ManageUsersDS.WorkgroupsDataTable GetWorkGroups(long user) =>
            Fill(new ManageUsersDS.WorkgroupsDataTable(), Rows("Workgroups").Where(r => Linked("USERGROUP", "USERID", user, "GROUPID").Contains((long)r["code"])));

        public ManageUsersDS.RoleCustDataTable GetRoleCustByUserId(long user) =>
            Fill(new ManageUsersDS.RoleCustDataTable(), Rows("RoleCust").Where(r => Linked("USERROLE", "USERID", user, "ROLEID").Contains((long)r["code"])));

        public ManageUsersDS.IUserDataTable GetUserListByWorkgroupId(long groupId)
        {
            var table = new ManageUsersDS.IUserDataTable();
            foreach (long user in Linked("USERGROUP", "GROUPID", groupId, "USERID"))
                table.Rows.Add(user);
            return table;
        }

        public bool IsInRole(long user, string roleName) =>
            Rows("RoleCust", "name", roleName).Any(r => UserRoles(user).Contains((long)r["code"]));
    }
}
