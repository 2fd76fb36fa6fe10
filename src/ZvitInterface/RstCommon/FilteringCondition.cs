/*
 * Holds one filter condition on a named field: the operation, one or two operand values, a group
 * number and a logical operator.
 */
namespace ZvitInterface.RstCommon
{
    /// <summary>One user filter condition on a field.</summary>
    public class FilteringCondition
    {
        public string FldName { get; set; }

        public object Val { get; set; }

        public object Val2 { get; set; }

        public ConditionType Operation { get; set; }

        public int GrpId { get; set; }

        public FilterConditionLogicalOperator LogicalOperator { get; set; }
    }
}
