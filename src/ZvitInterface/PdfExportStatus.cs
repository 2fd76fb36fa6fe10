namespace ZvitInterface
{
    /// <summary>State of the background PDF export.</summary>
    public enum PdfExportStatus
    {
        pdfRunning = 1
    }

    /// <summary>Why a PDF export failed; shown by the main window.</summary>
    public enum PdfExportErrorKind
    {
    }
}
