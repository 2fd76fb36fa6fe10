namespace ZvitInterface.Backup
{
    /// <summary>How a selective restore treats the firms' data: Full also empties the shared tables.</summary>
    public enum RestoreMode
    {
        Selective,
        Full
    }
}
