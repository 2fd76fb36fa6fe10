/*
 * Infragistics draw filter that forces a fixed back colour on the elements it handles and, when
 * DrawBorder is set, outlines toolbar elements in dark grey.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using System.Drawing;
using Infragistics.Win.UltraWinTabControl;

namespace ZvitClientInterface
{
    public class ColorToolbarDrawFilter : IUIElementDrawFilter
    {
        #region Fields

        protected static Color _BorderColor = Color.FromArgb(85, 85, 85);
        protected Color _BkColor = SystemColors.Control;
        #endregion
        #region Properties

        public Color BkColor
        {
            get { return _BkColor; }
            set { _BkColor = value; }
        }
        public bool DrawBorder { get; set; }

        #endregion
        #region Functions

        public ColorToolbarDrawFilter(Color bkColor)
        {
            _BkColor = bkColor;
        }
        
        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            // Only toolbar elements request this phase, and only while DrawBorder is true. The
            // rectangle is inset by one pixel so all four sides fall inside the element.
            if (drawParams.DrawPhase == DrawPhase.AfterDrawElement)
            {
                Rectangle r = drawParams.Element.Rect;
                r.Inflate(new Size(-1, -1));
                using (Pen p = new Pen(_BorderColor))
                    drawParams.Graphics.DrawRectangle(p, r);
                return false;
            }

            // Every other filtered phase only overrides the appearance colour and lets the default
            // drawing continue with it.
            drawParams.AppearanceData.BackColor = _BkColor;
            return false;
        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            return DrawPhase.AfterDrawRegion | DrawPhase.BeforeDrawBackground | DrawPhase.BeforeDrawElement
                | (DrawBorder && drawParams.Element is ToolbarUIElement ? DrawPhase.AfterDrawElement : 0);
        }

        #endregion

    }
}
