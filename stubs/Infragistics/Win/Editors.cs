// Stand-in for Infragistics.Win embeddable editors and editor data filters.
using System;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum ConversionDirection
    {
        EditorToDisplay,
        DisplayToEditor,
        EditorToOwner,
        OwnerToEditor
    }

    public class EditorDataFilterConvertArgs
    {
        internal EditorDataFilterConvertArgs(ConversionDirection direction, object value)
        {
            Direction = direction;
            Value = value;
        }

        public ConversionDirection Direction { get; }
        public object Value { get; }
        public bool Handled { get; set; }
    }

    public interface IEditorDataFilter
    {
        object Convert(EditorDataFilterConvertArgs conversionArgs);
    }

    /// <summary>
    /// The editor of a grid column. While a cell is edited the owner shows a TextBox (or a ComboBox
    /// for value-list columns) over it; the editor answers from that control.
    /// </summary>
    public class EmbeddableEditorBase
    {
        internal Func<Control> EditControl;

        internal EmbeddableEditorBase(Func<Control> editControl, bool dropDown)
        {
            EditControl = editControl;
            SupportsDropDown = dropDown;
        }

        public bool SupportsSelectableText { get { return true; } }
        public bool SupportsDropDown { get; }
        public bool IsInEditMode { get { return EditControl() != null; } }

        public bool IsDroppedDown
        {
            get { return EditControl() is ComboBox cb && cb.DroppedDown; }
        }

        public bool DropDown()
        {
            if (!(EditControl() is ComboBox cb))
                return false;
            cb.DroppedDown = true;
            return true;
        }

        public int SelectionStart { get { return Text(c => c.SelectionStart, c => c.SelectionStart); } }
        public int SelectionLength { get { return Text(c => c.SelectionLength, c => c.SelectionLength); } }
        public int TextLength { get { return Text(c => c.TextLength, c => c.Text.Length); } }

        private int Text(Func<TextBox, int> tb, Func<ComboBox, int> cb)
        {
            Control c = EditControl();
            return c is TextBox t ? tb(t) : c is ComboBox b ? cb(b) : 0;
        }
    }

    public class DateTimeEditor : EmbeddableEditorBase
    {
        internal DateTimeEditor(Func<Control> editControl)
            : base(editControl, true)
        {
        }
    }
}
