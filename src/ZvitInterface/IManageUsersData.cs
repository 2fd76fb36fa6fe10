/*
 * Declares lookups from roles and users to workgroups, from users to roles and from workgroups to
 * users, plus a role check that takes the role by name rather than by id.
 */
using ZvitData;

namespace ZvitInterface
{
    /// <summary>Users, their workgroups and roles.</summary>
    public interface IManageUsersData
    {
        ManageUsersDS.WorkgroupsDataTable GetWorkGroupsByRoleId(long roleId);

        ManageUsersDS.WorkgroupsDataTable GetWorkGroups(long user);

        ManageUsersDS.RoleCustDataTable GetRoleCustByUserId(long user);

        ManageUsersDS.IUserDataTable GetUserListByWorkgroupId(long groupId);

        bool IsInRole(long user, string roleName);
    }
}
