/*
 * A DevExpress panel with fixed 6-pixel padding and no border. Before normal painting it fills its
 * client area with its back colour, using ZvitColors.BaseGray when that colour is White.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ZvitClientInterface
{
    public class ZvitColorPanel : PanelControl
    {
        protected static Padding Pad = new Padding(6, 6, 6, 6);
   
        /// <summary>
        /// The setter discards the value, so Padding always reads back the shared static Pad.
        /// </summary>
        public new Padding Padding
        {
            get
            {
               return Pad;
            }

            set
            {
                             
            }
        }
 
        private Color BkColor
        {
            get
            {
                if (this.BackColor == Color.White)  { return ZvitColors.BaseGray; }
                
                return this.BackColor;
            }  
        }

        public ZvitColorPanel()
        {
            base.Padding = Pad;
            base.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
          using (Brush brush = new SolidBrush(BkColor))
            {
                e.Graphics.FillRectangle(brush, this.ClientRectangle);
            }

            base.OnPaint(e);
        }

    }
}
