namespace ZipWrapper
{
    /// <summary>An archive entry: its name, its unpacked length (-1 when unknown) and how it is written.</summary>
    public class ZipEntry
    {
        public ZipEntry(string name)
        {
            Name = name;
            Length = -1;
        }

        public string Name { get; }

        public long Length { get; internal set; }

        public int Level { get; set; } = 6;

        public bool Zip64 { get; set; }
    }
}
