namespace ZvitInterface.RstCommon
{
    /// <summary>A group of columns shown under one header.</summary>
    public class VisibleGroup
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public int Pos { get; set; }
    }
}
