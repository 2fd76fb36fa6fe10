// Stands in for DevExpress.XtraEditors.PictureEdit: a WinForms PictureBox with the DevExpress properties the dialogs set.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class PictureEdit : PictureBox
    {
        private BorderStyles _borderStyle;

        public PictureEdit()
        {
            Properties = new RepositoryItemPictureEdit(this);
        }

        public RepositoryItemPictureEdit Properties { get; }

        /// <summary>
        /// Only stored and never drawn, whereas a DevExpress PictureEdit displays the assigned SVG
        /// image.
        /// </summary>
        public SvgImage SvgImage { get; set; }

        public Size SvgImageSize { get; set; }

        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }
    }
}
