// Stand-in for the application server's form access service: the users' rights on report forms of a firm
// (FORMACCESS).
using System.Linq;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IAccessToForms
    {
        private void SchemaAccessToForms() =>
            AddSchema("FORMACCESS", new[] { ("USERID", typeof(long)), ("ORGCODE", typeof(long)), ("FORMCODE", typeof(long)) });

        public bool GetAccessToForm(long formCode, long user, long firm) =>
            Rows("FORMACCESS", "FORMCODE", formCode).Any(r => (long)r["USERID"] == user && (long)r["ORGCODE"] == firm);
    }
}
