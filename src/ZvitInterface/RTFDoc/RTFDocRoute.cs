namespace ZvitInterface.RTFDoc
{
    /// <summary>Where an RTF document goes.</summary>
    public enum RTFDocRoute
    {
        ToRecipient = 1
    }
}
