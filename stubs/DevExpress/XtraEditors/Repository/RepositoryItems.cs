// Stands in for DevExpress.XtraEditors.Repository: the Properties objects of PictureEdit and CheckEdit, written through to the control.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPictureEdit
    {
        private readonly PictureBox _owner;

        public RepositoryItemPictureEdit(PictureBox owner)
        {
            _owner = owner;
        }

        public PictureSizeMode SizeMode
        {
            // Squeeze, Clip and the one-axis stretch modes all become Normal here, whereas
            // DevExpress sizes the picture separately for each.
            set { _owner.SizeMode = value == PictureSizeMode.Zoom ? PictureBoxSizeMode.Zoom : value == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage : PictureBoxSizeMode.Normal; }
        }

        /// <summary>
        /// Kept only; the PictureBox ignores it, whereas DevExpress aligns the picture by it.
        /// </summary>
        public ContentAlignment PictureAlignment { get; set; }

        public Padding Padding
        {
            get { return _owner.Padding; }
            set { _owner.Padding = value; }
        }
    }

    public class RepositoryItemCheckEdit : ISupportInitialize
    {
        private readonly CheckBox _owner;

        public RepositoryItemCheckEdit(CheckBox owner)
        {
            _owner = owner;
            Appearance = new AppearanceObject(owner);
        }

        public string Caption
        {
            get { return _owner.Text; }
            set { _owner.Text = value; }
        }

        public bool AutoWidth
        {
            get { return _owner.AutoSize; }
            set { _owner.AutoSize = value; }
        }

        public bool AllowFocused { get; set; }

        public AppearanceObject Appearance { get; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
