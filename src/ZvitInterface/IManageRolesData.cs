/*
 * Declares role administration: listing a role's users and a group's roles, saving memberships as
 * id arrays from the role's, the user's or the group's side, and checking a user's access to a
 * form within a firm.
 */
using ZvitData;
using ZvitInterface.Adm;

namespace ZvitInterface
{
    /// <summary>Roles and their members; access to report forms (blanks).</summary>
    public interface IManageRolesData
    {
        ManageRolesDS.IUserDataTable GetUsersByRoleId(long roleId);

        ManageRolesDS.RoleCustDataTable GetRolesByGroupId(long groupId);

        bool SaveRole(long roleId, long[] users, long[] groups);

        bool SaveUser(long user, long[] groups, long[] roles);

        bool SaveGroup(long groupId, long[] users, long[] roles, CopyGroupChange change);

        bool IsBlankAccess(long user, long firm, long formId);
    }
}
