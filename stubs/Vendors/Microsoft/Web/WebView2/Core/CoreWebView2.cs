// Stands in for WebView2's CoreWebView2 (Microsoft.Web.WebView2.Core): navigation keeps the address and raises the control's events; PDF printing hands on to Debian's headless chromium.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private readonly WinForms.WebView2 _View;

        internal CoreWebView2(WinForms.WebView2 view, CoreWebView2Environment environment)
        {
            _View = view;
            Environment = environment;
        }

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        public CoreWebView2Environment Environment { get; }

        public string Source { get; private set; } = "about:blank";

        /// <summary>
        /// Raises NavigationStarting, then (unless cancelled) NavigationCompleted; a local file
        /// that is not there fails to load.
        /// </summary>
        public void Navigate(string uri)
        {
            CoreWebView2NavigationStartingEventArgs starting = new CoreWebView2NavigationStartingEventArgs(uri);
            _View.OnNavigationStarting(starting);
            if (starting.Cancel)
            {
                return;
            }
            Source = uri;
            string file = LocalFile(uri);
            _View.OnNavigationCompleted(new CoreWebView2NavigationCompletedEventArgs(file == null || File.Exists(file)));
        }

        /// <summary>
        /// Prints the current page with `chromium --headless --print-to-pdf`. Chromium takes the
        /// page size, margins and background printing from the page's CSS, so a local page is
        /// printed from a copy that carries them in an @page rule. Without chromium it throws.
        /// </summary>
        public Task<bool> PrintToPdfAsync(string resultFilePath, CoreWebView2PrintSettings printSettings)
        {
            return Task.Run(() =>
            {
                string page = Source;
                string copy = null;
                string file = LocalFile(Source);
                if (file != null)
                {
                    copy = Path.Combine(Path.GetTempPath(), "print_" + Guid.NewGuid().ToString("N") + ".html");
                    string html = File.ReadAllText(file);
                    Match head = Regex.Match(html, "<head[^>]*>", RegexOptions.IgnoreCase);
                    int at = head.Success ? head.Index + head.Length : 0;
                    File.WriteAllText(copy, html.Insert(at, PageStyle(printSettings, new Uri(file).AbsoluteUri)), Encoding.UTF8);
                    page = new Uri(copy).AbsoluteUri;
                }
                try
                {
                    string args = "--headless --no-sandbox --disable-gpu --no-pdf-header-footer";
                    if (Environment.UserDataFolder != null)
                    {
                        args += " \"--user-data-dir=" + Environment.UserDataFolder + "\"";
                    }
                    args += " \"--print-to-pdf=" + resultFilePath + "\" \"" + page + "\"";
                    ProcessStartInfo psi = new ProcessStartInfo("chromium", args)
                    {
                        UseShellExecute = false,
                        RedirectStandardError = true
                    };
                    using (Process p = Process.Start(psi))
                    {
                        p.StandardError.ReadToEnd();
                        p.WaitForExit();
                        return p.ExitCode == 0 && File.Exists(resultFilePath);
                    }
                }
                finally
                {
                    if (copy != null)
                    {
                        File.Delete(copy);
                    }
                }
            });
        }

        /// <summary>
        /// The local file a file: address names, read as the browser reads it (any number of
        /// slashes after "file:"); null for other addresses.
        /// </summary>
        private static string LocalFile(string uri)
        {
            if (!uri.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string path = Uri.UnescapeDataString(uri.Substring("file:".Length)).TrimStart('/');
            return path.Length > 1 && path[1] == ':' ? path : "/" + path;
        }

        /// <summary>
        /// The print settings as CSS: the page box in inches (long side across for landscape), the
        /// margins, the scale, whether backgrounds print, and a base address so that the copy
        /// finds the original page's relative files.
        /// </summary>
        private static string PageStyle(CoreWebView2PrintSettings s, string baseUri)
        {
            double longSide = Math.Max(s.PageWidth, s.PageHeight);
            double shortSide = Math.Min(s.PageWidth, s.PageHeight);
            bool landscape = s.Orientation == CoreWebView2PrintOrientation.Landscape;
            return string.Format(CultureInfo.InvariantCulture,
                "<base href=\"{0}\"><style>@page {{ size: {1}in {2}in; margin: {3}in {4}in {5}in {6}in; }} html {{ zoom: {7}; print-color-adjust: {8}; -webkit-print-color-adjust: {8}; }}</style>",
                baseUri, landscape ? longSide : shortSide, landscape ? shortSide : longSide,
                s.MarginTop, s.MarginRight, s.MarginBottom, s.MarginLeft, s.ScaleFactor,
                s.ShouldPrintBackgrounds ? "exact" : "economy");
        }
    }
}
