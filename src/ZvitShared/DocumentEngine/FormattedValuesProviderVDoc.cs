// Stands in for the document engine (the renderer that lays a document template out into pages): a plain layout of the template text with its values.
using DMF.Document;
using ZvitInterface;

namespace ZvitShared.DocumentEngine
{
    /// <summary>Values of a document kept as an RTFDocument.</summary>
    public class FormattedValuesProviderVDoc : FormattedValuesProviderBase
    {
        private readonly ZDocumentImplData _ImplData;
        private readonly RTFDocument _Document;

        public FormattedValuesProviderVDoc(bool forPrint, ZDocumentImplData implData, RTFDocument document)
        {
            _ImplData = implData;
            _Document = document;
        }

        /// <summary>The document's values, its name as #DOCNAME# and the signers as #SIGNERS#.</summary>
        public override void FillTempStorage()
        {
            TempStorage.Clear();
            foreach (var pair in _Document.Values)
                TempStorage[pair.Key] = pair.Value;
            TempStorage["DOCNAME"] = _ImplData.FDocumentName;
            TempStorage["SIGNERS"] = SignsDescription ?? string.Empty;
        }
    }
}
