namespace ZvitInterface.Zvb
{
    /// <summary>Certificate journal header (tUKRCERTF); not restored. It has no fields, so its body is skipped.</summary>
    public class ZvJournalHdr
    {
    }
}
