namespace ZvitInterface.Zvb
{
    /// <summary>Partner history entry (tHBPartnerHistory, code page 1251); its text and comment follow it. Read by FromData in field order.</summary>
    public class ZvHBPartnerHistory
    {
        public double HistoryDate;
        public uint HistoryTextSize;
        public uint CommentsSize;
    }
}
