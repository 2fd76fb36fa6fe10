namespace ZvitInterface
{
    /// <summary>Kinds of events written to the program's event journal.</summary>
    public enum LogEnum
    {
        BackOk = 1,
        RestOk = 2,
        Restore = 3,
        reDocCopy = 4,
        PdfExport = 5
    }
}
