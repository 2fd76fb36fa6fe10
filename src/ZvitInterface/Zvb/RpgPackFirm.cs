/*
 * Holds one firm record as public fields with no logic. Reading follows the order of the fields,
 * so inserting, removing or reordering a field shifts every field after it. The only types used
 * are string, ushort, int, double and, for the last field PlTyp, byte.
 */
namespace ZvitInterface.Zvb
{
    /// <summary>Firm record (tFirm, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirm
    {
        public string EDRPOU;
        public string DEPT;
        public string Nm;
        public string ShNm;
        public string ShLat;
        public ushort DatDpa;
        public string NumDpa;
        public ushort DatDpaU;
        public string INN;
        public string CDNDS;
        public string UEDRPOU;
        public string CdDpa;
        public string GosReg;
        public ushort GosDat;
        public string GosNum;
        public int CdFS;
        public int CdOPF;
        public int CdVyD;
        public string CdFin;
        public int CdUpr;
        public double StatSm;
        public int KolPre;
        public string SocStr;
        public string RukDpaI;
        public string RukFIO;
        public string RukTlRb;
        public string RukTlDm;
        public string RukTlDp;
        public string BuhDpaI;
        public string BuhFIO;
        public string BuhTlRb;
        public string BuhTlDm;
        public string BuhTlDp;
        public byte PlTyp;
    }
}
