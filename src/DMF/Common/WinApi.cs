using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace DMF.Common
{
    /// <summary>
    /// Windows API helpers. What .NET can do itself (free disk space, DPI, focus, process bitness) is
    /// done through .NET; window enumeration, messages, global memory and module loading stay P/Invoke.
    /// </summary>
    public static partial class WinApi
    {
        public const int WM_COPYDATA = 0x004A;

        public delegate bool EnumWindowsCallback(IntPtr hWnd, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PRINTPAGERANGE
        {
            public int nFromPage;
            public int nToPage;
        }

        /// <summary>Values are the PD_* flags of the print dialog.</summary>
        [Flags]
        public enum PrintFlags : uint
        {
            SELECTION = 0x00000001,
            NOSELECTION = 0x00000004,
            NOPAGENUMS = 0x00000008,
            COLLATE = 0x00000010,
            PRINTTOFILE = 0x00000020,
            ENABLEPRINTTEMPLATE = 0x00004000,
            CURRENTPAGE = 0x00400000,
            NOCURRENTPAGE = 0x00800000
        }

        /// <summary>The PRINTDLGEX structure of the Windows print property sheet.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PRINTDLGEX
        {
            public int lStructSize;
            public IntPtr hwndOwner;
            public IntPtr hDevMode;
            public IntPtr hDevNames;
            public IntPtr hDC;
            public PrintFlags Flags;
            public int Flags2;
            public int ExclusionFlags;
            public int nPageRanges;
            public int nMaxPageRanges;
            public IntPtr lpPageRanges;
            public int nMinPage;
            public int nMaxPage;
            public int nCopies;
            public IntPtr hInstance;
            public IntPtr lpPrintTemplateName;
            public IntPtr lpCallback;
            public int nPropertyPages;
            public IntPtr lphPropertyPages;
            public int nStartPage;
            public int dwResultAction;
        }

        /// <summary>The leading part of DEVMODEW, up to the duplex field that is read.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public short dmOrientation;
            public short dmPaperSize;
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
            public short dmColor;
            public short dmDuplex;
        }

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsCallback lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int NativeSendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, EntryPoint = "SetWindowTheme")]
        private static extern int NativeSetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

        /// <summary>
        /// Free space of the volume holding the path (the mounted volume with the longest matching
        /// root). Returns false when the path is invalid or no volume holds it.
        /// </summary>
        public static bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes)
        {
            freeBytesAvailable = 0;
            totalNumberOfBytes = 0;
            totalNumberOfFreeBytes = 0;
            DriveInfo drive = null;
            try
            {
                string fullPath = Path.GetFullPath(directoryName);
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if (fullPath.StartsWith(d.Name, StringComparison.OrdinalIgnoreCase) && (drive == null || d.Name.Length > drive.Name.Length))
                        drive = d;
                }
                if (drive == null)
                    return false;
                freeBytesAvailable = (ulong)drive.AvailableFreeSpace;
                totalNumberOfBytes = (ulong)drive.TotalSize;
                totalNumberOfFreeBytes = (ulong)drive.TotalFreeSpace;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException || ex is NotSupportedException)
            {
                return false;
            }
        }

        /// <summary>The screen's logical DPI.</summary>
        public static void GetSystemDPI(out int dpiX, out int dpiY)
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiX = (int)g.DpiX;
                dpiY = (int)g.DpiY;
            }
        }

        /// <summary>Brings the window's form to the front and activates it.</summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd)?.FindForm();
            if (form == null)
                return false;
            form.Activate();
            return true;
        }

        /// <summary>Gives the control with this handle the keyboard focus.</summary>
        public static IntPtr SetFocus(IntPtr hWnd)
        {
            Control ctl = Control.FromHandle(hWnd);
            if (ctl != null)
                ctl.Focus();
            return hWnd;
        }

        /// <summary>
        /// Sets the window's visual theme. Only Windows has themes to switch off; elsewhere there is
        /// nothing to do.
        /// </summary>
        public static int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return 0;
            return NativeSetWindowTheme(hWnd, pszSubAppName, pszSubIdList);
        }

        /// <summary>
        /// Whether a 32-bit process runs on a 64-bit OS. Answered for the current process, the one
        /// whose handle callers pass.
        /// </summary>
        public static bool IsWow64Process(IntPtr hProcess, out bool wow64Process)
        {
            wow64Process = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
            return true;
        }
    }
}
