namespace ZvitInterface.Zvb
{
    /// <summary>Founder of a firm (tFirmOsn, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirmOsn
    {
        public string Name;
        public string DpaID;
        public int Type;
        public double StatSm;
    }
}
