namespace ZvitInterface.Zvb
{
    /// <summary>Signature of a document (tDOCSIGN, code page 1251); the signature file of SIGNFILESize bytes follows it. Read by FromData in field order.</summary>
    public class ZvDocSign
    {
        public int DocID;
        public string FILENAME;
        public int STATE;
        public uint SIGNFILESize;
    }
}
