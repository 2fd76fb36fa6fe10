namespace ZvitInterface
{
    /// <summary>Kind of signing key (certification centre standard) used by a firm.</summary>
    public enum ACSKType
    {
        Undefined = 0,
        DstU = 1
    }
}
