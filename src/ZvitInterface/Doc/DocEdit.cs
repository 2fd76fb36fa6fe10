namespace ZvitInterface.Doc
{
    /// <summary>Messages of document editing.</summary>
    public static class DocEdit
    {
        /// <summary>Followed by a line with the file name.</summary>
        public static string SaveExpFileMess => "Дані збережено у файл:";
    }
}
