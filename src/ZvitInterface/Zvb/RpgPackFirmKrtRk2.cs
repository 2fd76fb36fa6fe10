namespace ZvitInterface.Zvb
{
    /// <summary>Key of a card value (tKRTRK2, code page 1251). Read by FromData in field order.</summary>
    public class RpgPackFirmKrtRk2
    {
        public int Krt;
        public int Line;
        public int Tab;
    }
}
