// Stands in for Infragistics.Win.UltraWinEditors.UltraOptionSet: a panel of radio buttons over value list items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraOptionSet : Panel, ISupportInitialize
    {
        private int _CheckedIndex = -1;

        public UltraOptionSet()
        {
            Items = new OptionSetItemsCollection(Rebuild);
        }

        public OptionSetItemsCollection Items { get; }
        /// <summary>
        /// Appearance, ItemAppearance, BorderStyle and UseFlatMode are only stored in this stub and
        /// are never used for drawing, whereas Infragistics paints the control with them.
        /// </summary>
        public Appearance Appearance { get; set; } = new Appearance();
        public Appearance ItemAppearance { get; set; } = new Appearance();
        public new UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean UseFlatMode { get; set; }
        public Point ItemOrigin { get; set; }
        public int ItemSpacingVertical { get; set; }

        public event EventHandler ValueChanged;

        /// <summary>Index of the checked item, -1 for none; may be set before the items are added.</summary>
        public int CheckedIndex
        {
            get { return _CheckedIndex; }
            set
            {
                if (_CheckedIndex == value)
                    return;
                _CheckedIndex = value;
                for (int i = 0; i < Controls.Count; i++)
                    ((RadioButton)Controls[i]).Checked = i == value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ValueListItem CheckedItem
        {
            get { return _CheckedIndex >= 0 && _CheckedIndex < Items.Count ? Items[_CheckedIndex] : null; }
            set { CheckedIndex = Items.IndexOf(value); }
        }

        /// <summary>The checked item's text; setting it checks the item with that text.</summary>
        public override string Text
        {
            get { return CheckedItem?.DisplayText ?? string.Empty; }
            set
            {
                for (int i = 0; i < Items.Count; i++)
                    if (Items[i].DisplayText == value)
                        CheckedIndex = i;
            }
        }

        private void Rebuild()
        {
            Controls.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                int index = i;
                RadioButton rb = new RadioButton { Text = Items[i].DisplayText, AutoSize = true, Checked = i == _CheckedIndex };
                rb.CheckedChanged += (s, e) => { if (rb.Checked) CheckedIndex = index; };
                Controls.Add(rb);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int top = ItemOrigin.Y;
            foreach (Control rb in Controls)
            {
                rb.Location = new Point(ItemOrigin.X, top);
                top += rb.Height + ItemSpacingVertical;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// Items can only be added in this stub, while the Infragistics items collection also has Clear
    /// and Remove.
    /// </summary>
    public class OptionSetItemsCollection : IEnumerable<ValueListItem>
    {
        private readonly List<ValueListItem> _Items = new List<ValueListItem>();
        private readonly Action _Changed;

        internal OptionSetItemsCollection(Action changed)
        {
            _Changed = changed;
        }

        public int Count { get { return _Items.Count; } }
        public ValueListItem this[int index] { get { return _Items[index]; } }

        public int IndexOf(ValueListItem item)
        {
            return _Items.IndexOf(item);
        }

        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem(dataValue, displayText);
            _Items.Add(item);
            _Changed();
            return item;
        }

        public void AddRange(ValueListItem[] items)
        {
            _Items.AddRange(items);
            _Changed();
        }

        public IEnumerator<ValueListItem> GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
    }
}
