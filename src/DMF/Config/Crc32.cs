/*
 * Computes the standard reflected CRC-32. The constructor fills a 256-entry lookup table once, and
 * ComputeChecksum folds each byte through it, starting from 0xFFFFFFFF and inverting the result;
 * for example, "123456789" gives 0xCBF43926.
 */
namespace DMF.Config
{
    /// <summary>CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320).</summary>
    public class Crc32
    {
        private readonly uint[] _Table = new uint[256];

        public Crc32()
        {
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                _Table[i] = c;
            }
        }

        public uint ComputeChecksum(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
                crc = _Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }
    }
}
