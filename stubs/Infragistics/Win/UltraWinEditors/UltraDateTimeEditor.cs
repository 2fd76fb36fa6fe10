// Stands in for Infragistics.Win.UltraWinEditors.UltraDateTimeEditor and its editor buttons: a WinForms DateTimePicker whose Value may be DBNull.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraDateTimeEditor : DateTimePicker
    {
        private bool _IsNull;

        public UltraDateTimeEditor()
        {
            ButtonsRight = new EditorButtonsCollection(this);
        }

        public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }

        public EditorButtonsCollection ButtonsRight { get; }

        /// <summary>The date, or DBNull when empty (then nothing is shown); ValueChanged also fires on emptying and refilling.</summary>
        public new object Value
        {
            get { return _IsNull ? (object)DBNull.Value : base.Value; }
            set
            {
                bool wasNull = _IsNull;
                _IsNull = value == null || value is DBNull;
                CustomFormat = " ";
                Format = _IsNull ? DateTimePickerFormat.Custom : DateTimePickerFormat.Short;
                if (!_IsNull && base.Value != Convert.ToDateTime(value))
                    base.Value = Convert.ToDateTime(value);
                else if (_IsNull != wasNull)
                    OnValueChanged(EventArgs.Empty);
            }
        }
    }

    public class EditorButton
    {
        public EditorButton()
        {
        }

        public EditorButton(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
        public Appearance Appearance { get; } = new Appearance();

        public event EditorButtonEventHandler Click;

        internal void PerformClick()
        {
            Click?.Invoke(this, new EditorButtonEventArgs(this, null));
        }
    }

    public class EditorButtonEventArgs : EventArgs
    {
        public EditorButtonEventArgs(EditorButton button, object context)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);

    /// <summary>Buttons shown at the editor's right edge, each a small child button control.</summary>
    public class EditorButtonsCollection
    {
        private readonly List<EditorButton> _Buttons = new List<EditorButton>();
        private readonly Control _Owner;

        internal EditorButtonsCollection(Control owner)
        {
            _Owner = owner;
        }

        public event EditorButtonEventHandler ItemAdding;
        public event EditorButtonEventHandler ItemAdded;

        public int Count { get { return _Buttons.Count; } }
        public EditorButton this[int index] { get { return _Buttons[index]; } }

        public bool Exists(string key)
        {
            return _Buttons.Exists(b => b.Key == key);
        }

        public void Add(EditorButton button)
        {
            ItemAdding?.Invoke(this, new EditorButtonEventArgs(button, null));
            _Buttons.Add(button);
            Button b = new Button { Dock = DockStyle.Right, Width = 20, Image = button.Appearance.Image as Image, Tag = button };
            b.Click += (s, e) => button.PerformClick();
            _Owner.Controls.Add(b);
            ItemAdded?.Invoke(this, new EditorButtonEventArgs(button, null));
        }

        public void RemoveAt(int index)
        {
            EditorButton button = _Buttons[index];
            _Buttons.RemoveAt(index);
            foreach (Control c in _Owner.Controls)
                if (c.Tag == button)
                {
                    _Owner.Controls.Remove(c);
                    break;
                }
        }
    }
}
