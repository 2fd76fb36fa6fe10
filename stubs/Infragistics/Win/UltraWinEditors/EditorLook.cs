// Stands in for the Infragistics editors' drawing: the back colour an editor shows after its draw filter.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    internal static class EditorLook
    {
        /// <summary>
        /// The appearance's back colour (window colour when unset), offered to the draw filter's
        /// BeforeDrawBackColor phase the way a painted editor element offers it before painting it;
        /// later phases come after the colour is painted.
        /// </summary>
        internal static Color BackColor(Control editor, IUIElementDrawFilter filter, AppearanceBase appearance)
        {
            UIElementDrawParams p = new UIElementDrawParams();
            p.Element = new UIElement(editor, editor.ClientRectangle, editor);
            p.AppearanceData.BackColor = appearance.BackColor.IsEmpty ? SystemColors.Window : appearance.BackColor;
            if (filter != null && (filter.GetPhasesToFilter(ref p) & DrawPhase.BeforeDrawBackColor) != 0)
            {
                p.DrawPhase = DrawPhase.BeforeDrawBackColor;
                filter.DrawElement(DrawPhase.BeforeDrawBackColor, ref p);
            }
            return p.AppearanceData.BackColor;
        }
    }
}
