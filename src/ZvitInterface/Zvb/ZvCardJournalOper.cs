namespace ZvitInterface.Zvb
{
    /// <summary>Journal operation of a card (tJrnlOpr, code page 1251); the data and text files of the given sizes follow it. Read by FromData in field order.</summary>
    public class ZvCardJournalOper
    {
        public string FileName;
        public int FileType;
        public int OperType;
        public double OperDate;
        public uint DataFileSize;
        public uint TextFileSize;
        public string UserName;
        public string Notes;
        public string KvtNum;
        public int KvtStt;
    }
}
