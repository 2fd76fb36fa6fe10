namespace ZvitInterface.Zvb
{
    /// <summary>Certificate info header (tUKRCERTH); not restored. It has no fields, so its body is skipped.</summary>
    public class sUSCCertInfo
    {
    }
}
