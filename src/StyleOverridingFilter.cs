/*
 * A draw filter for Infragistics list views that runs before each element is drawn.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinListView;

namespace ZvitClientInterface
{
    public class StyleOverridingFilter
    {
        public class ListViewDrawFilter : IUIElementDrawFilter
        {
            public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
            {
                return DrawPhase.BeforeDrawElement;
            }

            public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
            {
                // For elements tied to a list view item, the fore colour used for drawing is
                // replaced by the item's own appearance fore colour.
                if (drawParams.Element.SelectableItem is UltraListViewItem item)
                {
                    drawParams.AppearanceData.ForeColor = item.Appearance.ForeColor;
                }

                // Returning false lets default drawing go ahead with the changed colour.
                return false;
            }
        }
    }
}
