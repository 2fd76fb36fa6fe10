// Stand-in for Infragistics.Win.AppearanceBase / Appearance / FontData: a bag of look settings.
using System;
using System.Drawing;

namespace Infragistics.Win
{
    public class FontData
    {
        public DefaultableBoolean Bold { get; set; }

        public string BoldAsString
        {
            get { return Bold.ToString(); }
            set { Bold = (DefaultableBoolean)Enum.Parse(typeof(DefaultableBoolean), value); }
        }

        public float SizeInPoints { get; set; }
    }

    public abstract class AppearanceBase
    {
        private Color _BackColor = Color.Empty;

        public Color BackColor
        {
            get { return _BackColor; }
            set { _BackColor = value; }
        }

        public Color BackColor2 { get; set; }
        public Alpha BackColorAlpha { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public HAlign TextHAlign { get; set; }
        public VAlign TextVAlign { get; set; }
        public HAlign ImageHAlign { get; set; }
        public object Image { get; set; }
        public Image ImageBackground { get; set; }
        public Image ImageBackgroundDisabled { get; set; }
        public ImageBackgroundStyle ImageBackgroundStyle { get; set; }
        public FontData FontData { get; } = new FontData();

        public string TextHAlignAsString
        {
            get { return TextHAlign.ToString(); }
            set { TextHAlign = (HAlign)Enum.Parse(typeof(HAlign), value); }
        }

        public string TextVAlignAsString
        {
            get { return TextVAlign.ToString(); }
            set { TextVAlign = (VAlign)Enum.Parse(typeof(VAlign), value); }
        }

        public bool HasPropertyBeenSet(AppearancePropFlags flags)
        {
            return (flags & AppearancePropFlags.BackColor) != 0 && !_BackColor.IsEmpty;
        }
    }

    public class Appearance : AppearanceBase
    {
    }
}
