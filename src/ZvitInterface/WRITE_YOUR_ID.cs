namespace ZvitInterface
{
    /// <summary>Kind of XML file a document is exported to.</summary>
    public enum WRITE_YOUR_ID
    {
        ID = 0
    }
}
