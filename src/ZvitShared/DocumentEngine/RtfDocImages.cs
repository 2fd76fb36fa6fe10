// Stands in for the document engine (the renderer that lays a document template out into pages): a plain layout of the template text with its values.
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DMF.Config;
using ZvitInterface;
using ZvitShared.Helpers;
using ZvitShared.MessageParsing;

namespace ZvitShared.DocumentEngine
{
    /// <summary>
    /// The pictures and signer descriptions printed with a document, read from its signing data.
    /// The signing data holds no facsimile or QR pictures, so those lists stay empty.
    /// </summary>
    public class RtfDocImages
    {
        private readonly long _CardCode;
        private readonly List<Image> _SignerImages = new List<Image>();

        public RtfDocImages(Ctx ctx, long cardCode, ZDocumentImplData implData, bool onScreen)
        {
            _CardCode = cardCode;
        }

        /// <summary>The signers, one per line as "title DRFO name".</summary>
        public string SignersInfo { get; private set; }

        public List<Image> SignQRImageList { get; } = new List<Image>();

        public void RefreshImages()
        {
            byte[] body;
            DMFEnvironment.GetObject<IReps>().GetDocumentSigningData(_CardCode, null, out body);
            SignersInfo = null;
            if (body == null)
                return;
            MessageParsingData.OpInfo opInfo;
            DocOpParser.ParseOpBlock(body, false, out opInfo);
            StringBuilder sb = new StringBuilder();
            foreach (MessageParsingData.OpSigner signer in opInfo.Signers)
                sb.AppendLine(signer.Title + " " + signer.DRFO + " " + signer.Name);
            SignersInfo = sb.ToString();
        }

        public List<Image> PrepareForDisplay()
        {
            return _SignerImages;
        }
    }
}
