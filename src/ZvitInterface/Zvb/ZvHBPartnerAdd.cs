namespace ZvitInterface.Zvb
{
    /// <summary>Partner extension (tHBPartnerAdd, code page 1251). Read by FromData in field order.</summary>
    public class ZvHBPartnerAdd
    {
        public string DRAGMET;
    }
}
