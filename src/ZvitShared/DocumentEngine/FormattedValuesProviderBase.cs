// Stands in for the document engine (the renderer that lays a document template out into pages): a plain layout of the template text with its values.
using System.Collections.Generic;
using System.Drawing;

namespace ZvitShared.DocumentEngine
{
    /// <summary>Supplies a template's field values, formatted, and the pictures printed with them.</summary>
    public abstract class FormattedValuesProviderBase
    {
        public bool PrintSignImages { get; set; }

        public bool PrintStatusStamps { get; set; }

        public List<Image> SignerImages { get; set; }

        /// <summary>The signers, one per line; printed in place of #SIGNERS#.</summary>
        public string SignsDescription { get; set; }

        public List<Image> SignQRImageList { get; set; }

        /// <summary>The formatted values by field name, filled by FillTempStorage.</summary>
        public Dictionary<string, string> TempStorage { get; } = new Dictionary<string, string>();

        public abstract void FillTempStorage();
    }
}
