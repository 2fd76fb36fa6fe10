// Stands in for the WebView2 WinForms control (Microsoft.Web.WebView2.WinForms): it keeps the page address and raises the control's events; printing goes through CoreWebView2.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public CoreWebView2 CoreWebView2 { get; private set; }

        public double ZoomFactor { get; set; } = 1.0;

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        /// <summary>
        /// Setting the address before the browser is started starts it with CreationProperties, as
        /// the control does; a browser that failed to start navigates nowhere.
        /// </summary>
        public Uri Source
        {
            get
            {
                return CoreWebView2 == null ? null : new Uri(CoreWebView2.Source);
            }
            set
            {
                EnsureCoreWebView2Async(null);
                if (CoreWebView2 != null)
                {
                    CoreWebView2.Navigate(value.AbsoluteUri);
                }
            }
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2Environment env = environment ?? new CoreWebView2Environment(CreationProperties?.UserDataFolder);
                try
                {
                    // The browser keeps its profile in the user data folder: one that cannot be
                    // made fails the start.
                    if (env.UserDataFolder != null)
                    {
                        Directory.CreateDirectory(env.UserDataFolder);
                    }
                }
                catch (Exception ex)
                {
                    CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(false));
                    return Task.FromException(ex);
                }
                CoreWebView2 = new CoreWebView2(this, env);
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(true));
            }
            return Task.CompletedTask;
        }

        internal void OnNavigationStarting(CoreWebView2NavigationStartingEventArgs e)
        {
            NavigationStarting?.Invoke(this, e);
        }

        internal void OnNavigationCompleted(CoreWebView2NavigationCompletedEventArgs e)
        {
            NavigationCompleted?.Invoke(this, e);
        }
    }
}
