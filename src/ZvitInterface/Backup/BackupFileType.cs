namespace ZvitInterface.Backup
{
    /// <summary>Kinds of backup files, by extension (see BakFileExt).</summary>
    public enum BackupFileType
    {
        Server,
        Zbf,
        Zbk,
        FZbk
    }
}
