namespace ZvitInterface.Zvb
{
    /// <summary>Partner (tHBPartner, code page 1251); Flg 1 marks a non-resident. Read by FromData in field order.</summary>
    public class ZvHBPartner
    {
        public string Num;
        public string Name;
        public string IndTaxNum;
        public string CodeNDS;
        public byte CalcControl;
        public int Flg;
    }
}
