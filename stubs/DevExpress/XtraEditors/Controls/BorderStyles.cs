// Stands in for the DevExpress.XtraEditors.Controls enums the dialogs set.
namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple
    }

    public enum PictureSizeMode
    {
        Clip,
        Stretch,
        Zoom
    }
}
