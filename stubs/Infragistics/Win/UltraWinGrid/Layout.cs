// Stand-in for the UltraWinGrid layout: bands, columns, groups, sort order and override settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    public class UltraGridOverride
    {
        private Appearance _ActiveRowAppearance;

        public AllowMultiCellOperation AllowMultiCellOperations { get; set; }
        public DefaultableBoolean AllowUpdate { get; set; }
        public AllowAddNew AllowAddNew { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean AllowRowFiltering { get; set; }
        public FilterUIType FilterUIType { get; set; }
        public object FilterUIProvider { get; set; }
        public RowFilterMode RowFilterMode { get; set; }
        public FilterOperatorDefaultValue FilterOperatorDefaultValue { get; set; }
        public FilterEvaluationTrigger FilterEvaluationTrigger { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }
        public DefaultableBoolean CellMultiLine { get; set; }
        public RowSizing RowSizing { get; set; }
        public SelectType SelectTypeRow { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public SelectType SelectTypeCell { get; set; }
        public int CellPadding { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }

        public Appearance ActiveRowAppearance
        {
            get { return _ActiveRowAppearance ?? (_ActiveRowAppearance = new Appearance()); }
            set { _ActiveRowAppearance = value; }
        }

        public bool HasActiveRowAppearance { get { return _ActiveRowAppearance != null; } }

        public Appearance ActiveCellAppearance { get; set; } = new Appearance();
        public Appearance CardAreaAppearance { get; set; } = new Appearance();
        public Appearance CellAppearance { get; set; } = new Appearance();
        public Appearance EditCellAppearance { get; set; } = new Appearance();
        public Appearance GroupByRowAppearance { get; set; } = new Appearance();
        public Appearance HeaderAppearance { get; set; } = new Appearance();
        public Appearance RowAppearance { get; set; } = new Appearance();
        public Appearance TemplateAddRowAppearance { get; set; } = new Appearance();
    }

    public class GroupByBox
    {
        public bool Hidden { get; set; }
        public Appearance Appearance { get; set; } = new Appearance();
        public Appearance BandLabelAppearance { get; set; } = new Appearance();
        public Appearance PromptAppearance { get; set; } = new Appearance();
        public UIElementBorderStyle BorderStyle { get; set; }
    }

    public class BandsCollection : IEnumerable
    {
        private readonly List<UltraGridBand> _Bands = new List<UltraGridBand>();
        private readonly UltraGridLayout _Layout;

        internal BandsCollection(UltraGridLayout layout)
        {
            _Layout = layout;
        }

        public int Count { get { return _Bands.Count; } }
        public UltraGridBand this[int index] { get { return _Bands[index]; } }

        public void Add(UltraGridBand band)
        {
            band.Layout = _Layout;
            band.Index = _Bands.Count;
            _Bands.Add(band);
        }

        internal void Clear()
        {
            _Bands.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _Bands.GetEnumerator();
        }
    }

    /// <summary>The layout of a grid: its bands and look. Also used alone as a saved copy.</summary>
    public class UltraGridLayout
    {
        public UltraGridLayout()
        {
            Bands = new BandsCollection(this);
        }

        public UltraGrid Grid { get; internal set; }
        public BandsCollection Bands { get; }
        public BandsCollection BandsSerializer { get { return Bands; } }
        public UltraGridOverride Override { get; } = new UltraGridOverride();
        public GroupByBox GroupByBox { get; } = new GroupByBox();
        public ValueListsCollection ValueLists { get; } = new ValueListsCollection();
        public Appearance Appearance { get; set; } = new Appearance();
        public AutoFitStyle AutoFitStyle { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean CaptionVisible { get; set; }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public ViewStyleBand ViewStyleBand { get; set; }

        /// <summary>The element tree of the last paint pass.</summary>
        public UIElement UIElement { get { return Grid?.MainElement; } }

        /// <summary>Copies the column settings (caption, width, position, hidden, groups, sort) band by band.</summary>
        public void Load(UltraGridLayout source, PropertyCategories categories)
        {
            // The categories argument is never read, so every call copies the same column
            // settings; the library's Load copies only the property categories that are asked for.
            for (int i = 0; i < source.Bands.Count; i++)
            {
                UltraGridBand src = source.Bands[i];
                if (i >= Bands.Count)
                {
                    if (Grid != null)
                        break;
                    Bands.Add(new UltraGridBand(src.Key, src.ParentBand != null ? src.ParentBand.Index : -1));
                }
                Bands[i].CopyFrom(src);
            }
            Grid?.DataChanged();
        }
    }

    public class UltraGridDisplayLayout : UltraGridLayout
    {
    }

    public class UltraGridBand
    {
        private readonly int _ParentIndex;

        public UltraGridBand(string key, int parentIndex)
        {
            Key = key;
            _ParentIndex = parentIndex;
            Columns = new ColumnsCollection(this);
            Groups = new GroupsCollection(this);
            SortedColumns = new SortedColumnsCollection(this);
            ColumnFilters = new ColumnFiltersCollection(this);
        }

        public string Key { get; internal set; }
        public int Index { get; internal set; }
        public UltraGridLayout Layout { get; internal set; }
        public UltraGridOverride Override { get; } = new UltraGridOverride();
        public ColumnsCollection Columns { get; }
        public GroupsCollection Groups { get; }
        public SortedColumnsCollection SortedColumns { get; }
        public ColumnFiltersCollection ColumnFilters { get; }
        public bool Hidden { get; set; }

        public UltraGridBand ParentBand
        {
            get { return _ParentIndex >= 0 && Layout != null ? Layout.Bands[_ParentIndex] : null; }
        }

        /// <summary>The relation that gives this band's rows from a parent row (null for band 0).</summary>
        internal string RelationName { get; set; }

        /// <summary>The bands whose parent is this band.</summary>
        internal IEnumerable<UltraGridBand> ChildBands
        {
            get
            {
                foreach (UltraGridBand b in Layout.Bands)
                    if (b._ParentIndex == Index && b != this)
                        yield return b;
            }
        }

        /// <summary>Columns in display order: by header VisiblePosition, then index.</summary>
        internal List<UltraGridColumn> OrderedColumns
        {
            get
            {
                return Columns.Cast<UltraGridColumn>().OrderBy(c => c.Header.VisiblePosition).ThenBy(c => c.Index).ToList();
            }
        }

        internal void CopyFrom(UltraGridBand src)
        {
            foreach (UltraGridGroup g in src.Groups)
                if (!Groups.Exists(g.Key))
                    Groups.Add(g.Key, g.Header.Caption);
            foreach (UltraGridColumn sc in src.Columns)
            {
                UltraGridColumn col = Columns.Exists(sc.Key) ? Columns[sc.Key] : Layout.Grid == null ? Columns.Add(sc.Key) : null;
                if (col == null)
                    continue;
                col.Hidden = sc.Hidden;
                col.Width = sc.Width;
                col.Header.Position = sc.Header.VisiblePosition;
                col.Header.Caption = sc.Header.Caption;
                col.Group = sc.Group != null && Groups.Exists(sc.Group.Key) ? Groups[sc.Group.Key] : null;
            }
            List<UltraGridColumn> order = OrderedColumns;
            for (int i = 0; i < order.Count; i++)
                order[i].Header.Position = i;
            SortedColumns.Clear();
            foreach (UltraGridColumn sc in src.SortedColumns)
                if (Columns.Exists(sc.Key))
                    SortedColumns.Add(Columns[sc.Key], sc.SortIndicator == SortIndicator.Descending, sc.IsGroupByColumn);
        }
    }

    public class ColumnsCollection : IEnumerable
    {
        private readonly List<UltraGridColumn> _Columns = new List<UltraGridColumn>();
        private readonly UltraGridBand _Band;

        internal ColumnsCollection(UltraGridBand band)
        {
            _Band = band;
        }

        public int Count { get { return _Columns.Count; } }
        public UltraGridColumn this[int index] { get { return _Columns[index]; } }

        public UltraGridColumn this[string key]
        {
            get
            {
                int i = IndexOf(key);
                if (i < 0)
                    throw new ArgumentException("Key not found: " + key, "key");
                return _Columns[i];
            }
        }

        public int IndexOf(string key)
        {
            return _Columns.FindIndex(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        internal int IndexOf(UltraGridColumn column)
        {
            return _Columns.IndexOf(column);
        }

        public bool Exists(string key)
        {
            return IndexOf(key) >= 0;
        }

        internal UltraGridColumn Add(string key)
        {
            UltraGridColumn col = new UltraGridColumn(key);
            Insert(col);
            return col;
        }

        public void AddRange(object[] columns)
        {
            foreach (UltraGridColumn col in columns)
                Insert(col);
        }

        private void Insert(UltraGridColumn col)
        {
            col.Band = _Band;
            if (col.Header.VisiblePosition < 0)
                col.Header.Position = _Columns.Count;
            _Columns.Add(col);
        }

        internal void Clear()
        {
            _Columns.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _Columns.GetEnumerator();
        }
    }

    public class HeaderBase
    {
        private string _Caption;

        internal HeaderBase(string key)
        {
            _Caption = key;
        }

        /// <summary>The raw position; a column header moves its column there (the others shift).</summary>
        internal int Position = -1;

        public int VisiblePosition
        {
            get { return Position; }
            set { SetPosition(value); }
        }

        internal virtual void SetPosition(int value)
        {
            Position = value;
        }

        public Appearance Appearance { get; set; } = new Appearance();

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }
    }

    public class ColumnHeader : HeaderBase
    {
        private readonly UltraGridColumn _Column;

        internal ColumnHeader(UltraGridColumn column)
            : base(column.Key)
        {
            _Column = column;
        }

        /// <summary>Moves the column to the position in its band's display order and renumbers the band's columns.</summary>
        internal override void SetPosition(int value)
        {
            UltraGridBand band = _Column.Band;
            if (band == null || value < 0)
            {
                Position = value;
                return;
            }
            List<UltraGridColumn> order = band.OrderedColumns;
            order.Remove(_Column);
            order.Insert(Math.Min(value, order.Count), _Column);
            for (int i = 0; i < order.Count; i++)
                order[i].Header.Position = i;
        }

        public HeaderCheckBoxVisibility CheckBoxVisibility { get; set; }
        public HeaderCheckBoxAlignment CheckBoxAlignment { get; set; }
        public HeaderCheckBoxSynchronization CheckBoxSynchronization { get; set; }
    }

    public class GroupHeader : HeaderBase
    {
        internal GroupHeader(string key)
            : base(key)
        {
        }
    }

    public class RowLayoutColumnInfo
    {
        public Size PreferredCellSize { get; set; }
        public Size ActualCellSize { get; set; }
    }

    public class UltraGridColumn
    {
        private EmbeddableEditorBase _Editor;
        private Type _DataType;

        public UltraGridColumn(string key)
        {
            Key = key;
            Header = new ColumnHeader(this);
        }

        public string Key { get; }
        public UltraGridBand Band { get; internal set; }
        public int Index { get { return Band.Columns.IndexOf(this); } }
        public ColumnHeader Header { get; }
        public int Width { get; set; } = 100;
        public int MinWidth { get; set; }
        public bool Hidden { get; set; }
        public ColumnStyle Style { get; set; }
        public string Format { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public Activation CellActivation { get; set; }
        public UltraGridGroup Group { get; set; }
        public IValueList ValueList { get; set; }
        public Appearance CellAppearance { get; set; } = new Appearance();
        public RowLayoutColumnInfo RowLayoutColumnInfo { get; } = new RowLayoutColumnInfo();
        public FilterOperatorDefaultValue FilterOperatorDefaultValue { get; set; }
        public FilterOperatorDropDownItems FilterOperatorDropDownItems { get; set; }
        public FilterOperandStyle FilterOperandStyle { get; set; }
        public FilterOperatorLocation FilterOperatorLocation { get; set; }

        public Type DataType
        {
            get { return _DataType ?? typeof(string); }
            internal set { _DataType = value; }
        }

        /// <summary>True when the column is a field of the bound list; Property reads it.</summary>
        internal bool IsBound { get; set; }
        internal PropertyDescriptor Property { get; set; }

        public bool IsGroupByColumn
        {
            get { return Band != null && Band.SortedColumns.IsGroupBy(this); }
        }

        private bool _SortDisabled;

        public SortIndicator SortIndicator
        {
            get { return _SortDisabled ? SortIndicator.Disabled : Band != null ? Band.SortedColumns.IndicatorOf(this) : SortIndicator.None; }
            set
            {
                _SortDisabled = value == SortIndicator.Disabled;
                if (value == SortIndicator.Ascending || value == SortIndicator.Descending)
                    Band.SortedColumns.Add(this, value == SortIndicator.Descending, IsGroupByColumn);
                else if (Band != null)
                    Band.SortedColumns.Remove(this);
            }
        }

        public EmbeddableEditorBase Editor
        {
            get
            {
                if (_Editor == null)
                {
                    Func<Control> edit = () => Band?.Layout?.Grid?.EditControlFor(this);
                    _Editor = DataType == typeof(DateTime) ? new DateTimeEditor(edit) : new EmbeddableEditorBase(edit, ValueList != null);
                }
                return _Editor;
            }
        }

        public override string ToString()
        {
            return Key;
        }
    }

    public class UltraGridGroup
    {
        internal UltraGridGroup(UltraGridBand band, string key)
        {
            Band = band;
            Key = key;
            Header = new GroupHeader(key);
        }

        public UltraGridBand Band { get; }
        public string Key { get; }
        public GroupHeader Header { get; }
        public int Width { get; set; }
        public bool Hidden { get; set; }

        public List<UltraGridColumn> Columns
        {
            get { return Band.Columns.Cast<UltraGridColumn>().Where(c => c.Group == this).ToList(); }
        }
    }

    public class GroupsCollection : IEnumerable
    {
        private readonly List<UltraGridGroup> _Groups = new List<UltraGridGroup>();
        private readonly UltraGridBand _Band;

        internal GroupsCollection(UltraGridBand band)
        {
            _Band = band;
        }

        public int Count { get { return _Groups.Count; } }
        public UltraGridGroup this[int index] { get { return _Groups[index]; } }
        public UltraGridGroup this[string key] { get { return _Groups[IndexOf(key)]; } }

        public UltraGridGroup Add(string key, string caption)
        {
            UltraGridGroup g = new UltraGridGroup(_Band, key);
            g.Header.Caption = caption;
            g.Header.VisiblePosition = _Groups.Count;
            _Groups.Add(g);
            return g;
        }

        public int IndexOf(string key)
        {
            return _Groups.FindIndex(g => string.Equals(g.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public bool Exists(string key)
        {
            return IndexOf(key) >= 0;
        }

        public IEnumerator GetEnumerator()
        {
            return _Groups.GetEnumerator();
        }
    }

    /// <summary>The sort (and group-by) columns of a band, in order.</summary>
    public class SortedColumnsCollection : IEnumerable
    {
        private class Entry
        {
            public UltraGridColumn Column;
            public bool Descending;
            public bool GroupBy;
        }

        private readonly List<Entry> _Entries = new List<Entry>();
        private readonly UltraGridBand _Band;

        internal SortedColumnsCollection(UltraGridBand band)
        {
            _Band = band;
        }

        public int Count { get { return _Entries.Count; } }
        public int Add(UltraGridColumn column, bool descending, bool groupBy)
        {
            Entry e = _Entries.Find(x => x.Column == column);
            // A sort column that becomes a group-by column moves up among the group-by columns, which come first.
            if (e != null && groupBy && !e.GroupBy)
            {
                _Entries.Remove(e);
                e = null;
            }
            if (e == null)
            {
                e = new Entry { Column = column };
                if (groupBy)
                    _Entries.Insert(_Entries.Count(x => x.GroupBy), e);
                else
                    _Entries.Add(e);
            }
            e.Descending = descending;
            e.GroupBy = groupBy;
            Changed();
            return _Entries.IndexOf(e);
        }

        public int Add(string key, bool descending)
        {
            return Add(_Band.Columns[key], descending, false);
        }

        public int IndexOf(UltraGridColumn column)
        {
            return _Entries.FindIndex(x => x.Column == column);
        }

        internal void Remove(UltraGridColumn column)
        {
            _Entries.RemoveAll(x => x.Column == column);
            Changed();
        }

        public void Clear()
        {
            _Entries.Clear();
            Changed();
        }

        internal bool IsGroupBy(UltraGridColumn column)
        {
            Entry e = _Entries.Find(x => x.Column == column);
            return e != null && e.GroupBy;
        }

        internal SortIndicator IndicatorOf(UltraGridColumn column)
        {
            Entry e = _Entries.Find(x => x.Column == column);
            return e == null ? SortIndicator.None : e.Descending ? SortIndicator.Descending : SortIndicator.Ascending;
        }

        internal List<UltraGridColumn> GroupByColumns
        {
            get { return _Entries.Where(x => x.GroupBy).Select(x => x.Column).ToList(); }
        }

        /// <summary>Orders rows by the sort columns (a stable sort).</summary>
        internal List<UltraGridRow> Sort(List<UltraGridRow> rows)
        {
            if (_Entries.Count == 0)
                return rows;
            IOrderedEnumerable<UltraGridRow> q = null;
            foreach (Entry e in _Entries)
            {
                Entry en = e;
                Func<UltraGridRow, object> key = r => SortKey(r.GetCellValue(en.Column));
                if (q == null)
                    q = en.Descending ? rows.OrderByDescending(key, RowComparer.Instance) : rows.OrderBy(key, RowComparer.Instance);
                else
                    q = en.Descending ? q.ThenByDescending(key, RowComparer.Instance) : q.ThenBy(key, RowComparer.Instance);
            }
            return q.ToList();
        }

        private static object SortKey(object value)
        {
            return value is DBNull ? null : value;
        }

        private class RowComparer : IComparer<object>
        {
            public static readonly RowComparer Instance = new RowComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                    return x == null ? (y == null ? 0 : -1) : 1;
                if (x is string sx)
                    return string.Compare(sx, Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase);
                if (x.GetType() == y.GetType() && x is IComparable cx)
                    return cx.CompareTo(y);
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }

        private void Changed()
        {
            _Band.Layout?.Grid?.DataChanged();
        }

        public IEnumerator GetEnumerator()
        {
            return _Entries.Select(x => x.Column).GetEnumerator();
        }
    }
}
