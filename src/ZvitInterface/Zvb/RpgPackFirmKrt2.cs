namespace ZvitInterface.Zvb
{
    /// <summary>Document card extension: document id, send state (stored one higher) and parent document id (tKRT2, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirmKrt2
    {
        public int DocID;
        public int SendStt;
        public int IDParent;
    }
}
