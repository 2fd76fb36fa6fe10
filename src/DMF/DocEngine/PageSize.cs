// Stands in for the document engine (the renderer that lays a document template out into pages): a plain layout of the template text with its values.
namespace DMF.DocEngine
{
    /// <summary>Paper size and margins of a rendered page, in pixels at the render DPI.</summary>
    public class PageSize
    {
        public float PaperWidth { get; set; }

        public float PaperHeight { get; set; }

        public float MarginLeft { get; set; }

        public float MarginTop { get; set; }
    }
}
