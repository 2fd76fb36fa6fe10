namespace ZvitInterface
{
    /// <summary>A certificate request found by its key serial.</summary>
    public class CertReqInfo
    {
        public string Edrpou { get; set; }

        public string Drfo { get; set; }

        public string Title { get; set; }

        public CertReqTypes ReqType { get; set; }
    }
}
