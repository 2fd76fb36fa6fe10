using System;
using System.Collections.Generic;

namespace ZvitInterface
{
    /// <summary>Locks of firms by client sessions, and patch notices.</summary>
    public interface IBlockResource
    {
        /// <summary>The sessions holding locks, except the given one.</summary>
        List<UserInfo> GetAllUserInfo(Guid blockUserId);

        bool HasNewPatches(long user, bool is1C, out string info);
    }
}
