using System.Collections.Generic;

namespace DMF.Document
{
    /// <summary>A document printed from an RTF template: the template and the document's field values.</summary>
    public class RTFDocument
    {
        public RTFReport RTFReport { get; } = new RTFReport();

        /// <summary>Field values by field name, as the template's #NAME# placeholders ask for them.</summary>
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
    }
}
