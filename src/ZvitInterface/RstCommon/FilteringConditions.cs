/*
 * Builds the condition list through the AddCond overloads, each of which appends one
 * FilteringCondition to the end.
 */
using System;
using System.Collections.Generic;

namespace ZvitInterface.RstCommon
{
    /// <summary>The user's filter conditions on a register grid.</summary>
    public class FilteringConditions : List<FilteringCondition>
    {
        public void AddCond(string fld, FilteringConditionDataType dataType, ConditionType oper, object v)
        {
            // Every overload leaves GrpId at 0; only the third overload sets LogicalOperator.
            Add(new FilteringCondition { FldName = fld, Operation = oper, Val = v });
        }

        public void AddCond(string fld, FilteringConditionDataType dataType, ConditionType oper, object v1, object v2)
        {
            // Fills Val2 as well, for operations that need a second value.
            Add(new FilteringCondition { FldName = fld, Operation = oper, Val = v1, Val2 = v2 });
        }

        public void AddCond(Type dataType, ConditionType oper, string fld, object v, FilterConditionLogicalOperator logicalOperator)
        {
            Add(new FilteringCondition { FldName = fld, Operation = oper, Val = v, LogicalOperator = logicalOperator });
        }
    }
}
