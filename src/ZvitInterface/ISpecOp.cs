namespace ZvitInterface
{
    /// <summary>Special server operations.</summary>
    public interface ISpecOp
    {
        void RefreshSdoUseSyncAllOrgs();
    }
}
