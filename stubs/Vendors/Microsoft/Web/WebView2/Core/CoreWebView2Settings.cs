// Stands in for WebView2's CoreWebView2Settings (Microsoft.Web.WebView2.Core): the browser options the code switches off.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Settings
    {
        public bool IsStatusBarEnabled { get; set; } = true;

        public bool AreDefaultContextMenusEnabled { get; set; } = true;

        public bool AreDevToolsEnabled { get; set; } = true;
    }
}
