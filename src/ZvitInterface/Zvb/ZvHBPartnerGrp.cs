namespace ZvitInterface.Zvb
{
    /// <summary>Partner group (tHBPartnerGrp, code page 1251). Read by FromData in field order.</summary>
    public class ZvHBPartnerGrp
    {
        public string Num;
        public string Name;
    }
}
