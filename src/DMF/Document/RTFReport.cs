namespace DMF.Document
{
    /// <summary>The print template of an RTF document.</summary>
    public class RTFReport
    {
        /// <summary>The template: RTF text with #NAME# placeholders for field values.</summary>
        public string RTFShema { get; set; }
    }
}
