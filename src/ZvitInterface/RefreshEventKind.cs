namespace ZvitInterface
{
    /// <summary>Kind of event after which the main window refreshes a view.</summary>
    public enum RefreshEventKind
    {
    }
}
