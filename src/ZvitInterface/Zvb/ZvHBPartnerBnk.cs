namespace ZvitInterface.Zvb
{
    /// <summary>Partner bank account (tHBPartnerBnk, code page 1251). Read by FromData in field order.</summary>
    public class ZvHBPartnerBnk
    {
        public byte Main;
        public int Bank;
        public string AccNum;
        public int AccType;
        public int Curr;
    }
}
