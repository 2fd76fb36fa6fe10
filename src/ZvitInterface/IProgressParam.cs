using System;

namespace ZvitInterface
{
    /// <summary>State of a long server operation, shared between client and server.</summary>
    public interface IProgressParam
    {
        Guid Id { get; }

        ProgressState State { get; set; }

        Guid CancelThredID { get; set; }

        string Error { get; set; }

        int ProgressCur { get; set; }

        int ProgressMax { get; set; }

        bool StopProcess { get; set; }
    }
}
