namespace ZvitInterface.Zvb
{
    /// <summary>Founder extension: currency code (tFirmOsn1, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirmOsn1
    {
        public int Val;
    }
}
