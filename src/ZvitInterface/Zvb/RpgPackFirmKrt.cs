namespace ZvitInterface.Zvb
{
    /// <summary>Document card (tKRT, code page 866); dates are day counts offset by 8707 from OLE dates, times minutes. Read by FromData in field order.</summary>
    public class RpgPackFirmKrt
    {
        public string ImpDoc;
        public int Ei;
        public ushort DatPer;
        public int PerRcd;
        public ushort CrtDat;
        public ushort CrtTim;
        public ushort ImpDat;
        public ushort ImpTim;
        public ushort Dat;
        public string Num;
        public int FrmVer;
        public double Sm;
        public byte Printed;
        public int Status;
    }
}
