namespace ZvitInterface.Zvb
{
    /// <summary>Card journal extension (tJrnlData2): res starts with the document id (Int32). Read by FromData in field order.</summary>
    public class ZvCardJournal2
    {
        public byte[] res;
    }
}
