using System.Collections.Generic;

namespace ZvitInterface.Backup
{
    /// <summary>The references of a table and how their parent keys are looked up.</summary>
    public class TableRefList : List<TableRef>
    {
        /// <summary>AllRows: a parent row is required; SequenceNull: an empty reference stays empty.</summary>
        public enum ERefType
        {
            AllRows,
            SequenceNull
        }

        public ERefType SearchRefType { get; set; }
    }
}
