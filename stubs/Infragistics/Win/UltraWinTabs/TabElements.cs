// Stands in for Infragistics.Win.UltraWinTabs: the tab item contract and the elements a tab strip is drawn with.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabs
{
    public interface ITabItem
    {
    }

    /// <summary>The element of one tab's button in the strip; its context is the tab.</summary>
    public class TabItemButtonUIElement : UIElement
    {
        internal TabItemButtonUIElement(Control control, Rectangle rect, ITabItem tab)
            : base(control, rect, tab)
        {
        }
    }

    /// <summary>The close button inside a tab's button.</summary>
    public class TabCloseButtonUIElement : UIElement
    {
        internal TabCloseButtonUIElement(Control control, Rectangle rect, ITabItem tab)
            : base(control, rect, tab)
        {
        }
    }
}
