namespace ZvitInterface
{
    /// <summary>Kind of government query.</summary>
    public enum GovQryType
    {
        QS = 0,
        PS = 1
    }
}
