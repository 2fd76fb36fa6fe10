/*
 * Copies a user's workgroup and role memberships to another user. The constructor reads them from
 * the source user into two lists, and Save passes them to SaveUser for the destination user.
 */
using System.Collections.Generic;
using ZvitData;
using ZvitInterface;

namespace ZvitClientInterface.Client
{
	public class UserSettings
	{
		long		_sourceUserId;
		long		_destUserId;

		readonly List<long>		_rolesId = new List<long>();
		readonly List<long>		_groupsId = new List<long>();

		public UserSettings(long sourceUserId, long destUserId)
		{
			_sourceUserId = sourceUserId;
			_destUserId = destUserId;
			InitGroupsList(_sourceUserId);
			InitRolesList(_sourceUserId);
		}

		private void InitGroupsList(long userId)
		{
			ManageUsersDS.WorkgroupsDataTable groupsTable = ObjHelper.GetManageUsersData.GetWorkGroups(userId);

			if (groupsTable == null)
			{
				return;
			}

			foreach (ManageUsersDS.WorkgroupsRow Row in groupsTable)
			{
				_groupsId.Add(Row.code);
			}
		}

		private void InitRolesList(long userId)
		{
			ManageUsersDS.RoleCustDataTable rolesTable = ObjHelper.GetManageUsersData.GetRoleCustByUserId(userId);

			// With no table the role list stays empty.
			if (rolesTable == null)
			{
				return;
			}

			foreach (ManageUsersDS.RoleCustRow Row in rolesTable)
			{
				_rolesId.Add(Row.code);
			}
		}

		public bool Save()
		{
			// Groups are passed before roles, and both arrays hold what was read at construction.
			return ObjHelper.GetManageRolesData.SaveUser(_destUserId, _groupsId.ToArray(), _rolesId.ToArray());
		}
	}
}
