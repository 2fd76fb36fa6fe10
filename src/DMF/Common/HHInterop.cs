/*
 * Wraps the HtmlHelpW export of hhctrl.ocx for the one command used here, HH_GET_WIN_TYPE.
 * HtmlHelp_GetWinType passes a "file>type" string and receives, through the out argument, a
 * pointer to a window-type block held by the help control. It then copies that block into the
 * managed HH_WINTYPE, field by field, using the struct's sequential layout. When no block comes
 * back, the caller's struct keeps its old contents.
 */
using System;
using System.Runtime.InteropServices;

namespace DMF.Common
{
    /// <summary>The Windows HTML Help API (hhctrl.ocx).</summary>
    public static class HHInterop
    {
        private const int HH_GET_WIN_TYPE = 0x0011;

        /// <summary>HH_WINTYPE up to pszHome, the last field read.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct HH_WINTYPE
        {
            /// <summary>
            /// These fields must keep this order and these widths, because PtrToStructure reads
            /// them by position; reordering or retyping one shifts every field after it.
            /// </summary>
            public int cbStruct;
            public int fUniCodeStrings;
            public string pszType;
            public int fsValidMembers;
            public int fsWinProperties;
            public string pszCaption;
            public int dwStyles;
            public int dwExStyles;
            public int rcWindowPosLeft;
            public int rcWindowPosTop;
            public int rcWindowPosRight;
            public int rcWindowPosBottom;
            public int nShowState;
            public IntPtr hwndHelp;
            public IntPtr hwndCaller;
            public IntPtr paInfoTypes;
            public IntPtr hwndToolBar;
            public IntPtr hwndNavigation;
            public IntPtr hwndHTML;
            public int iNavWidth;
            public int rcHTMLLeft;
            public int rcHTMLTop;
            public int rcHTMLRight;
            public int rcHTMLBottom;
            public string pszToc;
            public string pszIndex;
            public string pszFile;
            public string pszHome;
        }

        [DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
        private static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, int uCommand, out IntPtr dwData);

        /// <summary>Reads the window type named in "file>type" (HH_GET_WIN_TYPE).</summary>
        public static IntPtr HtmlHelp_GetWinType(int hwndCaller, string file, ref HH_WINTYPE winType)
        {
            IntPtr pWinType;
            // The int window handle is widened to IntPtr, and the HtmlHelpW return value is handed
            // back to the caller unchanged.
            IntPtr result = HtmlHelp((IntPtr)hwndCaller, file, HH_GET_WIN_TYPE, out pWinType);
            // A zero pointer means no block came back, so winType stays exactly as the caller
            // passed it.
            if (pWinType != IntPtr.Zero)
                winType = (HH_WINTYPE)Marshal.PtrToStructure(pWinType, typeof(HH_WINTYPE));
            return result;
        }
    }
}
