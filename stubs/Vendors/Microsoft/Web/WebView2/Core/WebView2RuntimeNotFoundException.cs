// Stands in for WebView2's WebView2RuntimeNotFoundException (Microsoft.Web.WebView2.Core): the browser runtime (here Debian's chromium) is not installed.
using System;

namespace Microsoft.Web.WebView2.Core
{
    public class WebView2RuntimeNotFoundException : Exception
    {
        internal WebView2RuntimeNotFoundException(Exception inner)
            : base("The browser runtime (chromium) is not installed.", inner)
        {
        }
    }
}
