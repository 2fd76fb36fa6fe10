// Stands in for the document engine (the renderer that lays a document template out into pages): a plain layout of the template text with its values.
using System.Collections.Generic;

namespace DMF.DocEngine
{
    /// <summary>One laid-out page: its size and its lines of text.</summary>
    public class RenderedPage
    {
        public PageSize PageSize { get; set; }

        public List<string> Lines { get; } = new List<string>();
    }
}
