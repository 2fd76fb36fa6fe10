using System;

namespace ZvitInterface
{
    /// <summary>The progress record the server keeps and hands out by id.</summary>
    [Serializable]
    public class ProgressParam : IProgressParam
    {
        public ProgressParam(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public ProgressState State { get; set; }

        public Guid CancelThredID { get; set; }

        public string Error { get; set; }

        public int ProgressCur { get; set; }

        public int ProgressMax { get; set; }

        public bool StopProcess { get; set; }
    }
}
