namespace ZvitInterface.Adm
{
    /// <summary>Kind of access setting checked for a subsystem.</summary>
    public enum SettingsType
    {
    }
}
