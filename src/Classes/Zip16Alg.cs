using ICSharpCode.SharpZipLib.Zip.Compression;

namespace ZvitClientInterface.Classes
{
    /// <summary>
    /// Unpacks a chunk of a ZVB file. A chunk is raw Deflate data (RFC 1951, no zlib header);
    /// each chunk is packed on its own.
    /// </summary>
    public static class Zip16Alg
    {
        /// <summary>Unpacks src into dst and returns the unpacked length.</summary>
        public static uint UnPackBuffer(byte[] dst, int dstLen, byte[] src, int srcLen)
        {
            Inflater inflater = new Inflater(true);
            inflater.SetInput(src, 0, srcLen);
            return (uint)inflater.Inflate(dst, 0, dstLen);
        }
    }
}
