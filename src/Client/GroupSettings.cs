/*
 * Copies a workgroup's membership to another group. The constructor reads the user ids and role
 * codes of the source group, and Save writes them to the destination group using the given
 * CopyGroupChange mode.
 */
using System.Collections.Generic;
using ZvitData;
using ZvitInterface;
using ZvitInterface.Adm;

namespace ZvitClientInterface.Client
{
	public class GroupSettings
	{
		long		_destGroupId;
		public GroupSettings(long sourceGroupId, long destGroupId, CopyGroupChange c)
		{
			_destGroupId = destGroupId;
			_copyGroupChange = c;
			// A snapshot is taken here, so changes to the source group after construction are not
			// seen by Save.
			InitUsersList(sourceGroupId);
			InitRolesList(sourceGroupId);
		}

		List<long>		_usersId		= new List<long>();
		List<long>		_rolesId		= new List<long>();
		CopyGroupChange _copyGroupChange = CopyGroupChange.AllChange;

		private void InitUsersList(long groupId)
		{
			ManageUsersDS.IUserDataTable Table = ObjHelper.GetManageUsersData.GetUserListByWorkgroupId(groupId);

			// A null table leaves the list empty, and Save then sends an empty array.
			if (Table == null)
			{
				return;
			}

			foreach (ManageUsersDS.IUserRow Row in Table)
			{
				_usersId.Add(Row.rcd);
			}
		}

		private void InitRolesList(long groupId)
		{
			ManageRolesDS.RoleCustDataTable Table = ObjHelper.GetManageRolesData.GetRolesByGroupId(groupId);

			if (Table == null)
			{
				return;
			}

			foreach (ManageRolesDS.RoleCustRow Row in Table)
			{
				_rolesId.Add(Row.code);
			}
		}

		public bool Save()
		{
			return ObjHelper.GetManageRolesData.SaveGroup(_destGroupId, _usersId.ToArray(), _rolesId.ToArray(), _copyGroupChange);
		}
	}
}
