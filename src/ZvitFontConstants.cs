/*
 * Holds shared font settings and a back colour for disabled editors, plus a draw filter that
 * paints an element's background in that colour.
 */
using System;
using System.Drawing;

namespace ZvitClientInterface
{
    public static class ZvitFontConstants
    {
        public static readonly String FontName = "Verdana";
        public static readonly int FontSize = 9;
    }

    public class ZvitEditorColor
    {
        /// <summary>
        /// A mutable static that DrawFilter reads on every draw, so changing it changes later
        /// drawing.
        /// </summary>
        public static Color DISABLED = Color.FromArgb(221, 222, 223);
        public ZvitEditorColor() { }

        #region === === DrawFilter === ===

        public class DrawFilter : Infragistics.Win.IUIElementDrawFilter
        {
            public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, 
                ref Infragistics.Win.UIElementDrawParams drawParams)
            {
                // Returning false lets the element draw itself, now using the overridden back
                // colour.
                drawParams.AppearanceData.BackColor = ZvitEditorColor.DISABLED;
                return false;
            }

            public Infragistics.Win.DrawPhase GetPhasesToFilter(
                ref Infragistics.Win.UIElementDrawParams drawParams)
            {
                // Only this one phase is filtered, so the colour is set before the back
                // colour is drawn.
                return Infragistics.Win.DrawPhase.BeforeDrawBackColor;
            }
            #endregion === === DrawFilter === ===
        }

    }

}
