/*
 * Copies a role's assignments to another role. The constructor records the user ids and group
 * codes linked to the source role, and Save hands both arrays to SaveRole for the destination
 * role.
 */
using System.Collections.Generic;
using ZvitData;
using ZvitInterface;

namespace ZvitClientInterface.Client
{
	public class RoleSettings
	{
		long		_sourceRoleId;
		long		_destRoleId;
		public RoleSettings(long sourceRoleId, long destRoleId)
		{
			_sourceRoleId = sourceRoleId;
			_destRoleId = destRoleId;
			InitUsersList(_sourceRoleId);
			InitGroupsList(_sourceRoleId);
		}

		List<long>		_usersId = new List<long>();
		List<long>		_groupsId = new List<long>();

		private void InitUsersList(long roleId)
		{
			ManageRolesDS.IUserDataTable usersTable = ObjHelper.GetManageRolesData.GetUsersByRoleId(roleId);

			// Null leaves the list empty rather than failing, and Save still runs with an empty
			// array.
			if (usersTable == null)
			{
				return;
			}

			foreach (ManageRolesDS.IUserRow Row in usersTable)
			{
				_usersId.Add(Row.rcd);
			}
		}

		private void InitGroupsList(long roleId)
		{
			ManageUsersDS.WorkgroupsDataTable groupsTable = ObjHelper.GetManageUsersData.GetWorkGroupsByRoleId(roleId);

			if (groupsTable == null)
			{
				return;
			}

			foreach (ManageUsersDS.WorkgroupsRow Row in groupsTable)
			{
				_groupsId.Add(Row.code);
			}
		}

		/// <summary>
		/// Uses the ids captured at construction, not a fresh read.
		/// </summary>
		public bool Save()
		{
			return ObjHelper.GetManageRolesData.SaveRole(_destRoleId, _usersId.ToArray(), _groupsId.ToArray());
		}
	}
}
