// Stand-in for Infragistics.Win value lists (data value / display text pairs used by grid columns and option sets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public interface IValueList
    {
        string GetText(object dataValue);
    }

    public class ValueListItem
    {
        public ValueListItem()
        {
        }

        internal ValueListItem(object dataValue, string displayText)
        {
            DataValue = dataValue;
            DisplayText = displayText;
        }

        public object DataValue { get; set; }
        public string DisplayText { get; set; }
        public Appearance Appearance { get; } = new Appearance();
        public object Tag { get; set; }

        public override string ToString()
        {
            return DisplayText ?? Convert.ToString(DataValue);
        }
    }

    public class ValueListItemsCollection : IEnumerable<ValueListItem>
    {
        private readonly List<ValueListItem> _Items = new List<ValueListItem>();

        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem(dataValue, displayText);
            _Items.Add(item);
            return item;
        }

        public void Clear()
        {
            _Items.Clear();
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

    public class DrawValueListItemEventArgs : EventArgs
    {
        internal DrawValueListItemEventArgs(ValueListItem item, DrawItemEventArgs e)
        {
            ValueListItem = item;
            DrawItemEventArgs = e;
        }

        public ValueListItem ValueListItem { get; }
        public DrawItemEventArgs DrawItemEventArgs { get; }
    }

    public delegate void DrawValueListItemEventHandler(object sender, DrawValueListItemEventArgs e);

    public class ValueList : IValueList
    {
        internal ValueList()
        {
        }

        internal ValueList(string key)
        {
            Key = key;
        }

        internal string Key { get; }
        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();
        /// <summary>
        /// Only stored: nothing here reads it, while in Infragistics it chooses whether cells show
        /// the text, the picture or the data value.
        /// </summary>
        public ValueListDisplayStyle DisplayStyle { get; set; }

        public event DrawValueListItemEventHandler DrawValueListItem;

        /// <summary>Raises DrawValueListItem for an item drawn in a drop-down.</summary>
        internal void OnDrawValueListItem(ValueListItem item, DrawItemEventArgs e)
        {
            DrawValueListItem?.Invoke(this, new DrawValueListItemEventArgs(item, e));
        }

        public string GetText(object dataValue)
        {
            foreach (ValueListItem item in ValueListItems)
                if (Equals(item.DataValue, dataValue) || (item.DataValue != null && dataValue != null
                    && !(dataValue is DBNull) && Convert.ToString(item.DataValue) == Convert.ToString(dataValue)))
                    return item.DisplayText;
            return null;
        }
    }

    public class ValueListsCollection : IEnumerable<ValueList>
    {
        private readonly List<ValueList> _Lists = new List<ValueList>();

        public ValueList this[int index] { get { return _Lists[index]; } }

        public ValueList Add(string key)
        {
            ValueList vl = new ValueList(key);
            _Lists.Add(vl);
            return vl;
        }

        public int IndexOf(string key)
        {
            return _Lists.FindIndex(l => string.Equals(l.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<ValueList> GetEnumerator()
        {
            return _Lists.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Lists.GetEnumerator();
        }
    }
}
