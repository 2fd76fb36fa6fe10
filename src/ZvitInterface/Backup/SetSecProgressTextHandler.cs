namespace ZvitInterface.Backup
{
    /// <summary>Sets the caption of the second progress bar.</summary>
    public delegate void SetSecProgressTextHandler(string text);
}
