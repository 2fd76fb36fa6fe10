// Stands in for Infragistics.Win.UltraWinEditors.UltraCheckEditor: a WinForms CheckBox with an Infragistics appearance.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraCheckEditor : CheckBox, ISupportInitialize
    {
        public new AppearanceBase Appearance { get; set; } = new Appearance();

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // The appearance's font settings apply to the box's own font.
            FontData fd = Appearance.FontData;
            if (fd.Bold == DefaultableBoolean.True || fd.SizeInPoints > 0)
                Font = new Font(Font.FontFamily, fd.SizeInPoints > 0 ? fd.SizeInPoints : Font.SizeInPoints,
                    fd.Bold == DefaultableBoolean.True ? FontStyle.Bold : Font.Style);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
