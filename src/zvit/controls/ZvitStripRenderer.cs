/*
 * Tool strip renderer that paints a light-blue vertical gradient background, and a blue bottom
 * band and right edge in place of the professional renderer's border. The brushes and the pen are
 * created on first use and kept for the renderer's lifetime.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace zvit.controls
{
    public class ZvitStripRenderer : ToolStripProfessionalRenderer
    {
        #region Fields

        private Brush topBackgroundBrush;
        private Brush bottomBackgroundBrush;
        private Pen brdPen;

        #endregion

        #region Functions

        public ZvitStripRenderer()
        { }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            Rectangle bottomRect = e.AffectedBounds;
            // The fill starts two pixels above the bottom edge, then two-pixel lines are drawn
            // along the bottom and right edges. The base border is not drawn.
            if (bottomBackgroundBrush == null)
                bottomBackgroundBrush = new SolidBrush(Color.FromArgb(193, 219, 255));
            bottomRect.Y = bottomRect.Bottom - 2;
            e.Graphics.FillRectangle(bottomBackgroundBrush, bottomRect);

            if (brdPen == null)
                brdPen = new Pen(Color.FromArgb(129, 155, 207), 2f);
            e.Graphics.DrawLine(brdPen, e.AffectedBounds.Left, e.AffectedBounds.Bottom, e.AffectedBounds.Right, e.AffectedBounds.Bottom);
            e.Graphics.DrawLine(brdPen, e.AffectedBounds.Right, e.AffectedBounds.Bottom, e.AffectedBounds.Right, e.AffectedBounds.Top);
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            base.OnRenderToolStripBackground(e);
            // The gradient is built from the client rectangle of the first strip painted and is
            // reused afterwards, so later strips or sizes keep that first geometry.
            if (topBackgroundBrush == null)
                topBackgroundBrush = new LinearGradientBrush(e.ToolStrip.ClientRectangle, Color.FromArgb(227, 239, 255), Color.FromArgb(193, 219, 255), 90f, true);
            e.Graphics.FillRectangle(topBackgroundBrush, e.AffectedBounds);
        }

        #endregion
    }
}
