using System.Collections.Generic;

namespace ZvitInterface.RstCommon
{
    /// <summary>Configuration of a register (document list) grid: its fields and column groups.</summary>
    public class RstCommonConfig
    {
        public FieldsCollection Fields { get; } = new FieldsCollection();

        public List<VisibleGroup> Groups { get; set; } = new List<VisibleGroup>();
    }
}
