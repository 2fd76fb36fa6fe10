// Stands in for WebView2's CoreWebView2CreationProperties (Microsoft.Web.WebView2.WinForms): the user data folder the control starts its browser with.
namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
        public string UserDataFolder { get; set; }
    }
}
