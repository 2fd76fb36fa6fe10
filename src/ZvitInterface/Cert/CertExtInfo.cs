namespace ZvitInterface.Cert
{
    /// <summary>Extended information of the current signing certificate, kept for the session.</summary>
    public class CertExtInfo
    {
    }
}
