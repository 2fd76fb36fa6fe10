namespace ZvitInterface.Zvb
{
    /// <summary>A value of a card: its line and table and the packed value bytes.</summary>
    public class CardBlobItem
    {
        public int Line { get; set; }

        public int Tab { get; set; }

        public byte[] ValBuffer { get; set; }
    }
}
