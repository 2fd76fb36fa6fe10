/*
 * Shapes a form or button to the visible part of a bitmap. CreateControlRegion sizes the control
 * to the image and sets its Region from a path built by CalculateControlGraphicsPath. That path
 * treats the colour of the top-left pixel as background and covers every other pixel with
 * one-pixel-high rectangles, one per horizontal run, so background pixels are cut out of the
 * control. Controls that are neither Form nor Button are only resized.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ZvitClientInterface
{
    public class BitmapRegion
    {
        #region Functions

        public BitmapRegion()
        { }

        public static void CreateControlRegion(Control control, Bitmap bitmap)
        {
            if (control == null || bitmap == null)
                return;
            control.Width = bitmap.Width;
            control.Height = bitmap.Height;
            
            // A form is made 15 by 35 pixels larger than the bitmap and loses its border. The
            // region, in bitmap coordinates from the form's top-left corner, then decides what
            // stays visible.
            if (control is Form)
            {
                Form frm = (Form) control;
                frm.Width += 15;
                frm.Height += 35;

                frm.FormBorderStyle = FormBorderStyle.None;
                var skin = CalculateControlGraphicsPath(bitmap);
                frm.Region = new Region(skin);
            }
            else if (control is Button)
            {
                var btn = (Button) control;
                btn.Text = "";
                btn.Cursor = Cursors.Hand;

                btn.BackgroundImage = bitmap;

                var buttonPath = CalculateControlGraphicsPath(bitmap);
                btn.Region = new Region(buttonPath);
            }
        }

        private static System.Drawing.Drawing2D.GraphicsPath CalculateControlGraphicsPath(Bitmap bitmap)
        {
            System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();

            Color firstPixelColor = bitmap.GetPixel(0, 0);

            int lastXCoordWherePixelXhasDifferetColor = 0;
            for (int y = 0; y < bitmap.Height; y++)
            {
                lastXCoordWherePixelXhasDifferetColor = 0;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    // Each run of non-background pixels becomes one rectangle, and i stops at the
                    // next background pixel or at the row end. For a row [bg, A, B, bg] the run
                    // starts at x=1 and i stops at 3, giving Rectangle(1, y, 2, 1).
                    if (bitmap.GetPixel(x, y) != firstPixelColor)
                    {
                        lastXCoordWherePixelXhasDifferetColor = x;
                        int maybeGreaterVal;
                        int i;
                        maybeGreaterVal = lastXCoordWherePixelXhasDifferetColor;
                        for (i = lastXCoordWherePixelXhasDifferetColor; i < bitmap.Width; i++)
                        {
                            if (bitmap.GetPixel(i, y) == firstPixelColor)
                            {
                                break;
                            }
                        }
                        maybeGreaterVal = i;
                        if (maybeGreaterVal < lastXCoordWherePixelXhasDifferetColor)
                            maybeGreaterVal = lastXCoordWherePixelXhasDifferetColor;

                        graphicsPath.AddRectangle(new Rectangle(lastXCoordWherePixelXhasDifferetColor, y, maybeGreaterVal - lastXCoordWherePixelXhasDifferetColor, 1));

                        // Jumping x to the run end, followed by the loop's x++, skips pixel i,
                        // which is background or past the row, so no pixel is added twice.
                        x = maybeGreaterVal;
                    }
                }
            }
            return graphicsPath;
        }
        #endregion
    }
}
