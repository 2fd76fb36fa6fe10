namespace ZvitInterface
{
    /// <summary>A file prepared for signing, by card.</summary>
    public class ExpItemInfo
    {
        public long CardCode { get; set; }

        public string FileName { get; set; }

        public byte[] Data { get; set; }
    }
}
