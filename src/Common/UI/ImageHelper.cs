using System.Drawing;
using DevExpress.Utils.Svg;

namespace Common.UI
{
    /// <summary>
    /// The program's pictures by group and name. The art itself is not part of this library, so every
    /// picture is a blank (transparent) placeholder of the asked size.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>Picture groups.</summary>
        public static class ResTp
        {
            public const string ToolBar = "ToolBar";
            public const string ToolBar1C = "ToolBar1C";
        }

        public static Image GetBitmap(string group, string name, int size)
        {
            return new Bitmap(size, size);
        }

        public static Image GetBitmapFromSvg(string group, string name, int size)
        {
            return new Bitmap(size, size);
        }

        public static Icon GetIcon(string group, string name)
        {
            using (Bitmap bmp = new Bitmap(16, 16))
            {
                return Icon.FromHandle(bmp.GetHicon());
            }
        }

        public static SvgImage GetImage(string group, string name)
        {
            return new SvgImage();
        }
    }
}
