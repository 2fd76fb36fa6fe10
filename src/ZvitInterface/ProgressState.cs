namespace ZvitInterface
{
    /// <summary>State of a long server operation.</summary>
    public enum ProgressState
    {
        Sql = 0,
        Canceled = 1,
        Terminated = 2
    }
}
