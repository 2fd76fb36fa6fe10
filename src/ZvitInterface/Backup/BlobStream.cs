/*
 * Collects one blob column's value in memory: WriteChunk appends each chunk in call order, and
 * ToArray returns a copy of every byte written so far.
 */
using System.IO;

namespace ZvitInterface.Backup
{
    /// <summary>A blob column value gathered in memory from its chunks.</summary>
    public class BlobStream : IBlobStream
    {
        private readonly MemoryStream _Data;

        public BlobStream(string column, int size)
        {
            Column = column;
            // size only presizes the buffer; writing more than size bytes still grows it.
            _Data = new MemoryStream(size);
        }

        public string Column { get; }

        public void WriteChunk(byte[] buffer, int count)
        {
            _Data.Write(buffer, 0, count);
        }

        public byte[] ToArray()
        {
            return _Data.ToArray();
        }
    }
}
