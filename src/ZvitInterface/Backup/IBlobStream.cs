namespace ZvitInterface.Backup
{
    /// <summary>A blob column value sent in chunks next to a record.</summary>
    public interface IBlobStream
    {
        void WriteChunk(byte[] buffer, int count);
    }
}
