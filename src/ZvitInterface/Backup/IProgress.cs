using System;

namespace ZvitInterface.Backup
{
    /// <summary>Progress records of server-side work, shared with the client by id.</summary>
    public interface IProgress
    {
        IProgressParam GetProgressParam();
        IProgressParam GetProgressParam(Guid id);
        void SetParam(Guid id, ProgressParam param);
        void DelProgressParam(Guid id);
    }
}
