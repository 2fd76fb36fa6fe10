namespace ZvitInterface.Zvb
{
    /// <summary>Document card extension: form code and card flags (tKRT1, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirmKrt1
    {
        public string CdFrm;
        public uint Flags;
    }
}
