// Stands in for Infragistics.Win.UltraWinListView: a painted list of keyed items with an active item and a selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinListView
{
    /// <summary>
    /// Paints each item as one full-width row, Font.Height plus four pixels tall, in collection
    /// order: the active item uses ActiveAppearance when one was created, selected items get system
    /// highlight colors, and other items use their own appearance. A click maps its Y to a row
    /// index and makes that item the only selection and the active item. Adding items or changing
    /// the selection or active item repaints the control.
    /// </summary>
    public enum SelectionType
    {
        Default,
        None,
        Single,
        Extended
    }

    public enum UltraListViewStyle
    {
        List,
        Details,
        Icons
    }

    /// <summary>Header element of a list view's columns (the stand-in list view draws no column headers).</summary>
    public class UltraListViewColumnHeaderUIElement : UIElement
    {
        internal UltraListViewColumnHeaderUIElement(Control control, Rectangle rect, object context)
            : base(control, rect, context)
        {
        }
    }

    public class UltraListViewItemSettings
    {
        private Appearance _ActiveAppearance;

        public DefaultableBoolean AllowEdit { get; set; }
        public bool HideSelection { get; set; }
        public SelectionType SelectionType { get; set; }

        public bool HasActiveAppearance
        {
            get { return _ActiveAppearance != null; }
        }

        public Appearance ActiveAppearance
        {
            get { return _ActiveAppearance ?? (_ActiveAppearance = new Appearance()); }
        }
    }

    public class UltraListViewListSettings
    {
        public Size ImageSize { get; set; }
        public bool MultiColumn { get; set; }
    }

    public class UltraListView : UltraControlBase, ISupportInitialize
    {
        private UltraListViewItem _ActiveItem;

        public UltraListView()
        {
            Items = new UltraListViewItemsCollection(this);
            SelectedItems = new UltraListViewSelectedItemsCollection(this);
            BackColor = SystemColors.Window;
        }

        public UltraListViewItemsCollection Items { get; }
        public UltraListViewSelectedItemsCollection SelectedItems { get; }
        public UltraListViewItemSettings ItemSettings { get; } = new UltraListViewItemSettings();
        public UltraListViewListSettings ViewSettingsList { get; } = new UltraListViewListSettings();
        public UltraListViewStyle View { get; set; }

        public UltraListViewItem ActiveItem
        {
            get { return _ActiveItem; }
            internal set
            {
                _ActiveItem = value;
                Invalidate();
            }
        }

        private int RowHeight
        {
            get { return Font.Height + 4; }
        }

        /// <summary>Items one row each, drawn through the draw filter with their own appearance.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Rows ignore View and ViewSettingsList, unlike the Infragistics control, whose List,
            // Details and Icons styles lay items out differently.
            for (int i = 0; i < Items.Count; i++)
            {
                UltraListViewItem item = Items[i];
                Appearance app = item.Appearance;
                if (item.IsActive && ItemSettings.HasActiveAppearance)
                    app = ItemSettings.ActiveAppearance;
                else if (item.IsSelected)
                    app = new Appearance { BackColor = SystemColors.Highlight, ForeColor = SystemColors.HighlightText };
                new UIElement(this, new Rectangle(0, i * RowHeight, Width, RowHeight), item).Draw(e.Graphics, DrawFilter, app, item.Text);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            // SelectionType is ignored here: a click always selects just one item, whereas the
            // Infragistics control honours None, Single and Extended.
            int index = e.Y / RowHeight;
            if (index >= Items.Count)
                return;
            SelectedItems.Clear();
            SelectedItems.Add(Items[index]);
            Items[index].Activate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class UltraListViewItem : ISelectableItem
    {
        private readonly UltraListView _ListView;

        internal UltraListViewItem(UltraListView listView, string key, string text)
        {
            _ListView = listView;
            Key = key;
            Text = text;
        }

        public string Key { get; }
        public string Text { get; set; }
        public Appearance Appearance { get; } = new Appearance();
        public bool IsActive { get { return _ListView.ActiveItem == this; } }
        public bool IsSelected { get { return _ListView.SelectedItems.Contains(this); } }

        public void Activate()
        {
            _ListView.ActiveItem = this;
        }
    }

    public class UltraListViewItemsCollection : IEnumerable<UltraListViewItem>
    {
        private readonly List<UltraListViewItem> _Items = new List<UltraListViewItem>();
        private readonly UltraListView _ListView;

        internal UltraListViewItemsCollection(UltraListView listView)
        {
            _ListView = listView;
        }

        public int Count { get { return _Items.Count; } }
        public UltraListViewItem this[int index] { get { return _Items[index]; } }

        public UltraListViewItem Add(string key, string text)
        {
            UltraListViewItem item = new UltraListViewItem(_ListView, key, text);
            _Items.Add(item);
            _ListView.Invalidate();
            return item;
        }

        public IEnumerator<UltraListViewItem> GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
    }

    public class UltraListViewSelectedItemsCollection
    {
        private readonly List<UltraListViewItem> _Items = new List<UltraListViewItem>();
        private readonly UltraListView _ListView;

        internal UltraListViewSelectedItemsCollection(UltraListView listView)
        {
            _ListView = listView;
        }

        public int Count { get { return _Items.Count; } }
        public UltraListViewItem this[int index] { get { return _Items[index]; } }

        internal bool Contains(UltraListViewItem item)
        {
            return _Items.Contains(item);
        }

        public void Add(UltraListViewItem item)
        {
            if (!_Items.Contains(item))
                _Items.Add(item);
            _ListView.Invalidate();
        }

        public void AddRange(UltraListViewItem[] items)
        {
            foreach (UltraListViewItem item in items)
                Add(item);
        }

        public void Clear()
        {
            _Items.Clear();
            _ListView.Invalidate();
        }
    }
}
