/*
 * Infragistics draw filter for tab controls that recolours tab buttons and draws its own
 * close-button cross. GetPhasesToFilter tells the control which phases to pass to DrawElement for
 * each element. DrawElement then paints over the default tab highlight and, when HasCloseButtons
 * is set, replaces the close button's background. Returning true from DrawElement stops the
 * default drawing for that phase, and returning false lets it continue.
 */
using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabs;
using System.Drawing;
using Infragistics.Win.UltraWinTabControl;

namespace ZvitClientInterface
{
    public class ColorTabDrawFilter : IUIElementDrawFilter
    {
        #region Fields
        protected bool _HasCloseButtons;
        /// <summary>
        /// Set by the two-argument constructor. The parameterless one leaves it false, so tabs use
        /// ZvitColors.LightGray.
        /// </summary>
        protected bool _DrawWithModuleColor;
        protected Color _ModuleColor;
        #endregion
        #region Properties
        public bool HasCloseButtons
        {
            get { return this._HasCloseButtons; }
            set { this._HasCloseButtons = value; }
        }
        #endregion
        #region Functions
        public ColorTabDrawFilter() { }
        public ColorTabDrawFilter(bool useModuleColor, Color subSysColor)
        {
            this._DrawWithModuleColor = useModuleColor;
            this._ModuleColor = subSysColor;
        }
        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            if (drawPhase.Equals(DrawPhase.BeforeDrawItemHighlight) && drawParams.Element is TabItemButtonUIElement)
            {
                // Only elements whose tab context is an UltraTab are painted. Others fall through
                // to the checks below, which return false for this phase.
                var activeTab = drawParams.Element.GetContext(typeof(ITabItem)) as UltraTab;
                if (activeTab != null)
                    using (Brush brsh = new SolidBrush(_DrawWithModuleColor ? _ModuleColor : ZvitColors.LightGray))
                    {
                        // The active tab is filled with the colour, while inactive tabs only get a
                        // one-pixel outline in it on all four sides. Either way false is returned,
                        // so the default highlight is still drawn afterwards.
                        if (activeTab.Active)
                        {
                            Rectangle res = new Rectangle(drawParams.Element.Rect.Left, drawParams.Element.Rect.Top,
                                drawParams.Element.Rect.Width, drawParams.Element.Rect.Height);
                            drawParams.Graphics.FillRectangle(brsh, res);
                        }
                        
                        using (Pen penPen = new Pen(brsh))
                        {
                            if (!activeTab.Active)
                            {
                                drawParams.Graphics.DrawLine(
                                    penPen, 
                                    drawParams.Element.Rect.Left, 
                                    drawParams.Element.Rect.Top,
                                    drawParams.Element.Rect.Left, 
                                    drawParams.Element.Rect.Bottom
                                );
                                drawParams.Graphics.DrawLine(
                                    penPen,
                                    drawParams.Element.Rect.Right, 
                                    drawParams.Element.Rect.Top,
                                    drawParams.Element.Rect.Right, 
                                    drawParams.Element.Rect.Bottom
                                );
                                drawParams.Graphics.DrawLine(
                                    penPen,
                                    drawParams.Element.Rect.Left, 
                                    drawParams.Element.Rect.Bottom - 1,
                                    drawParams.Element.Rect.Right, 
                                    drawParams.Element.Rect.Bottom - 1
                                );
                                drawParams.Graphics.DrawLine(
                                    penPen,
                                    drawParams.Element.Rect.Left,
                                    drawParams.Element.Rect.Top,
                                    drawParams.Element.Rect.Right,
                                    drawParams.Element.Rect.Top
                                );
                            }
                            return false;
                        }
                    }
            }

            // Region clearing is suppressed for every element the filter sees, because
            // GetPhasesToFilter requests this phase for all of them.
            if (drawPhase == DrawPhase.BeforeClearRegion)
                return true;
            if (HasCloseButtons && drawPhase == DrawPhase.BeforeDrawBackground)
            {
                var button = drawParams.Element as TabCloseButtonUIElement;
                // Anything that is not a close button, or has no UltraTab context, keeps its
                // default background.
                if (button == null)
                    return false;
                var tab = button.GetContext(typeof(ITabItem)) as UltraTab;
                if (tab == null)
                    return false;
                if (tab.AllowClosing != DefaultableBoolean.False)
                {
                    // The cross fits in a 6-pixel square centred in the button and shifted up 1
                    // pixel. Each diagonal is drawn twice, one pixel apart, to make it two pixels
                    // thick. For a 16 x 16 button offsetX is 5, so a stroke runs from X + 5 to
                    // Right - 5.
                    int offsetX = (drawParams.Element.Rect.Width - 6) / 2;
                    int offsetY = (drawParams.Element.Rect.Height - 6) / 2;
                    const int yOffset = 1;
                    using (Pen p = new Pen(Color.Black, 1))
                    {
                        drawParams.Graphics.DrawLine(p, drawParams.Element.Rect.X + offsetX, drawParams.Element.Rect.Y + offsetY - yOffset, drawParams.Element.Rect.Right - offsetX, drawParams.Element.Rect.Bottom - offsetY - yOffset);
                        drawParams.Graphics.DrawLine(p, drawParams.Element.Rect.X + offsetX + 1, drawParams.Element.Rect.Y + offsetY - yOffset, drawParams.Element.Rect.Right - offsetX + 1, drawParams.Element.Rect.Bottom - offsetY - yOffset);
                        drawParams.Graphics.DrawLine(p, drawParams.Element.Rect.Right - offsetX, drawParams.Element.Rect.Y + offsetY - yOffset, drawParams.Element.Rect.X + offsetX, drawParams.Element.Rect.Bottom - offsetY - yOffset);
                        drawParams.Graphics.DrawLine(p, drawParams.Element.Rect.Right - offsetX + 1, drawParams.Element.Rect.Y + offsetY - yOffset, drawParams.Element.Rect.X + offsetX + 1, drawParams.Element.Rect.Bottom - offsetY - yOffset);
                    }
                }
                
                // True even when closing is disabled, so such tabs show neither the default
                // background nor a cross.
                return true;
            }
            return false;
        }
        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            DrawPhase res = 0;
            // These are exact type comparisons, so subclasses of these elements do not get the
            // phases, although DrawElement itself tests with "is".
            if (drawParams.Element.GetType() == typeof(TabCloseButtonUIElement))
                res |= DrawPhase.BeforeDrawBackground;
            if (drawParams.Element.GetType() == typeof(TabItemButtonUIElement))
                res |= DrawPhase.BeforeDrawItemHighlight;
            res |= DrawPhase.BeforeClearRegion;
            return res;
        }
        #endregion
    }
}
