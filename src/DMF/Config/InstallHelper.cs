using System.IO;
using Microsoft.Web.WebView2.Core;

namespace DMF.Config
{
    /// <summary>Checks for runtimes the program's components need.</summary>
    public static class InstallHelper
    {
        /// <summary>True when a WebView2 runtime answers with its version.</summary>
        public static bool CheckIsWebView2RuntimeInstalled()
        {
            try
            {
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (WebView2RuntimeNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when a .NET 6 runtime (Microsoft.NETCore.App 6.x) is in the shared dotnet folder under
        /// Program Files. With checkOthers it also reports the 6.x desktop and ASP.NET Core runtimes.
        /// </summary>
        public static bool IsDotNet6RuntimeInstalled(bool checkOthers, ref bool isDesktopFound, ref bool isAspFound)
        {
            string shared = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), "dotnet", "shared");
            if (checkOthers)
            {
                isDesktopFound = HasVersion6(Path.Combine(shared, "Microsoft.WindowsDesktop.App"));
                isAspFound = HasVersion6(Path.Combine(shared, "Microsoft.AspNetCore.App"));
            }
            return HasVersion6(Path.Combine(shared, "Microsoft.NETCore.App"));
        }

        private static bool HasVersion6(string dir)
        {
            return Directory.Exists(dir) && Directory.GetDirectories(dir, "6.*").Length > 0;
        }
    }
}
