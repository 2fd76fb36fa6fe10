namespace ZvitInterface.Adm
{
    /// <summary>What is copied from one workgroup to another.</summary>
    public enum CopyGroupChange
    {
        AllChange = 0
    }
}
