using System;

namespace ZvitInterface.RstCommon
{
    /// <summary>A condition of a register query.</summary>
    public class Condition
    {
        public string Name { get; set; }

        /// <summary>Name is a field alias of the query, not a table column.</summary>
        public bool Alias { get; set; }

        public ConditionType Type { get; set; }

        public Type DataType { get; set; }

        public object Value { get; set; }

        public object Value2 { get; set; }

        public bool UserFilterCond { get; set; }

        public int GrpId { get; set; }

        public bool ApplyForSubqueies { get; set; }

        public FilterConditionLogicalOperator LogicalOperator { get; set; }
    }
}
