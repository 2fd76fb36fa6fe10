// Stands in for the Visual FoxPro OLE DB provider's table files: reads and writes .DBF tables (Visual FoxPro
// and FoxBASE+ formats, code page 1251) and the empty memo file of a table with memo fields.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FoxPro
{
    public class DbfField
    {
        public string Name;
        public char Type;
        public byte Length;
        public byte Decimals;

        /// <summary>A field of CREATE TABLE: the name is cut to 10 characters and upper-cased.</summary>
        internal static DbfField FromSql(string name, string type, string size, string decimals)
        {
            DbfField f = new DbfField { Name = (name.Length > 10 ? name.Remove(10) : name).ToUpperInvariant() };
            switch (type.ToUpperInvariant())
            {
                case "CHARACTER": f.Type = 'C'; f.Length = byte.Parse(size); break;
                case "NUMERIC": f.Type = 'N'; f.Length = size == "" ? (byte)10 : byte.Parse(size); f.Decimals = decimals == "" ? (byte)0 : byte.Parse(decimals); break;
                case "DATE": f.Type = 'D'; f.Length = 8; break;
                case "INTEGER": f.Type = 'I'; f.Length = 4; break;
                case "BLOB": f.Type = 'W'; f.Length = 4; break;
                // Only these five types are taken and any other throws, while Visual FoxPro's
                // CREATE TABLE also accepts LOGICAL, MEMO, CURRENCY, DATETIME and more.
                default: throw new InvalidOperationException("Field type is invalid.");
            }
            return f;
        }

        /// <summary>FoxBASE+ has no integer or blob fields: they become N(11) and memo fields.</summary>
        internal DbfField ToFoxPlus() =>
            Type == 'I' ? new DbfField { Name = Name, Type = 'N', Length = 11 } : Type == 'W' ? new DbfField { Name = Name, Type = 'M', Length = 10 } : this;

        internal Type DataType => Type switch { 'N' => typeof(decimal), 'D' => typeof(DateTime), 'I' => typeof(int), 'L' => typeof(bool), _ => typeof(string) };

        /// <summary>The value at p of a record; memo contents are not kept (DBNull).</summary>
        internal object Parse(byte[] b, int p)
        {
            string s = DbfFile.Text.GetString(b, p, Length).Trim();
            switch (Type)
            {
                case 'C': return DbfFile.Text.GetString(b, p, Length).TrimEnd();
                case 'N': return s == "" ? DBNull.Value : (object)decimal.Parse(s, CultureInfo.InvariantCulture);
                case 'D': return s == "" ? DBNull.Value : (object)DateTime.ParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture);
                case 'I': return BitConverter.ToInt32(b, p);
                case 'L': return s == "" || s == "?" ? DBNull.Value : (object)("TtYy".IndexOf(s[0]) >= 0);
                // Memo and blob fields, and every type not listed above, come back as DBNull here,
                // while the Visual FoxPro provider returns their contents.
                default: return DBNull.Value;
            }
        }

        internal byte[] Format(object value)
        {
            if (Type == 'I' || Type == 'W')
                return BitConverter.GetBytes(value is DBNull || Type == 'W' ? 0 : Convert.ToInt32(value));
            string s = value is DBNull ? "" : Type switch
            {
                'N' => Convert.ToDecimal(value).ToString("F" + Decimals, CultureInfo.InvariantCulture).PadLeft(Length),
                'D' => ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                'L' => (bool)value ? "T" : "F",
                'C' => Convert.ToString(value),
                _ => ""
            };
            byte[] bytes = Enumerable.Repeat((byte)' ', Length).ToArray();
            byte[] text = DbfFile.Text.GetBytes(s);
            Array.Copy(text, bytes, Math.Min(text.Length, Length));
            return bytes;
        }
    }

    public static class DbfFile
    {
        /// <summary>
        /// Text is always read and written as code page 1251, whatever code page mark the header
        /// carries, while the provider converts by the table's own code page.
        /// </summary>
        internal static readonly Encoding Text = Encoding.GetEncoding(1251);

        /// <summary>The table's records (deleted ones skipped) and its fields.</summary>
        public static DataTable Read(string path, out List<DbfField> fields)
        {
            byte[] b = File.ReadAllBytes(path);
            int count = BitConverter.ToInt32(b, 4), headerLength = BitConverter.ToInt16(b, 8), recordLength = BitConverter.ToInt16(b, 10);
            fields = new List<DbfField>();
            for (int p = 32; b[p] != 0x0D; p += 32)
                fields.Add(new DbfField { Name = Text.GetString(b, p, 11).Split('\0')[0], Type = (char)b[p + 11], Length = b[p + 16], Decimals = b[p + 17] });
            DataTable table = new DataTable(Path.GetFileNameWithoutExtension(path));
            foreach (DbfField f in fields)
                table.Columns.Add(f.Name, f.DataType);
            for (int i = 0; i < count; i++)
            {
                int p = headerLength + i * recordLength;
                if (b[p] == '*')
                    continue;
                p++;
                DataRow row = table.NewRow();
                foreach (DbfField f in fields)
                {
                    row[f.Name] = f.Parse(b, p);
                    p += f.Length;
                }
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>Writes a table of the fields with the rows (values by field name) in the Visual FoxPro or FoxBASE+ format.</summary>
        public static void Write(string path, List<DbfField> fields, DataTable rows, bool foxPlus)
        {
            bool memo = fields.Any(f => f.Type == 'M' || f.Type == 'W');
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                DateTime today = DateTime.Today;
                w.Write((byte)(foxPlus ? (memo ? 0x83 : 0x03) : 0x30));
                w.Write(new[] { (byte)(today.Year - 1900), (byte)today.Month, (byte)today.Day });
                w.Write(rows.Rows.Count);
                w.Write((short)(32 + 32 * fields.Count + 1 + (foxPlus ? 0 : 263)));
                w.Write((short)(1 + fields.Sum(f => f.Length)));
                w.Write(new byte[16]);
                w.Write((byte)(!foxPlus && memo ? 0x02 : 0));
                w.Write((byte)0xC9);
                w.Write(new byte[2]);
                int offset = 1;
                foreach (DbfField f in fields)
                {
                    byte[] name = new byte[11];
                    Text.GetBytes(f.Name, 0, f.Name.Length, name, 0);
                    w.Write(name);
                    w.Write((byte)f.Type);
                    w.Write(foxPlus ? 0 : offset);
                    w.Write(f.Length);
                    w.Write(f.Decimals);
                    w.Write(new byte[14]);
                    offset += f.Length;
                }
                w.Write((byte)0x0D);
                if (!foxPlus)
                    w.Write(new byte[263]);
                foreach (DataRow row in rows.Rows)
                {
                    w.Write((byte)' ');
                    foreach (DbfField f in fields)
                        w.Write(f.Format(rows.Columns.Contains(f.Name) ? row[f.Name] : DBNull.Value));
                }
                w.Write((byte)0x1A);
            }
            if (memo)
            {
                // Memo file header: the next free block (FoxBASE+: 1, little-endian; Visual FoxPro: 8 blocks of 64 bytes, big-endian).
                byte[] header = new byte[512];
                if (foxPlus)
                    header[0] = 1;
                else
                {
                    header[3] = 8;
                    header[7] = 64;
                }
                File.WriteAllBytes(Path.ChangeExtension(path, foxPlus ? ".DBT" : ".FPT"), header);
            }
        }
    }
}
