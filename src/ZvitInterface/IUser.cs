using System.Collections.Generic;
using ZvitData;

namespace ZvitInterface
{
    /// <summary>Program users.</summary>
    public interface IUser
    {
        bool CheckUserAdministrator(long user);

        UsersDS.UserDataTable GetUserData(int user);

        UserProxyDesc GetUserProxy(long user);

        /// <summary>Government certificates to load (or, with update, to update), by type.</summary>
        Dictionary<string, byte[]> GetGovCertToLoad(bool update);

        void DeleteLoadedCert(List<string> types);
    }
}
