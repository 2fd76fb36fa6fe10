namespace ZvitInterface.Zvb
{
    /// <summary>Card journal record (tJrnlData); not restored. It has no fields, so its body is skipped.</summary>
    public class ZvCardJournal
    {
    }
}
