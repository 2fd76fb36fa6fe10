namespace ZvitInterface
{
    /// <summary>How a branch firm works with its main firm.</summary>
    public class MainOrgParams
    {
        public bool SendToMain { get; set; }

        public int MainMailAddr { get; set; }

        public string XchgCert { get; set; }

        public string DeptPdr { get; set; }
    }
}
