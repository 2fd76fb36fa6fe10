// Stands in for WebView2's CoreWebView2NavigationCompletedEventArgs and CoreWebView2WebErrorStatus (Microsoft.Web.WebView2.Core): whether the page loaded.
using System;

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2WebErrorStatus
    {
        Unknown = 0
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }

        public CoreWebView2WebErrorStatus WebErrorStatus { get; } = CoreWebView2WebErrorStatus.Unknown;
    }
}
