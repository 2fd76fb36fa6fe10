// Stands in for WebView2's CoreWebView2NavigationStartingEventArgs (Microsoft.Web.WebView2.Core): the address about to load, and a way to cancel it.
using System;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        internal CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }

        public bool Cancel { get; set; }
    }
}
