namespace ZvitInterface
{
    /// <summary>Reference books (handbooks).</summary>
    public enum SprTypes
    {
        HBStreet = 1
    }
}
