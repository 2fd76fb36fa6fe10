namespace ZvitInterface.Properties
{
    /// <summary>Texts of window labels (imported by MainWindowUtl under the alias Labels).</summary>
    public static class Labels
    {
    }
}
