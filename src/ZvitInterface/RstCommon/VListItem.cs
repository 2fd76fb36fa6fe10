namespace ZvitInterface.RstCommon
{
    /// <summary>One value of a fixed list: the stored code and the shown text (or image name).</summary>
    public class VListItem
    {
        public int Code { get; set; }

        public string Value { get; set; }
    }
}
