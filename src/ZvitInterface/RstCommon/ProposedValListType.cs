namespace ZvitInterface.RstCommon
{
    /// <summary>Reference books whose values are proposed in a filter.</summary>
    public enum ProposedValListType
    {
        PVLT_Undef = 0,

        /// <summary>Departments of the firms (table HBDEPART).</summary>
        PVLT_HBDEPART = 1
    }
}
