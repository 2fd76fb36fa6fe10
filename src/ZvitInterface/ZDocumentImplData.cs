namespace ZvitInterface
{
    /// <summary>An opened document: its card, template and the document object the engine works with.</summary>
    public class ZDocumentImplData
    {
        private readonly object _documentInstance;

        public ZDocumentImplData(long cardCode, string documentName, ZTemplateImplData template, object documentInstance)
        {
            FCardCode = cardCode;
            FDocumentName = documentName;
            FTmpl = template;
            _documentInstance = documentInstance;
        }

        public long FCardCode { get; }

        public string FDocumentName { get; }

        public ZTemplateImplData FTmpl { get; }

        /// <summary>Id of the document in an exchange with another program.</summary>
        public string ExchangeDocID { get; set; }

        public object GetDocumentInstance()
        {
            return _documentInstance;
        }
    }
}
