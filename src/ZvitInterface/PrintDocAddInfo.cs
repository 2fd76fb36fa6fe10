namespace ZvitInterface
{
    /// <summary>Which additional information about a document is printed.</summary>
    public enum PrintDocAddInfo
    {
        /// <summary>The receipts the document got.</summary>
        Receipts,
        /// <summary>The tax office's messages and answers about the document.</summary>
        GovMessages
    }
}
