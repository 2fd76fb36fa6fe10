namespace ZvitInterface.RstCommon
{
    /// <summary>
    /// Comparison of a filter condition. The grid filter code reads it under short names (Eq, Lt,
    /// Gt) and the register code under ct names: those are aliases of one value.
    /// </summary>
    public enum ConditionType
    {
        ctEqual = 0,
        Eq = ctEqual,
        Ne = 1,
        ctLessThan = 2,
        Lt = ctLessThan,
        Lte = 3,
        ctGreaterThan = 4,
        Gt = ctGreaterThan,
        Gte = 5,
        ctBetween = 6,
        ctIn = 7,
        ctNotIn = 8,
        ctInList = 9,
        ctNotInList = 10,
        LikeWildcard = 11,
        NotLikeWildcard = 12,
        StartsWithWildcard = 13,
        NotStartsWithWildcard = 14,
        EndsWithWildcard = 15,
        NotEndsWithWildcard = 16
    }

    /// <summary>How a condition joins the previous one of its group.</summary>
    public enum FilterConditionLogicalOperator
    {
        Undefined = 0,
        And = 1,
        Or = 2
    }

    /// <summary>Data type of a filter condition given by kind.</summary>
    public enum FilteringConditionDataType
    {
        fcdtDTime = 0
    }
}
