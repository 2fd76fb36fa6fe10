namespace ZvitInterface.Zvb
{
    /// <summary>Key of a card value, older layout (tKRTRK, code page 1251). Read by FromData in field order.</summary>
    public class RpgPackFirmKrtRk
    {
        public int Krt;
        public int Line;
        public int Tab;
    }
}
