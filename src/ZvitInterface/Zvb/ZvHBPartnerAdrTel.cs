namespace ZvitInterface.Zvb
{
    /// <summary>Phone of a partner address (tHBPartnerAdrTel, code page 1251). Read by FromData in field order.</summary>
    public class ZvHBPartnerAdrTel
    {
        public string TelNum;
        public byte Fax;
        public string CityCode;
    }
}
