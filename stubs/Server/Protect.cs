// Stand-in for the application server's licence and protection service: it always refuses.
using System.Collections.Generic;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IProtect
    {
        public bool CanRunModule(long firm, SubSystems subSystem) => false;
        public List<int> GetEnabledModules(long firm) => new List<int>();
    }
}
