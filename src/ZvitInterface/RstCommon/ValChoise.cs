using System.Collections.Generic;

namespace ZvitInterface.RstCommon
{
    /// <summary>
    /// Proposed values of a field: a fixed set of strings (RawSet), or a reference book (Ref) whose
    /// names are translated to codes of the field TranslateTo.
    /// </summary>
    public class ValChoise
    {
        public IEnumerable<string> RawSet { get; set; }

        public ProposedValListType Ref { get; set; }

        public string TranslateTo { get; set; }
    }
}
