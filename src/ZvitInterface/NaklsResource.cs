namespace ZvitInterface
{
    /// <summary>Texts of tax invoices and their receipts.</summary>
    public static class NaklsResource
    {
        /// <summary>Marks a receipt text saying the document was accepted.</summary>
        public static string FindSkAccept => "Документ прийнято";

        /// <summary>Marks a receipt text saying the document was not accepted.</summary>
        public static string FindSkNotAccept => "Документ не прийнято";
    }
}
