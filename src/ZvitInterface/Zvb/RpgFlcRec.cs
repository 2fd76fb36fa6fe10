namespace ZvitInterface.Zvb
{
    /// <summary>Physical person (tFlcRec, code page 866); DatDoc and DatBir are offset day counts, DatPR and DatZV OLE dates. Read by FromData in field order.</summary>
    public class RpgFlcRec
    {
        public byte Sex;
        public string INN;
        public string FIO;
        public string NmDoc;
        public string SerDoc;
        public string NumDoc;
        public string VydDoc;
        public ushort DatDoc;
        public string NumTel;
        public string Adress;
        public ushort DatBir;
        public string NumDpa;
        public string CdNal;
        public int Flg;
        public double DatPR;
        public double DatZV;
    }
}
