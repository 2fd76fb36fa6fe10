using System;
using ZvitData;

namespace ZvitInterface
{
    /// <summary>Firms (organisations) kept by the server.</summary>
    public interface IOrg
    {
        OrgDS GetOrgListForLogin();

        OrgDS GetOrgByCode(long orgCode);

        long GetOrgCode(string edrpou, string dept);

        /// <summary>Takes a lock on the firm for this client; the id releases it.</summary>
        Guid CreateOrgResource(string edrpou, string dept, OrgMode mode);

        bool CheckExistORGParams(string[] fields, string[] values, out long code);

        /// <summary>Values of the named ORG columns of a firm, in the same order (DBNull when empty).</summary>
        object[] GetOrgFieldsByCode(long orgCode, string[] fields);

        DateTime GetOrgDateBeg(long orgCode);

        MainOrgParams GetMainOrgParams(long orgCode);

        OrgFlags GetOrgFlags(long orgCode);

        void SetOrgFlags(long orgCode, OrgFlags flags);

        bool IsOrgJur(long orgCode);

        object GetColValueByOrgID(string column, long orgCode);

        int OrgFormPackage(long orgCode);

        bool CanEditExternallySyncedPartner(long orgCode);

        bool CheckSavePwdForEnciph(long orgCode, long user);

        bool GetShowChildInPacks(long orgCode, long user);
    }
}
