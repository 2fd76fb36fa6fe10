namespace DMF.Config
{
    /// <summary>Severity of a log record.</summary>
    public enum LogLevel
    {
        Trace,
        Info,
        Error
    }
}
