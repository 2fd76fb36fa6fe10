// Stands in for Infragistics.Win.Misc.UltraButton: a WinForms Button that shows its appearance images.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraButton : Button
    {
        public Appearance Appearance { get; set; } = new Appearance();
        public Appearance HotTrackAppearance { get; set; } = new Appearance();
        public Appearance PressedAppearance { get; set; } = new Appearance();
        public Size ImageSize { get; set; } = new Size(16, 16);
        public UIElementButtonStyle ButtonStyle { get; set; }
        public bool ShowFocusRect { get; set; }
        public bool ShowOutline { get; set; }
        public bool UseAppStyling { get; set; }
        public DefaultableBoolean UseFlatMode { get; set; }
        public DefaultableBoolean UseHotTracking { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The appearance may change after it is assigned, so its images are taken at paint time.
            if (Image != Appearance.Image as Image)
                Image = Appearance.Image as Image;
            if (BackgroundImage != Appearance.ImageBackground)
            {
                BackgroundImage = Appearance.ImageBackground;
                BackgroundImageLayout = ImageLayout.Stretch;
            }
            base.OnPaint(e);
        }
    }
}
