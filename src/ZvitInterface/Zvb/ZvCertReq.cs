namespace ZvitInterface.Zvb
{
    /// <summary>Certificate request (tCERTREQ, code page 1251); the request data of REQDATASize bytes follows it. Read by FromData in field order.</summary>
    public class ZvCertReq
    {
        public string SERIAL;
        public string NUM;
        public string NAME;
        public string EMAIL;
        public string ORGEDRPOU;
        public int STATUS;
        public double DTFILL;
        public uint REQDATASize;
    }
}
