// Stands in for DevExpress.XtraEditors.SimpleButton: a WinForms Button with DevExpress appearance settings.
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }

        /// <summary>False keeps the button from taking the focus.</summary>
        public bool AllowFocus
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        public bool AutoWidthInLayoutControl { get; set; }

        public DefaultBoolean ShowFocusRectangle { get; set; }
    }
}
