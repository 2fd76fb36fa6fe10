using System.Collections.Generic;

namespace ZvitInterface.RstCommon
{
    /// <summary>Fixed list of values of a field: code and shown text (or image name).</summary>
    public class VList : List<VListItem>
    {
        public VListType Type { get; set; }
    }

    /// <summary>How a fixed list is shown (0: as text).</summary>
    public enum VListType
    {
        VLT_ImageValueList = 1
    }
}
