namespace ZvitInterface.RstCommon
{
    /// <summary>Reference books whose values are proposed in a filter.</summary>
    public enum ProposedValListType
    {
        PVLT_Undef = 0
    }
}
