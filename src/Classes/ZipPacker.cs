using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ZvitClientInterface.Classes
{
    /// <summary>
    /// Unpacks the LZMA-packed blobs of a ZVB file: a '^' byte followed by an LZMA stream in the
    /// classic .lzma ("LZMA alone") format, as `xz --format=lzma` writes it. The decoding is done
    /// by the system's liblzma (xz-utils).
    /// </summary>
    public static class ZipPacker
    {
        private const string LibLzma = "liblzma.so.5";
        private const int LZMA_OK = 0;
        private const int LZMA_STREAM_END = 1;
        private const int LZMA_FINISH = 3;

        /// <summary>lzma_stream of liblzma 5.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LzmaStream
        {
            public IntPtr NextIn;
            public UIntPtr AvailIn;
            public ulong TotalIn;
            public IntPtr NextOut;
            public UIntPtr AvailOut;
            public ulong TotalOut;
            public IntPtr Allocator;
            public IntPtr Internal;
            public IntPtr Reserved1, Reserved2, Reserved3, Reserved4;
            public ulong ReservedInt1, ReservedInt2;
            public UIntPtr ReservedInt3, ReservedInt4;
            public int ReservedEnum1, ReservedEnum2;
        }

        [DllImport(LibLzma)]
        private static extern int lzma_alone_decoder(ref LzmaStream strm, ulong memlimit);

        [DllImport(LibLzma)]
        private static extern int lzma_code(ref LzmaStream strm, int action);

        [DllImport(LibLzma)]
        private static extern void lzma_end(ref LzmaStream strm);

        /// <summary>Unpacks src (after its '^') into dst; false when the data does not decode.</summary>
        public static bool UnpackXmlLZMA(byte[] src, ref byte[] dst)
        {
            LzmaStream strm = new LzmaStream();
            if (lzma_alone_decoder(ref strm, ulong.MaxValue) != LZMA_OK)
                return false;
            byte[] chunk = new byte[64 * 1024];
            GCHandle inHandle = GCHandle.Alloc(src, GCHandleType.Pinned);
            GCHandle outHandle = GCHandle.Alloc(chunk, GCHandleType.Pinned);
            MemoryStream result = new MemoryStream();
            int ret;
            try
            {
                strm.NextIn = inHandle.AddrOfPinnedObject() + 1;
                strm.AvailIn = (UIntPtr)(src.Length - 1);
                do
                {
                    strm.NextOut = outHandle.AddrOfPinnedObject();
                    strm.AvailOut = (UIntPtr)chunk.Length;
                    ret = lzma_code(ref strm, LZMA_FINISH);
                    result.Write(chunk, 0, chunk.Length - (int)strm.AvailOut);
                } while (ret == LZMA_OK);
            }
            finally
            {
                lzma_end(ref strm);
                inHandle.Free();
                outHandle.Free();
            }
            if (ret != LZMA_STREAM_END)
                return false;
            dst = result.ToArray();
            return true;
        }
    }
}
