namespace ZvitInterface.Backup
{
    /// <summary>Progress of a restore: the main bar and the second bar.</summary>
    public delegate void OnProgressHandler(int max, int cur, int secMax, int secCur);
}
