using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ZvitInterface.Zvb
{
    /// <summary>
    /// Reads the fixed part of a ZVB record body into a record class. Layout: the public fields of
    /// T in declaration order, each little-endian at its .NET size (byte 1, short/ushort 2,
    /// int/uint 4, long 8, double 8); a string or byte[] is an Int32 byte count followed by the
    /// bytes, strings in code page 866 (Get866) or 1251 (Get1251). A class without fields reads
    /// nothing. Variable parts named by *Size fields follow the fixed part and are read by the caller.
    /// </summary>
    public static class FromData<T> where T : new()
    {
        private static readonly FieldInfo[] Fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)
            .OrderBy(f => f.MetadataToken).ToArray();

        public static T Get866(Stream stream)
        {
            return Get(stream, Encoding.GetEncoding(866));
        }

        public static T Get1251(Stream stream)
        {
            return Get(stream, Encoding.GetEncoding(1251));
        }

        private static T Get(Stream stream, Encoding encoding)
        {
            BinaryReader rd = new BinaryReader(stream);
            T rec = new T();
            foreach (FieldInfo field in Fields)
            {
                Type type = field.FieldType;
                object value;
                if (type == typeof(string))
                    value = encoding.GetString(rd.ReadBytes(rd.ReadInt32()));
                else if (type == typeof(byte[]))
                    value = rd.ReadBytes(rd.ReadInt32());
                else if (type == typeof(byte))
                    value = rd.ReadByte();
                else if (type == typeof(short))
                    value = rd.ReadInt16();
                else if (type == typeof(ushort))
                    value = rd.ReadUInt16();
                else if (type == typeof(int))
                    value = rd.ReadInt32();
                else if (type == typeof(uint))
                    value = rd.ReadUInt32();
                else if (type == typeof(long))
                    value = rd.ReadInt64();
                else
                    value = rd.ReadDouble();
                field.SetValue(rec, value);
            }
            return rec;
        }
    }
}
