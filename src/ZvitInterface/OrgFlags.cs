using System;

namespace ZvitInterface
{
    /// <summary>Per-firm option bits.</summary>
    [Flags]
    public enum OrgFlags
    {
        None = 0,
        ShowNewRepsInRst = 1
    }

    /// <summary>What a firm resource lock is taken for.</summary>
    public enum OrgMode
    {
        Org = 0,
        Edit = 1
    }
}
