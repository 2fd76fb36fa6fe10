// Stands in for WebView2's CoreWebView2Environment (Microsoft.Web.WebView2.Core): the browser's user data folder, version and print settings.
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        internal CoreWebView2Environment(string userDataFolder)
        {
            UserDataFolder = userDataFolder;
        }

        public string UserDataFolder { get; }

        /// <summary>
        /// The browser is Debian's chromium on the PATH, so the executable folder is not used.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder)
        {
            return Task.FromResult(new CoreWebView2Environment(userDataFolder));
        }

        /// <summary>
        /// The version of the browser runtime, Debian's chromium ("Chromium 1.2.3.4 built on
        /// ..." gives "1.2.3.4"); without chromium it throws WebView2RuntimeNotFoundException.
        /// </summary>
        public static string GetAvailableBrowserVersionString()
        {
            ProcessStartInfo psi = new ProcessStartInfo("chromium", "--version")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            try
            {
                using (Process p = Process.Start(psi))
                {
                    string text = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return text.Split(' ')[1];
                }
            }
            catch (Win32Exception ex)
            {
                throw new WebView2RuntimeNotFoundException(ex);
            }
        }

        public CoreWebView2PrintSettings CreatePrintSettings()
        {
            return new CoreWebView2PrintSettings();
        }
    }
}
