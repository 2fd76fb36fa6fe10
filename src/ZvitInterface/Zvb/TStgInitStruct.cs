using System.IO;

namespace ZvitInterface.Zvb
{
    /// <summary>
    /// Header of a record in an unpacked ZVB file: UInt16 Type (eStgTypes), then UInt32 Size of
    /// the body that follows, both little-endian.
    /// </summary>
    public class TStgInitStruct
    {
        public ushort Type;
        public uint Size;

        public static TStgInitStruct FromStream(Stream stream)
        {
            BinaryReader rd = new BinaryReader(stream);
            return new TStgInitStruct() { Type = rd.ReadUInt16(), Size = rd.ReadUInt32() };
        }
    }
}
