using System;

namespace ZvitInterface.Zvb
{
    /// <summary>A restored card whose classifier parent is to be set after the upload.</summary>
    public class DocClassifItem
    {
        public long CardCode { get; set; }

        public long FormCode { get; set; }

        public long IDOrg { get; set; }

        public DateTime PerDate { get; set; }

        public EPeriodType PerType { get; set; }

        public int RepCodeIden { get; set; }

        public bool IsClsForm { get; set; }
    }
}
