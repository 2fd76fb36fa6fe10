using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DMF.Common
{
    public static partial class WinApi
    {
        private const int EM_FORMATRANGE = 0x0400 + 57;

        [StructLayout(LayoutKind.Sequential)]
        private struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public int rcLeft, rcTop, rcRight, rcBottom;
            public int pageLeft, pageTop, pageRight, pageBottom;
            public int cpMin, cpMax;
        }

        [DllImport("gdiplus.dll")]
        private static extern int GdipReleaseDC(IntPtr graphics, IntPtr hdc);

        [DllImport("gdiplus.dll")]
        private static extern int GdipGetDC(IntPtr graphics, out IntPtr hdc);

        /// <summary>
        /// Sends a window message. Outside Windows no RichEdit control stands behind a RichTextBox,
        /// so its EM_FORMATRANGE is done here; every other message goes to user32.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == EM_FORMATRANGE && Environment.OSVersion.Platform != PlatformID.Win32NT)
                return FormatRange((RichTextBox)Control.FromHandle(hWnd), wParam != IntPtr.Zero, Marshal.PtrToStructure<FORMATRANGE>(lParam));
            return NativeSendMessage(hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// EM_FORMATRANGE: lays the text's characters cpMin..cpMax (-1: to the end) out word-wrapped
        /// in the box rc (twips) in the text's font, whole lines only, draws them into the device
        /// context when asked to render, and returns the index of the first character that did not
        /// fit (a line that only partly fits starts the next page). GDI+ on Mono
        /// hands out the Graphics itself as the device context and keeps it locked until
        /// ReleaseHdc: it is unlocked while the text is drawn through a second Graphics over it (not
        /// disposed: it is the caller's), then locked again for the caller's ReleaseHdc.
        /// </summary>
        private static int FormatRange(RichTextBox box, bool render, FORMATRANGE range)
        {
            int end = range.cpMax < 0 ? box.TextLength : range.cpMax;
            string text = box.Text.Substring(range.cpMin, end - range.cpMin);
            GdipReleaseDC(range.hdc, range.hdc);
            Graphics g = Graphics.FromHdc(range.hdc);
            GC.SuppressFinalize(g);
            GraphicsUnit unit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Point;
            RectangleF rc = RectangleF.FromLTRB(range.rcLeft / 20f, range.rcTop / 20f, range.rcRight / 20f, range.rcBottom / 20f);
            using var format = new StringFormat(StringFormatFlags.LineLimit);
            g.MeasureString(text, box.Font, rc.Size, format, out int fitted, out int lines);
            if (render)
                g.DrawString(text.Substring(0, fitted), box.Font, Brushes.Black, rc, format);
            g.PageUnit = unit;
            GdipGetDC(range.hdc, out IntPtr hdc);
            return range.cpMin + fitted;
        }
    }
}
