// Stands in for DevExpress.Utils: appearance objects and the small enums and event types the dialogs use.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }

    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far
    }

    public enum VertAlignment
    {
        Default,
        Top,
        Center,
        Bottom
    }

    public enum WordWrap
    {
        Default,
        NoWrap,
        Wrap
    }

    /// <summary>Appearance of a control: font and back colour are the owner control's own.</summary>
    public class AppearanceObject
    {
        private readonly Control _owner;

        public AppearanceObject(Control owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Reads and writes the owner control's Font whatever Options.UseFont says; in DevExpress,
        /// assigning Font also sets UseFont to true.
        /// </summary>
        public Font Font
        {
            get { return _owner.Font; }
            set { _owner.Font = value; }
        }

        public Color BackColor
        {
            get { return _owner.BackColor; }
            set { _owner.BackColor = value; }
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public TextOptions TextOptions { get; } = new TextOptions();
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }

        /// <summary>Text drawing flags for these options.</summary>
        public TextFormatFlags GetFlags()
        {
            TextFormatFlags flags = TextFormatFlags.Default;
            if (HAlignment == HorzAlignment.Center) flags |= TextFormatFlags.HorizontalCenter;
            if (HAlignment == HorzAlignment.Far) flags |= TextFormatFlags.Right;
            if (VAlignment == VertAlignment.Center) flags |= TextFormatFlags.VerticalCenter;
            if (VAlignment == VertAlignment.Bottom) flags |= TextFormatFlags.Bottom;
            if (WordWrap == WordWrap.Wrap) flags |= TextFormatFlags.WordBreak;
            return flags;
        }
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public string Link { get; set; }
    }

    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);
}

namespace DevExpress.Utils.Svg
{
    /// <summary>An SVG picture (PictureEdit.SvgImage); nothing here renders SVG.</summary>
    public class SvgImage
    {
    }
}
