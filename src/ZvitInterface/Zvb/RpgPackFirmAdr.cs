namespace ZvitInterface.Zvb
{
    /// <summary>Firm address (tFirmAdr, code page 866); Cd 1 is the legal address. Read by FromData in field order.</summary>
    public class RpgPackFirmAdr
    {
        public int Cd;
        public string NmStr;
        public string ZIP;
        public string NmObl;
        public string NmRaion;
        public string NmGorod;
        public string NmRnGor;
        public string NmUl;
        public string NmDom1;
        public string NmDom2;
        public string NumKor;
        public string NumKv;
        public string DopAdr;
    }
}
