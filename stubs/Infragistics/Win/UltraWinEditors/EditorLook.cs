// Stands in for the Infragistics editors' drawing: the back colour an editor shows after its draw filter.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    internal static class EditorLook
    {
        /// <summary>
        /// The appearance's back colour (window colour when unset), offered to the draw filter's
        /// back-colour phases the way a painted editor element would offer it.
        /// </summary>
        internal static Color BackColor(Control editor, IUIElementDrawFilter filter, AppearanceBase appearance)
        {
            UIElementDrawParams p = new UIElementDrawParams();
            p.Element = new UIElement(editor, editor.ClientRectangle, editor);
            p.AppearanceData.BackColor = appearance.BackColor.IsEmpty ? SystemColors.Window : appearance.BackColor;
            if (filter != null)
            {
                DrawPhase phases = filter.GetPhasesToFilter(ref p);
                foreach (DrawPhase phase in new[] { DrawPhase.BeforeDrawBackColor, DrawPhase.BeforeDrawImageBackground })
                {
                    if ((phases & phase) == 0)
                        continue;
                    p.DrawPhase = phase;
                    filter.DrawElement(phase, ref p);
                }
            }
            return p.AppearanceData.BackColor;
        }
    }
}
