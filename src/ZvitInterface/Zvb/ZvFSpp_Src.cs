namespace ZvitInterface.Zvb
{
    /// <summary>Source row of the FSPP report (tFSPP_Src, code page 1251); TAB1_A6 and TAB1_A7 are OLE dates. Read by FromData in field order.</summary>
    public class ZvFSpp_Src
    {
        public int REPYEAR;
        public int PN;
        public int TAB1_SPRTYPE;
        public string TAB1_A2;
        public string TAB1_A3;
        public string TAB1_A4;
        public string TAB1_A5;
        public double TAB1_A6;
        public double TAB1_A7;
        public string TAB1_A8;
    }
}
