namespace ZvitInterface.Zvb
{
    /// <summary>Firm record, second extension (tFirm2, code page 866). Read by FromData in field order.</summary>
    public class RpgPackFirm2
    {
        public string KVK;
        public string DKUD;
        public string Kved;
        public string Okonx;
        public string LeadPOS;
        public string ChiefAccPOS;
    }
}
