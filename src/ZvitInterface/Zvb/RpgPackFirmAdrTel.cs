namespace ZvitInterface.Zvb
{
    /// <summary>Phone of a firm address (tFirmAdrTel, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirmAdrTel
    {
        public string NumTel;
        public byte PrFax;
    }
}
