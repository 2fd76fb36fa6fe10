namespace ZvitInterface.Zvb
{
    /// <summary>Partner address (tHBPartnerAdr, code page 1251); a comment of CommentsSize bytes follows it. Read by FromData in field order.</summary>
    public class ZvHBPartnerAdr
    {
        public string Country;
        public string Region;
        public string ZIP;
        public string AddAddress;
        public string WWW;
        public string Email;
        public byte Jur;
        public uint CommentsSize;
    }
}
