using System;

namespace ZvitInterface.Backup
{
    /// <summary>Cancel flags of server-side work, by id.</summary>
    public interface ICancelThread
    {
        Guid InitNew();
        bool IsDoCancel(Guid id);
        void SetCancel(Guid id);
        void Delete(Guid id);
    }
}
