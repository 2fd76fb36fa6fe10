namespace ZvitInterface.Zvb
{
    /// <summary>Bank account of a firm (tFirmBnk, code page 1251). Read by FromData in field order.</summary>
    public class RpgPackFirmBnk
    {
        public int Bank;
        public string Sch;
        public int Tip;
    }
}
