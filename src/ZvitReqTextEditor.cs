/*
 * A text editor that acts as its own draw filter and sets the background of the elements it draws
 * to Cornsilk, leaving the rest of the drawing to the default path.
 */
using System.Drawing;
using Infragistics.Win;

// текстовый едитор с подсвеченным фоном
namespace ZvitClientInterface
{
    public class ZvitReqTextEditor : Infragistics.Win.UltraWinEditors.UltraTextEditor, Infragistics.Win.IUIElementDrawFilter
    {
        #region Constructors
        public ZvitReqTextEditor()
        {
            this.DrawFilter = this;
        }
        #endregion
        #region Methods
        protected override void Dispose(bool disposing)
        {
            // The editor removes itself as draw filter before base disposal runs.
            this.DrawFilter = null;

            base.Dispose(disposing);
        }

        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            drawParams.AppearanceData.BackColor = Color.Cornsilk;

            // Returning true prevents drawing of the element.
            return false;
        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            // Only the back-colour phase is filtered, so borders and text are drawn as usual.
            return DrawPhase.BeforeDrawBackColor;
        }
        #endregion
    }
}
