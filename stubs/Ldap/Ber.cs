// Stands in for the BER encoding that System.DirectoryServices.Protocols hands to the LDAP client library.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.DirectoryServices.Protocols
{
    internal static class Ber
    {
        public static byte[] Tlv(int tag, params byte[][] parts)
        {
            var value = parts.SelectMany(p => p).ToArray();
            var length = value.Length < 128 ? new[] { (byte)value.Length }
                : new byte[] { 0x84, (byte)(value.Length >> 24), (byte)(value.Length >> 16), (byte)(value.Length >> 8), (byte)value.Length };
            return new[] { (byte)tag }.Concat(length).Concat(value).ToArray();
        }

        public static byte[] Str(string text, int tag = 0x04) => Tlv(tag, Encoding.UTF8.GetBytes(text));

        public static byte[] Int(int value, int tag = 0x02)
        {
            var bytes = new List<byte> { (byte)value };
            while ((value >>= 8) != 0 || bytes[0] >= 0x80)
                bytes.Insert(0, (byte)value);
            return Tlv(tag, bytes.ToArray());
        }

        public static int ToInt(byte[] value) => value.Aggregate(0, (v, b) => (v << 8) | b);

        /// <summary>Reads one element from the stream: its tag and contents.</summary>
        public static (int Tag, byte[] Value) Read(Stream stream)
        {
            var head = Bytes(stream, 2);
            int length = head[1];
            if (length >= 0x80)
                length = ToInt(Bytes(stream, length & 0x7F));
            return (head[0], Bytes(stream, length));
        }

        private static byte[] Bytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    throw new EndOfStreamException();
            return buffer;
        }

        /// <summary>Splits the contents of a constructed element into its elements.</summary>
        public static List<(int Tag, byte[] Value)> Items(byte[] content)
        {
            var items = new List<(int, byte[])>();
            var stream = new MemoryStream(content);
            while (stream.Position < content.Length)
                items.Add(Read(stream));
            return items;
        }
    }
}
