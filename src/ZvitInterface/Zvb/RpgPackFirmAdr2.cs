namespace ZvitInterface.Zvb
{
    /// <summary>Firm address extension (tFirmAdr2, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirmAdr2
    {
        public string TipUl;
        public string TelKod;
    }
}
