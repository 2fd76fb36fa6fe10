// Stands in for Infragistics.Win.Misc.UltraLabel: a label painted through one element and its draw filter.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraLabel : UltraControlBase
    {
        public UltraLabel()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        public Appearance Appearance { get; set; } = new Appearance();

        /// <summary>Space between the border and the text, each side.</summary>
        public new Size Padding { get; set; }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size text = TextRenderer.MeasureText(Text, Font);
            return new Size(text.Width + 2 * Padding.Width, text.Height + 2 * Padding.Height);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            if (AutoSize)
                Size = GetPreferredSize(Size.Empty);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            new UIElement(this, ClientRectangle, this).Draw(e.Graphics, DrawFilter, Appearance, Text);
            base.OnPaint(e);
        }
    }
}
