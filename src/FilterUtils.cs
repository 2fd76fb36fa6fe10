/*
 * Translates a grid filter comparison operator into the matching ConditionType, and gives null for
 * any operator it has no mapping for.
 */
using Infragistics.Win.UltraWinGrid;
using ZvitInterface.RstCommon;
using ZvitInterface.Rst;

namespace ZvitClientInterface
{
    public class FilterUtils
    {
        /// <summary>
        /// The nullable result lets callers tell an unmapped operator apart from a real mapping;
        /// every caller has to handle null.
        /// </summary>
        public static ConditionType? GetFilterConditionOperation(FilterComparisionOperator operIn)
        {
            ConditionType result;
            switch (operIn)
            {
                case FilterComparisionOperator.Equals: result = ConditionType.Eq; break;
                case FilterComparisionOperator.GreaterThan: result = ConditionType.Gt; break;
                case FilterComparisionOperator.GreaterThanOrEqualTo: result = ConditionType.Gte; break;
                case FilterComparisionOperator.LessThan: result = ConditionType.Lt; break;
                case FilterComparisionOperator.LessThanOrEqualTo: result = ConditionType.Lte; break;
                case FilterComparisionOperator.NotEquals: result = ConditionType.Ne; break;
                // Contains, DoesNotContain and the starts-with and ends-with operators map to
                // wildcard condition types. The relational operators map one-to-one.
                case FilterComparisionOperator.Contains: result = ConditionType.LikeWildcard; break;
                case FilterComparisionOperator.DoesNotContain: result = ConditionType.NotLikeWildcard; break;
                case FilterComparisionOperator.StartsWith: result = ConditionType.StartsWithWildcard; break;
                case FilterComparisionOperator.EndsWith: result = ConditionType.EndsWithWildcard; break;
                case FilterComparisionOperator.DoesNotEndWith: result = ConditionType.NotEndsWithWildcard; break;
                case FilterComparisionOperator.DoesNotStartWith: result = ConditionType.NotStartsWithWildcard; break;
                // Any operator not listed returns null at once instead of reaching the assignment
                // to result.
                default: return null;
            }
            return result;
        }
    }
}
