// Stands in for WebView2's CoreWebView2PrintSettings and CoreWebView2PrintOrientation (Microsoft.Web.WebView2.Core): page size in inches, margins, orientation.
namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2PrintOrientation
    {
        Portrait = 0,
        Landscape = 1
    }

    public class CoreWebView2PrintSettings
    {
        internal CoreWebView2PrintSettings()
        {
        }

        public CoreWebView2PrintOrientation Orientation { get; set; }

        /// <summary>
        /// Any value is kept here; WebView2 throws ArgumentException outside 0.1 to 2.0.
        /// </summary>
        public double ScaleFactor { get; set; } = 1.0;

        public bool ShouldPrintBackgrounds { get; set; }

        public double PageWidth { get; set; } = 8.5;

        public double PageHeight { get; set; } = 11;

        public double MarginTop { get; set; } = 0.4;

        public double MarginBottom { get; set; } = 0.4;

        public double MarginLeft { get; set; } = 0.4;

        public double MarginRight { get; set; } = 0.4;
    }
}
