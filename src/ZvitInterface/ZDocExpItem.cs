namespace ZvitInterface
{
    /// <summary>A document exported to a file (XML), with the validation errors found in it.</summary>
    public class ZDocExpItem
    {
        public string FileName { get; set; }

        public byte[] FileBody { get; set; }

        /// <summary>Null when the file passed validation.</summary>
        public ExportZDocXMLValidationException ValidationException { get; set; }
    }
}
