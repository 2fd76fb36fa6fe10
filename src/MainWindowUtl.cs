/*
 * Supports a main window whose header label also acts as a caption bar with close, maximize and
 * minimize buttons. HeaderClick checks a left click against three square zones at the label's
 * right end. HeaderLabelDrawFilter paints matching glyphs into the same zones after the label
 * draws. Maximize is emulated by resizing the form to the screen's working area, and the caller
 * keeps the previous bounds through ref parameters.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DMF.Common;
using DMF.Config;
using DMF.Report;
using Infragistics.Win.Misc;
using Common.UI;
using System.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using Infragistics.Shared;
using Labels = ZvitInterface.Properties.Labels;
using static ZvitClientInterface.Client.Globals;

namespace ZvitClientInterface
{
    public class MainWindowUtl
    {
        #region Форма
        public static void HeaderClick(Form f, MouseEventArgs e, UltraLabel lblHeaderButtons, ref Rectangle normalSize, ref bool maximized)
        {
            if (e.Button != MouseButtons.Left)
                return;


            // Each zone is a square as wide as the label is tall, counted from the right edge in
            // label coordinates. With width 300 and height 30, close covers x 270-299, maximize
            // 240-269 and minimize 210-239.
            Rectangle rect;
            Point mPoint = e.Location;
            //Close
            rect = new Rectangle(lblHeaderButtons.Width - lblHeaderButtons.Height, 0, lblHeaderButtons.Height, lblHeaderButtons.Height);
            if (rect.Contains(mPoint))
            {
                f.Close();
                return;
            }

            //Max
            rect = new Rectangle(lblHeaderButtons.Width - 2 * lblHeaderButtons.Height, 0, lblHeaderButtons.Height, lblHeaderButtons.Height);
            if (rect.Contains(mPoint))
            {
                // WindowState is forced to Normal so that the bounds set below, not the system
                // maximize state, decide the window size.
                f.WindowState = FormWindowState.Normal;
                if (maximized)
                {
                    f.Bounds = normalSize;
                    maximized = false;
                }
                else
                {
                    // The current bounds are saved before the form grows so that the next click
                    // can restore them. The caller must keep normalSize and maximized between
                    // calls.
                    normalSize = f.Bounds;
                    f.Bounds = Screen.FromControl(f).WorkingArea;
                    maximized = true;
                }
                return;
            }

            //Min
            rect = new Rectangle(lblHeaderButtons.Width - 3 * lblHeaderButtons.Height, 0, lblHeaderButtons.Height, lblHeaderButtons.Height);
            if (rect.Contains(mPoint))
            {
                f.WindowState = FormWindowState.Minimized;
                return;
            }
        }

        /// <summary>
        /// Places its squares the same way as HeaderClick, so changing one layout without the other
        /// misaligns the glyphs and the click targets.
        /// </summary>
        public class HeaderLabelDrawFilter : Infragistics.Win.IUIElementDrawFilter
        {
            public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams drawParams)
            {
                if (drawPhase == Infragistics.Win.DrawPhase.AfterDrawElement)
                {
                    //crossCloseBtn
                    using (Pen p = new Pen(Color.Gray, 3))
                    {
                        Rectangle rect = new Rectangle(drawParams.Element.Rect.Right - drawParams.Element.Rect.Height, 0, drawParams.Element.Rect.Height, drawParams.Element.Rect.Height);
                        // Shrinking each square by 6 pixels on every side keeps the glyph inside
                        // it; on a 30-pixel header each glyph spans 18 pixels.
                        rect.Inflate(-6, -6);
                        drawParams.Graphics.DrawLine(p, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Bottom));
                        drawParams.Graphics.DrawLine(p, new Point(rect.Right, rect.Top), new Point(rect.Left, rect.Bottom));
                    }

                    //maxBtn
                    Rectangle r = new Rectangle(drawParams.Element.Rect.Right - 2 * drawParams.Element.Rect.Height, 0, drawParams.Element.Rect.Height, drawParams.Element.Rect.Height);
                    r.Inflate(-6, -6);
                    // The extra line one pixel below the top edge makes the top of the maximize
                    // rectangle thicker.
                    drawParams.Graphics.DrawLine(Pens.Gray, new Point(r.Left, r.Top + 1), new Point(r.Right, r.Top + 1));
                    drawParams.Graphics.DrawRectangle(Pens.Gray, r);

                    //minBtn
                    r = new Rectangle(drawParams.Element.Rect.Right - 3 * drawParams.Element.Rect.Height, 0, drawParams.Element.Rect.Height, drawParams.Element.Rect.Height);
                    r.Inflate(-6, -6);
                    drawParams.Graphics.DrawLine(Pens.Gray, new Point(r.Left, r.Bottom), new Point(r.Right, r.Bottom));
                }
                return false;
            }

            public Infragistics.Win.DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams drawParams)
            {
                // Only the after-draw phase is requested, so the glyphs are painted over the
                // label's normal rendering.
                return Infragistics.Win.DrawPhase.AfterDrawElement;
            }
        }

        #endregion
    }

}
