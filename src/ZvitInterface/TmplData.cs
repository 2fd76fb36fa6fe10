namespace ZvitInterface
{
    /// <summary>The template's card.</summary>
    public class TmplData
    {
        public string CHARCODE { get; set; }
    }
}
