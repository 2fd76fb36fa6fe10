using System.Collections.Generic;

namespace ZvitInterface
{
    /// <summary>Licence checks of the program's modules.</summary>
    public interface IProtect
    {
        bool CanRunModule(long firm, SubSystems subSystem);

        /// <summary>Licensed modules of a firm, as SubSystems numbers.</summary>
        List<int> GetEnabledModules(long firm);
    }
}
