using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZipWrapper
{
    /// <summary>
    /// Reads a zip archive entry by entry, as a cursor: GetNextEntry moves on, Read reads the
    /// current entry. The archive may follow other bytes (the backup files start with their
    /// header), which SharpZipLib's ZipFile skips by the offsets of the central directory.
    /// Enumerating lists all entries without moving the cursor.
    /// </summary>
    public class ZipReader : IEnumerable<ZipEntry>
    {
        private readonly ZipFile _Zip;
        private int _Index = -1;
        private Stream _Current;

        public ZipReader(string fileName)
        {
            Name = fileName;
            _Zip = new ZipFile(fileName);
        }

        /// <summary>The archive's file name.</summary>
        public string Name { get; }

        /// <summary>Moves to the next entry and returns it, or null after the last one.</summary>
        public ZipEntry GetNextEntry()
        {
            CloseCurrent();
            _Index++;
            if (_Index >= _Zip.Count)
                return null;
            _Current = _Zip.GetInputStream(_Index);
            return ToEntry(_Zip[_Index]);
        }

        /// <summary>Moves to the named entry; throws when the archive has none.</summary>
        public void Seek(string entryName)
        {
            int index = _Zip.FindEntry(entryName, false);
            if (index < 0)
                throw new ZipException("Entry not found: " + entryName);
            CloseCurrent();
            _Index = index;
            _Current = _Zip.GetInputStream(index);
        }

        /// <summary>Goes back before the first entry.</summary>
        public void Reset()
        {
            CloseCurrent();
            _Index = -1;
        }

        /// <summary>Reads up to count bytes of the current entry; fewer only at its end.</summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (_Current == null)
                return 0;
            int total = 0;
            int read;
            while (total < count && (read = _Current.Read(buffer, offset + total, count - total)) > 0)
                total += read;
            return total;
        }

        public void Close()
        {
            CloseCurrent();
            _Zip.Close();
        }

        public IEnumerator<ZipEntry> GetEnumerator()
        {
            foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in _Zip)
                yield return ToEntry(entry);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void CloseCurrent()
        {
            _Current?.Close();
            _Current = null;
        }

        private static ZipEntry ToEntry(ICSharpCode.SharpZipLib.Zip.ZipEntry entry)
        {
            return new ZipEntry(entry.Name) { Length = entry.Size };
        }
    }
}
