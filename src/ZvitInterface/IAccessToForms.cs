namespace ZvitInterface
{
    /// <summary>Access of users to report forms.</summary>
    public interface IAccessToForms
    {
        bool GetAccessToForm(long formCode, long user, long firm);
    }
}
