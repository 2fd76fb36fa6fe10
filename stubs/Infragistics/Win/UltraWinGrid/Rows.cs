// Stand-in for the UltraWinGrid rows and cells: rows over the bound DataRowViews, sorted, grouped and filtered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>The rows of one band under one parent (or the top rows of the grid).</summary>
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly Func<IEnumerable> _Source;
        private readonly Dictionary<object, UltraGridRow> _Cache = new Dictionary<object, UltraGridRow>();
        private List<UltraGridRow> _Rows;
        private int _Version = -1;
        private UltraGridFilterRow _FilterRow;

        internal RowsCollection(UltraGridBand band, UltraGridRow parentRow, Func<IEnumerable> source)
        {
            Band = band;
            ParentRow = parentRow;
            _Source = source;
        }

        /// <summary>A fixed list (the rows under a group-by row).</summary>
        internal RowsCollection(UltraGridBand band, UltraGridRow parentRow, List<UltraGridRow> rows)
        {
            Band = band;
            ParentRow = parentRow;
            _Rows = rows;
            foreach (UltraGridRow r in rows)
                r.ParentCollection = this;
        }

        public UltraGridBand Band { get; }
        public UltraGridRow ParentRow { get; }

        internal UltraGrid Grid { get { return Band.Layout.Grid; } }

        internal List<UltraGridRow> Items
        {
            get
            {
                if (_Source != null && _Version != Grid.DataVersion)
                    Rebuild();
                return _Rows;
            }
        }

        private void Rebuild()
        {
            _Version = Grid.DataVersion;
            List<UltraGridRow> rows = new List<UltraGridRow>();
            List<UltraGridRow> created = new List<UltraGridRow>();
            HashSet<object> alive = new HashSet<object>();
            foreach (object item in _Source())
            {
                object key = item is DataRowView drv ? (object)drv.Row : item;
                if (key is DataRow dr && (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached))
                    continue;
                alive.Add(key);
                if (!_Cache.TryGetValue(key, out UltraGridRow row))
                {
                    row = new UltraGridRow(Band, item);
                    _Cache[key] = row;
                    created.Add(row);
                }
                else
                    row.ListObject = item;
                rows.Add(row);
            }
            foreach (object key in _Cache.Keys.Where(k => !alive.Contains(k)).ToList())
                _Cache.Remove(key);
            rows = Band.SortedColumns.Sort(rows);
            List<UltraGridColumn> groupBy = Band.SortedColumns.GroupByColumns;
            _Rows = groupBy.Count > 0 ? Group(rows, groupBy, 0) : rows;
            foreach (UltraGridRow r in _Rows)
                r.ParentCollection = this;
            foreach (UltraGridRow r in created)
                Grid.RaiseInitializeRow(r);
        }

        private List<UltraGridRow> Group(List<UltraGridRow> rows, List<UltraGridColumn> columns, int level)
        {
            List<UltraGridRow> groups = new List<UltraGridRow>();
            UltraGridColumn col = columns[level];
            foreach (var g in rows.GroupBy(r => Convert.ToString(r.GetCellValue(col))))
            {
                List<UltraGridRow> children = g.ToList();
                if (level + 1 < columns.Count)
                    children = Group(children, columns, level + 1);
                groups.Add(new UltraGridGroupByRow(Band, col, children[0].Cells != null ? children[0].GetCellValue(col) : g.Key, children));
            }
            return groups;
        }

        public int Count { get { return Items.Count; } }
        public UltraGridRow this[int index] { get { return Items[index]; } }
        public object[] All { get { return Items.ToArray(); } }

        public UltraGridFilterRow FilterRow
        {
            get { return _FilterRow ?? (_FilterRow = new UltraGridFilterRow(Band, this)); }
        }

        /// <summary>The data rows (below any group-by rows) that pass the filters.</summary>
        public UltraGridRow[] GetFilteredInNonGroupByRows()
        {
            List<UltraGridRow> list = new List<UltraGridRow>();
            Collect(this, list);
            return list.ToArray();
        }

        private static void Collect(RowsCollection rows, List<UltraGridRow> list)
        {
            foreach (UltraGridRow r in rows)
            {
                if (r.IsGroupByRow)
                    Collect(((UltraGridGroupByRow)r).Rows, list);
                else if (!r.IsFilteredOut)
                    list.Add(r);
            }
        }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class UltraGridChildBand
    {
        internal UltraGridChildBand(UltraGridRow parent, UltraGridBand band)
        {
            Band = band;
            ParentRow = parent;
            Rows = new RowsCollection(band, parent, () =>
            {
                DataRowView drv = parent.ListObject as DataRowView;
                return drv != null ? (IEnumerable)drv.CreateChildView(band.RelationName) : new object[0];
            });
        }

        /// <summary>The one child band of a group-by row: the rows of its group.</summary>
        internal UltraGridChildBand(UltraGridRow parent, RowsCollection rows)
        {
            Band = rows.Band;
            ParentRow = parent;
            Rows = rows;
        }

        public UltraGridBand Band { get; }
        public UltraGridRow ParentRow { get; }
        public RowsCollection Rows { get; }
    }

    public class ChildBandsCollection : IEnumerable
    {
        private readonly List<UltraGridChildBand> _Bands;

        internal ChildBandsCollection(List<UltraGridChildBand> bands)
        {
            _Bands = bands;
        }

        public int Count { get { return _Bands.Count; } }
        public UltraGridChildBand this[int index] { get { return _Bands[index]; } }

        public IEnumerator GetEnumerator()
        {
            return _Bands.GetEnumerator();
        }
    }

    public class UltraGridRow : ISelectableItem
    {
        private CellsCollection _Cells;
        private ChildBandsCollection _ChildBands;
        private bool _FilteredOut;
        private int _FilterVersion = -1;
        private Appearance _Appearance;

        internal UltraGridRow(UltraGridBand band, object listObject)
        {
            Band = band;
            ListObject = listObject;
        }

        public UltraGridBand Band { get; }
        public object ListObject { get; internal set; }
        public RowsCollection ParentCollection { get; internal set; }
        public UltraGridRow ParentRow { get { return ParentCollection?.ParentRow; } }
        public int Index { get { return ParentCollection != null ? ParentCollection.Items.IndexOf(this) : -1; } }
        public virtual bool Hidden { get; set; }
        internal bool Expanded { get; set; }
        public virtual bool IsGroupByRow { get { return false; } }
        public virtual bool IsFilterRow { get { return false; } }
        public bool IsDataRow { get { return !IsGroupByRow && !IsFilterRow; } }
        /// <summary>
        /// This is always false in this stub, whereas UltraWinGrid returns true for the add-row,
        /// the row being added, so code that branches on it never takes the add-row path here.
        /// </summary>
        public bool IsAddRow { get { return false; } }
        public virtual string Description { get { return null; } }

        internal UltraGrid Grid { get { return Band.Layout.Grid; } }

        public Appearance Appearance
        {
            get { return _Appearance ?? (_Appearance = new Appearance()); }
            set { _Appearance = value; }
        }

        public virtual CellsCollection Cells
        {
            get { return _Cells ?? (_Cells = new CellsCollection(this)); }
        }

        public ChildBandsCollection ChildBands
        {
            get
            {
                if (_ChildBands == null && IsDataRow)
                {
                    List<UltraGridChildBand> list = Band.ChildBands.Select(b => new UltraGridChildBand(this, b)).ToList();
                    if (list.Count > 0)
                        _ChildBands = new ChildBandsCollection(list);
                }
                else if (_ChildBands == null && IsGroupByRow)
                    _ChildBands = new ChildBandsCollection(new List<UltraGridChildBand> { new UltraGridChildBand(this, ((UltraGridGroupByRow)this).Rows) });
                return _ChildBands;
            }
        }

        public bool HasChild()
        {
            if (IsGroupByRow)
                return ((UltraGridGroupByRow)this).Rows.Count > 0;
            return ChildBands != null && ChildBands.Cast<UltraGridChildBand>().Any(b => b.Rows.Count > 0);
        }

        public bool HasParent()
        {
            return ParentRow != null;
        }

        public bool Selected
        {
            get { return Grid.Selected.Rows.Contains(this); }
            set
            {
                if (value && !Selected)
                    Grid.Selected.Rows.Add(this);
                else if (!value)
                    Grid.Selected.Rows.Remove(this);
            }
        }

        bool ISelectableItem.IsSelected { get { return Selected; } }

        public bool IsActiveRow { get { return Grid.ActiveRow == this; } }

        public bool Activated
        {
            get { return IsActiveRow; }
            set
            {
                if (value)
                    Grid.ActiveRow = this;
                else if (IsActiveRow)
                    Grid.ActiveRow = null;
            }
        }

        public bool Activate()
        {
            Grid.ActiveRow = this;
            return IsActiveRow;
        }

        /// <summary>True when the band's column filters (or a FilterRow handler) leave the row out.</summary>
        public bool IsFilteredOut
        {
            get
            {
                if (_FilterVersion != Grid.FilterVersion)
                {
                    _FilterVersion = Grid.FilterVersion;
                    _FilteredOut = EvaluateFilter();
                }
                return _FilteredOut;
            }
        }

        internal virtual bool EvaluateFilter()
        {
            bool filteredOut = !Band.ColumnFilters.Passes(this);
            return Grid.RaiseFilterRow(this, filteredOut);
        }

        /// <summary>Shown on screen: neither hidden nor filtered out.</summary>
        internal bool IsVisible { get { return !Hidden && !IsFilteredOut; } }

        public UltraGridRow GetSibling(SiblingRow sibling)
        {
            List<UltraGridRow> rows = ParentCollection.Items;
            int i = rows.IndexOf(this);
            switch (sibling)
            {
                case SiblingRow.First: return rows.Count > 0 ? rows[0] : null;
                case SiblingRow.Last: return rows.Count > 0 ? rows[rows.Count - 1] : null;
                case SiblingRow.Next: return i + 1 < rows.Count ? rows[i + 1] : null;
                default: return i > 0 ? rows[i - 1] : null;
            }
        }

        public object GetCellValue(UltraGridColumn column)
        {
            if (ListObject is DataRowView drv && column.IsBound)
                return drv.Row.RowState == DataRowState.Detached || drv.Row.RowState == DataRowState.Deleted ? null : drv.Row[column.Key];
            if (ListObject != null && column.IsBound)
                return column.Property.GetValue(ListObject);
            return Cells[column].UnboundValue;
        }

        public object GetCellValue(string key)
        {
            return GetCellValue(Band.Columns[key]);
        }

        internal void SetCellValue(UltraGridColumn column, object value)
        {
            if (ListObject is DataRowView drv && column.IsBound)
                drv.Row[column.Key] = value ?? DBNull.Value;
            else if (ListObject != null && column.IsBound)
                column.Property.SetValue(ListObject, value is DBNull ? null : value);
            else
                Cells[column].UnboundValue = value;
        }
    }

    public class UltraGridGroupByRow : UltraGridRow
    {
        internal UltraGridGroupByRow(UltraGridBand band, UltraGridColumn column, object value, List<UltraGridRow> rows)
            : base(band, null)
        {
            Column = column;
            Value = value;
            Rows = new RowsCollection(band, this, rows);
        }

        internal UltraGridColumn Column { get; }
        internal object Value { get; }
        public RowsCollection Rows { get; }
        public override bool IsGroupByRow { get { return true; } }
        public override CellsCollection Cells { get { return null; } }

        public override string Description
        {
            get
            {
                string text = Column.ValueList != null ? Column.ValueList.GetText(Value) : Convert.ToString(Value);
                return Column.Header.Caption + ": " + text + " (" + Rows.Count + ")";
            }
        }

        internal override bool EvaluateFilter()
        {
            return Rows.All(r => r.IsFilteredOut);
        }
    }

    /// <summary>The filter row of a rows collection: its cells hold the operands typed by the user.</summary>
    public class UltraGridFilterRow : UltraGridRow
    {
        internal UltraGridFilterRow(UltraGridBand band, RowsCollection rows)
            : base(band, null)
        {
            ParentCollection = rows;
        }

        public override bool IsFilterRow { get { return true; } }

        /// <summary>The filter row shows only while the band (or the layout) uses the filter-row UI.</summary>
        public override bool Hidden
        {
            get
            {
                FilterUIType own = Band.Override.FilterUIType;
                return (own == FilterUIType.Default ? Band.Layout.Override.FilterUIType : own) != FilterUIType.FilterRow;
            }
            set { }
        }

        internal override bool EvaluateFilter()
        {
            return false;
        }
    }

    public class CellsCollection : IEnumerable
    {
        private readonly UltraGridRow _Row;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> _Cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow row)
        {
            _Row = row;
        }

        public int Count { get { return _Row.Band.Columns.Count; } }
        public UltraGridCell this[int index] { get { return this[_Row.Band.Columns[index]]; } }
        public UltraGridCell this[string key] { get { return this[_Row.Band.Columns[key]]; } }

        public UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                if (!_Cells.TryGetValue(column, out UltraGridCell cell))
                {
                    cell = _Row.IsFilterRow ? new UltraGridFilterCell(_Row, column) : new UltraGridCell(_Row, column);
                    _Cells[column] = cell;
                }
                return cell;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _Row.Band.Columns.Cast<UltraGridColumn>().Select(c => this[c]).GetEnumerator();
        }
    }

    public class UltraGridCell : ISelectableItem
    {
        private string displayText;
        private Appearance _Appearance;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; }
        public UltraGridColumn Column { get; }
        public bool IgnoreRowColActivation { get; set; }
        internal object UnboundValue { get; set; }

        internal UltraGrid Grid { get { return Row.Band.Layout.Grid; } }

        public Appearance Appearance
        {
            get { return _Appearance ?? (_Appearance = new Appearance()); }
            set { _Appearance = value; }
        }

        public Appearance ActiveAppearance { get; set; } = new Appearance();
        public Appearance SelectedAppearance { get; set; } = new Appearance();

        public virtual object Value
        {
            get { return Row.GetCellValue(Column); }
            set
            {
                displayText = null;
                Row.SetCellValue(Column, value);
                Grid?.Invalidate();
            }
        }

        /// <summary>The value as shown: value-list text, or the value formatted with the column format.</summary>
        public string Text
        {
            get
            {
                if (displayText != null)
                    return displayText;
                if (IsInEditMode)
                    return Grid.EditControlFor(Column).Text;
                object v = Value;
                if (v == null || v is DBNull)
                    return string.Empty;
                if (Column.ValueList != null)
                {
                    string t = Column.ValueList.GetText(v);
                    if (t != null)
                        return t;
                }
                if (!string.IsNullOrEmpty(Column.Format) && v is IFormattable f)
                    return f.ToString(Column.Format, null);
                return Convert.ToString(v);
            }
        }

        public bool Selected
        {
            get { return Grid.Selected.Cells.Contains(this); }
            set
            {
                if (value && !Selected)
                    Grid.Selected.Cells.Add(this);
                else if (!value)
                    Grid.Selected.Cells.Remove(this);
            }
        }

        bool ISelectableItem.IsSelected { get { return Selected; } }

        public bool IsActiveCell { get { return Grid.ActiveCell == this; } }
        public bool IsInEditMode { get { return IsActiveCell && Grid.EditControlFor(Column) != null; } }
        public bool IsFilterRowCell { get { return Row.IsFilterRow; } }

        public bool CanEnterEditMode
        {
            get
            {
                UltraGridOverride o = Row.Band.Layout.Override;
                return IsFilterRowCell || (Column.CellActivation == Activation.AllowEdit
                    && o.AllowUpdate != DefaultableBoolean.False && Row.Band.Override.AllowUpdate != DefaultableBoolean.False);
            }
        }

        public ColumnStyle StyleResolved
        {
            get
            {
                if (Column.Style != ColumnStyle.Default)
                    return Column.Style;
                return Column.DataType == typeof(bool) ? ColumnStyle.CheckBox : ColumnStyle.Edit;
            }
        }

        public int SelStart
        {
            get { return Grid.EditSelection(Column).Start; }
            set { Grid.SetEditSelection(Column, value, null); }
        }

        public int SelLength
        {
            get { return Grid.EditSelection(Column).Length; }
            set { Grid.SetEditSelection(Column, null, value); }
        }

        public string SelText
        {
            get
            {
                var s = Grid.EditSelection(Column);
                string text = Text;
                return s.Start + s.Length <= text.Length ? text.Substring(s.Start, s.Length) : string.Empty;
            }
        }

        public bool Activate()
        {
            Grid.ActiveCell = this;
            return IsActiveCell;
        }
    }

    /// <summary>A cell of the filter row: its value is the operand of the column's filter.</summary>
    public class UltraGridFilterCell : UltraGridCell
    {
        private object _Operand = DBNull.Value;

        internal UltraGridFilterCell(UltraGridRow row, UltraGridColumn column)
            : base(row, column)
        {
            FilterOperator = DefaultOperator();
        }

        public FilterComparisionOperator FilterOperator { get; set; }

        private bool _Setting;

        /// <summary>The operand being typed, else the operand of the band's filter on the column (none once it is cleared).</summary>
        public override object Value
        {
            get
            {
                if (_Setting)
                    return _Operand;
                FilterConditionsCollection conds = Row.Band.ColumnFilters[Column].FilterConditions;
                return conds.Count > 0 ? conds[0].CompareValue : DBNull.Value;
            }
            set
            {
                _Operand = value ?? DBNull.Value;
                _Setting = true;
                Grid.FilterCellChanged(this);
                _Setting = false;
            }
        }

        internal string FilterOperatorText()
        {
            switch (FilterOperator)
            {
                case FilterComparisionOperator.Equals: return "=";
                case FilterComparisionOperator.NotEquals: return "<>";
                case FilterComparisionOperator.LessThan: return "<";
                case FilterComparisionOperator.LessThanOrEqualTo: return "<=";
                case FilterComparisionOperator.GreaterThan: return ">";
                case FilterComparisionOperator.GreaterThanOrEqualTo: return ">=";
                default: return FilterOperator.ToString();
            }
        }

        public void ResetFilterOperatorToDefaultValue()
        {
            FilterOperator = DefaultOperator();
        }

        private FilterComparisionOperator DefaultOperator()
        {
            FilterOperatorDefaultValue d = Column.FilterOperatorDefaultValue != FilterOperatorDefaultValue.Default
                ? Column.FilterOperatorDefaultValue : Row.Band.Layout.Override.FilterOperatorDefaultValue;
            switch (d)
            {
                case FilterOperatorDefaultValue.Contains: return FilterComparisionOperator.Contains;
                case FilterOperatorDefaultValue.StartsWith: return FilterComparisionOperator.StartsWith;
                case FilterOperatorDefaultValue.NotEquals: return FilterComparisionOperator.NotEquals;
                case FilterOperatorDefaultValue.LessThan: return FilterComparisionOperator.LessThan;
                case FilterOperatorDefaultValue.LessThanOrEqualTo: return FilterComparisionOperator.LessThanOrEqualTo;
                case FilterOperatorDefaultValue.GreaterThan: return FilterComparisionOperator.GreaterThan;
                case FilterOperatorDefaultValue.GreaterThanOrEqualTo: return FilterComparisionOperator.GreaterThanOrEqualTo;
                default: return FilterComparisionOperator.Equals;
            }
        }
    }

    public class SelectedRowsCollection : IEnumerable
    {
        private readonly List<UltraGridRow> _Rows = new List<UltraGridRow>();
        internal Action Changed;

        public int Count { get { return _Rows.Count; } }
        public UltraGridRow this[int index] { get { return _Rows[index]; } }
        public object[] All { get { return _Rows.ToArray(); } }

        public void Add(UltraGridRow row)
        {
            if (!_Rows.Contains(row))
                _Rows.Add(row);
            Changed?.Invoke();
        }

        internal void Remove(UltraGridRow row)
        {
            if (_Rows.Remove(row))
                Changed?.Invoke();
        }

        internal bool Contains(UltraGridRow row)
        {
            return _Rows.Contains(row);
        }

        public void Clear()
        {
            _Rows.Clear();
            Changed?.Invoke();
        }

        public IEnumerator GetEnumerator()
        {
            return _Rows.ToList().GetEnumerator();
        }
    }

    public class SelectedCellsCollection : IEnumerable
    {
        private readonly List<UltraGridCell> _Cells = new List<UltraGridCell>();
        internal Action Changed;

        public int Count { get { return _Cells.Count; } }

        public void Add(UltraGridCell cell)
        {
            if (!_Cells.Contains(cell))
                _Cells.Add(cell);
            Changed?.Invoke();
        }

        internal void Remove(UltraGridCell cell)
        {
            if (_Cells.Remove(cell))
                Changed?.Invoke();
        }

        internal bool Contains(UltraGridCell cell)
        {
            return _Cells.Contains(cell);
        }

        public void Clear()
        {
            _Cells.Clear();
            Changed?.Invoke();
        }

        public IEnumerator GetEnumerator()
        {
            return _Cells.ToList().GetEnumerator();
        }
    }

    public class SelectedColumnsCollection : IEnumerable
    {
        private readonly List<UltraGridColumn> _Columns = new List<UltraGridColumn>();

        public int Count { get { return _Columns.Count; } }

        public void Clear()
        {
            _Columns.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _Columns.GetEnumerator();
        }
    }

    public class Selected
    {
        public SelectedRowsCollection Rows { get; } = new SelectedRowsCollection();
        public SelectedCellsCollection Cells { get; } = new SelectedCellsCollection();
        public SelectedColumnsCollection Columns { get; } = new SelectedColumnsCollection();
    }
}
