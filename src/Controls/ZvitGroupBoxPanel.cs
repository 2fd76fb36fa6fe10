/*
 * A WinForms panel that can take keyboard focus and paints a rounded frame with a soft shadow
 * inside its padding. OnPaint passes four near-white colors to DrawRoundedShadowRect, which draws
 * one rounded outline per color, each built by CreateRoundedRect. Both helpers are public and
 * static, so any Graphics can use them.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DMF.Config;

namespace ZvitClientInterface.Controls
{
	public class ZvitGroupBoxPanel : Panel
	{
		#region members

		public const int MARGIN = 12;
		public const int SHADOW_WIDTH = 4;
		public const int BORDER_RADIUS = 4;

		#endregion

		#region constructor

		public ZvitGroupBoxPanel() : base()
		{
			// Double buffering avoids flicker from the repeated outline drawing, and the
			// Selectable style together with TabStop lets the panel receive focus.
			DoubleBuffered = true;
			SetStyle(ControlStyles.Selectable, true);
			this.TabStop = true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.Focus();
			base.OnMouseDown(e);
		}
		protected override bool IsInputKey(Keys keyData)
		{
			// Up and Down are reported as input keys, so they reach the panel's key events instead
			// of being used for focus navigation.
			if (keyData == Keys.Up || keyData == Keys.Down)
				return true;
			return base.IsInputKey(keyData);
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			// Only newly exposed areas are painted by default, so the whole frame is invalidated
			// and repainted at once to match the new bounds.
			Invalidate();
			Update();
			base.OnSizeChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			// rounded rectangle
			DrawRoundedShadowRect(this.Padding.Left, this.Padding.Top, this.Bounds.Width - this.Padding.Left - this.Padding.Right, this.Bounds.Height - this.Padding.Top - this.Padding.Bottom, BORDER_RADIUS, new Color[] {
			Color.FromArgb(253, 253, 253),
			Color.FromArgb(250, 250, 250),
			Color.FromArgb(243, 243, 243),
			Color.FromArgb(235, 235, 235)}, null, e.Graphics);

		}


		#endregion

		#region public method

		public static GraphicsPath CreateRoundedRect(int x, int y, int width, int height, int borderRadius)
		{
			// Each corner arc sits in a square with side twice the radius, placed in each corner
			// of the rectangle in turn.
			int diameter = borderRadius * 2;
			Size size = new Size(diameter, diameter);

			Rectangle arcRec = new Rectangle(new Point(x, y), size);
			GraphicsPath path = new GraphicsPath();

			// upper left
			path.AddArc(arcRec, 180, 90);

			// upper right
			arcRec.X = x + width - diameter;
			path.AddArc(arcRec, 270, 90);

			// lower right
			arcRec.Y = y + height - diameter;
			path.AddArc(arcRec, 0, 90);

			// lower left
			arcRec.X = x;
			path.AddArc(arcRec, 90, 90);

			path.CloseFigure();

			return path;
		}

		public static void DrawRoundedShadowRect(int x, int y, int width, int height, int borderRadius, Color[] shadows, Color? fillColor, Graphics gr)
		{
			int levels = shadows.Length;
			// Each shadow level is inset one pixel on every side: with width 100 and four colors,
			// the outlines are 100, 98, 96 and 94 wide.
			for (int i = 0; i < levels; i++)
			{
				using (Pen borderPen = new Pen(shadows[i]))
				using (GraphicsPath path = CreateRoundedRect(x + i, y + i, width - i * 2, height - i * 2, borderRadius))
					gr.DrawPath(borderPen, path);
			}
			// OnPaint passes null here, so the panel draws outlines only; a fill starts inside the
			// last outline.
			if (fillColor != null)
			{
				using (var path = CreateRoundedRect(x + levels, y + levels, width - levels * 2, height - levels * 2, borderRadius))
				using (Brush brush = new SolidBrush(fillColor.Value))
					gr.FillPath(brush, path);
			}
		}

		#endregion
	}
}
