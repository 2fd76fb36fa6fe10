using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace DMF.Common
{
    /// <summary>
    /// A named block of memory shared with another process. On Windows it is a named file mapping;
    /// elsewhere the block is a file of that name under /dev/shm (or the temp folder) mapped into memory.
    /// </summary>
    public class SharedMemory : IDisposable
    {
        private readonly MemoryMappedFile _Map;
        private readonly string _FilePath;
        private readonly uint _Size;
        private MemoryMappedViewStream _View;

        public SharedMemory(string name, uint size)
        {
            _Size = size;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                _Map = MemoryMappedFile.CreateNew(name, size);
            }
            else
            {
                string dir = Directory.Exists("/dev/shm") ? "/dev/shm" : Path.GetTempPath();
                _FilePath = Path.Combine(dir, name);
                _Map = MemoryMappedFile.CreateFromFile(_FilePath, FileMode.Create, null, size);
            }
        }

        /// <summary>Maps the block and returns a stream over it, positioned at its start.</summary>
        public Stream Lock()
        {
            _View = _Map.CreateViewStream(0, _Size);
            return _View;
        }

        /// <summary>Flushes and unmaps the stream returned by Lock.</summary>
        public void Unlock()
        {
            _View.Dispose();
            _View = null;
        }

        /// <summary>Writes the data at the start of the block.</summary>
        public void Write(byte[] data)
        {
            Stream s = Lock();
            try
            {
                s.Write(data, 0, data.Length);
            }
            finally
            {
                Unlock();
            }
        }

        public void Dispose()
        {
            _View?.Dispose();
            _Map.Dispose();
            if (_FilePath != null)
                File.Delete(_FilePath);
        }
    }
}
