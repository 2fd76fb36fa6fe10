// Stands in for DevExpress.XtraEditors.XtraForm: a plain WinForms form with DevExpress appearance and icon options.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Unlike DevExpress, whose XtraForm paints a skinned title bar and borders, this form keeps
    /// the standard WinForms frame.
    /// </summary>
    public class XtraForm : Form
    {
        public XtraForm()
        {
            Appearance = new AppearanceObject(this);
            IconOptions = new FormIconOptions(this);
        }

        public AppearanceObject Appearance { get; }

        public FormIconOptions IconOptions { get; }
    }

    public class FormIconOptions
    {
        private readonly Form _form;

        public FormIconOptions(Form form)
        {
            _form = form;
        }

        public Icon Icon
        {
            get { return _form.Icon; }
            set { _form.Icon = value; }
        }
    }
}
