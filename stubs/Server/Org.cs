// Stand-in for the application server's firm service: the store's ORG table.
using System;
using System.Linq;
using ZvitData;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IOrg
    {
        private void SchemaOrg() => AddSchema("ORG", new[] { ("ORGMAIN", typeof(long)), ("INDFOP", typeof(short)), ("ISJUR", typeof(short)),
            ("ORGFLAGS", typeof(int)), ("DATEBEG", typeof(DateTime)), ("FORMPACKAGE", typeof(int)), ("SENDTOMAIN", typeof(short)),
            ("MAINMAILADDR", typeof(int)), ("XCHGCERT", typeof(string)), ("DEPTPDR", typeof(string)), ("SAVEPWD", typeof(short)),
            ("SHOWCHILDINPACKS", typeof(short)), ("EDITSYNCEDPARTNER", typeof(short)) });

        /// <summary>The firm's print options: signer pictures and status stamps on printed documents.</summary>
        private void SchemaOrgPrint() => AddSchema("ORG", new[] { ("PRINTIMGSIGN", typeof(short)), ("PRINTIMGSTAMP", typeof(short)) });

        private System.Data.DataRow Org(long orgCode) => Row("ORG", "CODE", orgCode);
        private bool OrgFlag(long orgCode, string column) => Org(orgCode) is var r && r != null && !r.IsNull(column) && Convert.ToInt32(r[column]) != 0;

        public OrgDS GetOrgListForLogin()
        {
            var ds = new OrgDS();
            Fill(ds.ORG, Rows("ORG"));
            Fill(ds.OrgShortList, Rows("ORG"));
            return ds;
        }

        public OrgDS GetOrgByCode(long orgCode)
        {
            var ds = new OrgDS();
            Fill(ds.ORG, Rows("ORG", "CODE", orgCode));
            return ds;
        }

        public long GetOrgCode(string edrpou, string dept) =>
            Rows("ORG", "EDRPOU", edrpou).Where(r => (r.IsNull("DEPT") ? "" : (string)r["DEPT"]) == (dept ?? "")).Select(r => (long)r["CODE"]).FirstOrDefault();

        public Guid CreateOrgResource(string edrpou, string dept, OrgMode mode) => Guid.NewGuid();

        public bool CheckExistORGParams(string[] fields, string[] values, out long code)
        {
            var row = Rows("ORG").FirstOrDefault(r => fields.Select((f, i) => Convert.ToString(r[f]) == values[i]).All(b => b));
            code = row == null ? 0 : (long)row["CODE"];
            return row != null;
        }

        public object[] GetOrgFieldsByCode(long orgCode, string[] fields)
        {
            var row = Org(orgCode);
            return fields.Select(f => row == null ? DBNull.Value : row[f]).ToArray();
        }

        public DateTime GetOrgDateBeg(long orgCode) => Org(orgCode)?["DATEBEG"] is DateTime d ? d : new DateTime(2000, 1, 1);

        public MainOrgParams GetMainOrgParams(long orgCode)
        {
            var row = Org(orgCode);
            return new MainOrgParams
            {
                SendToMain = OrgFlag(orgCode, "SENDTOMAIN"),
                MainMailAddr = row["MAINMAILADDR"] is int m ? m : 0,
                XchgCert = row["XCHGCERT"] as string,
                DeptPdr = row["DEPTPDR"] as string
            };
        }

        public OrgFlags GetOrgFlags(long orgCode) => Org(orgCode)["ORGFLAGS"] is int f ? (OrgFlags)f : OrgFlags.None;

        public void SetOrgFlags(long orgCode, OrgFlags flags) => Org(orgCode)["ORGFLAGS"] = (int)flags;

        public bool IsOrgJur(long orgCode) => OrgFlag(orgCode, "ISJUR");

        public object GetColValueByOrgID(string column, long orgCode) => Org(orgCode)?[column];

        public int OrgFormPackage(long orgCode) => Org(orgCode)["FORMPACKAGE"] is int p ? p : 0;

        public bool CanEditExternallySyncedPartner(long orgCode) => OrgFlag(orgCode, "EDITSYNCEDPARTNER");

        public bool CheckSavePwdForEnciph(long orgCode, long user) => OrgFlag(orgCode, "SAVEPWD");

        public bool GetShowChildInPacks(long orgCode, long user) => OrgFlag(orgCode, "SHOWCHILDINPACKS");
    }
}
