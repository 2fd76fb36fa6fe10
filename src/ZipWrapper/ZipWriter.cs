using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZipWrapper
{
    /// <summary>
    /// Writes a zip archive entry by entry into a stream, from the stream's current position (a
    /// backup file's header comes first). Close finishes the archive and leaves the stream open.
    /// </summary>
    public class ZipWriter
    {
        private readonly ZipOutputStream _Zip;

        public ZipWriter(Stream stream)
        {
            _Zip = new ZipOutputStream(stream) { IsStreamOwner = false };
        }

        /// <summary>Starts an entry; the following Writes fill it.</summary>
        public void AddEntry(ZipEntry entry)
        {
            _Zip.SetLevel(entry.Level);
            _Zip.UseZip64 = entry.Zip64 ? UseZip64.On : UseZip64.Off;
            _Zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(entry.Name));
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _Zip.Write(buffer, offset, count);
        }

        public void Close()
        {
            _Zip.Finish();
            _Zip.Close();
        }
    }
}
