/*
 * Draw filter for tab elements. In BS4 interop mode it filters the before and after phases itself,
 * making foreground content transparent before drawing and suppressing the after phase. In any
 * other mode every call goes to a ColorTabDrawFilter, built with or without a subsystem color. The
 * mode is read on each call.
 */
using Infragistics.Win;
using System.Drawing;
using ZvitInterface;

namespace ZvitClientInterface
{
    public class TabDrawFilter : IUIElementDrawFilter
    {
        private ColorTabDrawFilter _Filter;

        public TabDrawFilter()
        {
            _Filter = new ColorTabDrawFilter();
        }

        /// <summary>
        /// Passes true and the given color to ColorTabDrawFilter; the parameterless constructor
        /// uses its default.
        /// </summary>
        public TabDrawFilter(Color subSysColor)
        {
            _Filter = new ColorTabDrawFilter(true, subSysColor);
        }

        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            if (ZvitClientInterface.Client.Globals.InteropMode == PrgInteropMode.BS4)
            {
                if (drawPhase == DrawPhase.BeforeDrawElement)
                {
                    // The element still draws, since false is returned, but its foreground is
                    // fully transparent.
                    drawParams.AppearanceData.ForegroundAlpha = Alpha.Transparent;
                    return false; // Not handled
                }
                else if (drawPhase == DrawPhase.AfterDrawElement)
                {
                    // Returning true for the after phase suppresses default after-draw handling.
                    return true; // Handled
                }
                return false;
            }
            return _Filter.DrawElement(drawPhase, ref drawParams);
        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            if (ZvitClientInterface.Client.Globals.InteropMode == PrgInteropMode.BS4)
                return DrawPhase.BeforeDrawElement | DrawPhase.AfterDrawElement;
            return _Filter.GetPhasesToFilter(ref drawParams);
        }
    }
}
