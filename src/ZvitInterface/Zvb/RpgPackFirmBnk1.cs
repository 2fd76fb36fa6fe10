namespace ZvitInterface.Zvb
{
    /// <summary>Bank account extension: currency code (tFirmBnk1, code page 1251). Read by FromData in field order.</summary>
    public class RpgPackFirmBnk1
    {
        public int CdVal;
    }
}
