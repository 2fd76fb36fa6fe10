/*
 * A label that paints its own flat background. The colour comes from its Appearance BackColor, or
 * from a fixed light grey (222, 221, 223) when that was never set.
 */
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;


namespace ZvitClientInterface
{
    // метка с индивидуально задаваемым цветом фона
    public class ZvitColorLabel : UltraLabel, IUIElementDrawFilter
    {
        private Color BkColor
        {
            get
            {
                if (!this.Appearance.HasPropertyBeenSet(AppearancePropFlags.BackColor)) { return Color.FromArgb(222, 221, 223); }

                return this.Appearance.BackColor;
            }
        }

        public ZvitColorLabel()
        {
            this.DrawFilter = this;

            this.Appearance.TextVAlign = VAlign.Middle;



        }

        /// <summary>
        /// In both filtered phases the whole client rectangle is filled and true is returned. The
        /// standard back-colour and border drawing are therefore skipped, and no border appears.
        /// </summary>
        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
      
                using (Brush brush = new SolidBrush(BkColor)) 
                {
                    drawParams.Graphics.FillRectangle(brush, this.ClientRectangle);
                }
          
            return true;
        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
         
            return DrawPhase.BeforeDrawBorders | DrawPhase.BeforeDrawBackColor;
        }
    }
}
