// Stands in for Infragistics.Win.UltraWinTabControl: a painted strip of keyed tabs, one selected.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinTabControl
{
    public class UltraTab : ITabItem
    {
        private readonly UltraTabControl _Control;

        internal UltraTab(UltraTabControl control, string key, string text)
        {
            _Control = control;
            Key = key;
            Text = text;
        }

        public string Key { get; }
        public string Text { get; set; }
        public DefaultableBoolean AllowClosing { get; set; }
        public bool Active { get { return _Control.ActiveTab == this; } }
    }

    public class UltraTabControl : UltraControlBase
    {
        private const int CloseSize = 14;
        private UltraTab _SelectedTab;
        private readonly List<KeyValuePair<Rectangle, UltraTab>> _TabRects = new List<KeyValuePair<Rectangle, UltraTab>>();

        public UltraTabControl()
        {
            Tabs = new UltraTabsCollection(this);
        }

        public UltraTabsCollection Tabs { get; }

        public UltraTab SelectedTab
        {
            get { return _SelectedTab; }
            set
            {
                _SelectedTab = value;
                Invalidate();
            }
        }

        public UltraTab ActiveTab
        {
            get { return _SelectedTab; }
        }

        /// <summary>Tabs left to right, each a button element (with a close button when closing is allowed).</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _TabRects.Clear();
            int left = 0;
            int height = Font.Height + 8;
            foreach (UltraTab tab in Tabs)
            {
                bool closing = tab.AllowClosing == DefaultableBoolean.True;
                int width = TextRenderer.MeasureText(tab.Text ?? string.Empty, Font).Width + 12 + (closing ? CloseSize + 4 : 0);
                Rectangle rect = new Rectangle(left, 0, width, height);
                TabItemButtonUIElement button = new TabItemButtonUIElement(this, rect, tab);
                button.Draw(e.Graphics, DrawFilter, tab.Active ? new Appearance { BackColor = SystemColors.Window } : null, tab.Text);
                if (closing)
                {
                    TabCloseButtonUIElement close = new TabCloseButtonUIElement(this, new Rectangle(rect.Right - CloseSize - 4, (height - CloseSize) / 2, CloseSize, CloseSize), tab);
                    button.Add(close);
                    close.Draw(e.Graphics, DrawFilter, null, null);
                }
                _TabRects.Add(new KeyValuePair<Rectangle, UltraTab>(rect, tab));
                left += width;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            foreach (KeyValuePair<Rectangle, UltraTab> tr in _TabRects)
                if (tr.Key.Contains(e.Location))
                    SelectedTab = tr.Value;
        }
    }

    public class UltraTabsCollection : IEnumerable<UltraTab>
    {
        private readonly List<UltraTab> _Tabs = new List<UltraTab>();
        private readonly UltraTabControl _Control;

        internal UltraTabsCollection(UltraTabControl control)
        {
            _Control = control;
        }

        public int Count { get { return _Tabs.Count; } }
        public UltraTab this[int index] { get { return _Tabs[index]; } }
        public UltraTab this[string key] { get { return _Tabs.Find(t => t.Key == key); } }

        public UltraTab Add(string key, string text)
        {
            UltraTab tab = new UltraTab(_Control, key, text);
            _Tabs.Add(tab);
            if (_Control.SelectedTab == null)
                _Control.SelectedTab = tab;
            _Control.Invalidate();
            return tab;
        }

        public IEnumerator<UltraTab> GetEnumerator()
        {
            return _Tabs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Tabs.GetEnumerator();
        }
    }
}
