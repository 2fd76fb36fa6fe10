namespace ZvitInterface.Zvb
{
    /// <summary>Experience period of a person (tPersExp, code page 866); dates are OLE dates. Read by FromData in field order.</summary>
    public class ZvPersExp
    {
        public string PFUEXPCODE;
        public double DATEBEG;
        public double DATEEND;
        public double DT_NAK;
        public string NUM_NAK;
    }
}
