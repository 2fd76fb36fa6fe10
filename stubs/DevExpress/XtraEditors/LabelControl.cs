// Stands in for DevExpress.XtraEditors.LabelControl: a WinForms Label that honours the text options and <href=...> links.
using System;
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

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = Appearance.TextOptions.GetFlags();
            if (AutoSizeMode == LabelAutoSizeMode.Vertical)
                flags |= TextFormatFlags.WordBreak;
            string text = AllowHtmlString ? Regex.Replace(Text, "<[^>]*>", "") : Text;
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, flags);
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
