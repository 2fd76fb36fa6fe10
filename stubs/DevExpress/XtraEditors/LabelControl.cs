// Stands in for DevExpress.XtraEditors.LabelControl: a WinForms Label that honours the text options and <href=...> links.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode
    {
        Default,
        None,
        Horizontal,
        Vertical
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }

        public LabelAutoSizeMode AutoSizeMode { get; set; }

        /// <summary>True: tags are hidden and a click opens the first &lt;href=...&gt; link.</summary>
        public bool AllowHtmlString { get; set; }

        public event HyperlinkClickEventHandler HyperlinkClick;

        private string ShownText { get { return AllowHtmlString ? Regex.Replace(Text, "<[^>]*>", "") : Text; } }

        /// <summary>With AutoSizeMode.Vertical the height is the text's, wrapped at the width, plus the padding (also when docked).</summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (AutoSizeMode == LabelAutoSizeMode.Vertical)
                height = TextRenderer.MeasureText(ShownText, Font, new Size(width - Padding.Horizontal, 0), TextFormatFlags.WordBreak).Height + Padding.Vertical;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = Appearance.TextOptions.GetFlags();
            if (AutoSizeMode == LabelAutoSizeMode.Vertical)
                flags |= TextFormatFlags.WordBreak;
            Rectangle r = ClientRectangle;
            r = new Rectangle(r.X + Padding.Left, r.Y + Padding.Top, r.Width - Padding.Horizontal, r.Height - Padding.Vertical);
            TextRenderer.DrawText(e.Graphics, ShownText, Font, r, ForeColor, flags);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Match link = Regex.Match(Text, "<href=([^>]*)>", RegexOptions.IgnoreCase);
            if (AllowHtmlString && link.Success)
                HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs { Link = link.Groups[1].Value.Trim('"', '\'') });
        }
    }
}
