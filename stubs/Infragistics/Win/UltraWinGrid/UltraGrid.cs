// Stand-in for Infragistics.Win.UltraWinGrid.UltraGrid: a WinForms grid over a bound DataTable/DataSet/DataView/BindingSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.SupportDialogs.FilterUIProvider;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Imitates a bound grid control. Assigning DataSource rebinds to a list, or to the first table
    /// of a DataSet with that table's relations as child bands, and merges the columns. Each data,
    /// sort or filter change bumps version counters, so rows and filters are rebuilt on their next
    /// use. OnPaint records each column's rectangle, draws the header, the optional filter row and
    /// the rows from the top index, and rebuilds the UI element tree that hit testing, editing and
    /// scrolling read back. Moving the active row or cell first goes through ExitEdit, so a value
    /// that fails to parse or a cancelled BeforeCellUpdate keeps the editor open and the move does
    /// not happen. In-place editors are plain TextBox or ComboBox child controls, disposed after
    /// they close.
    /// </summary>
    public class DataAreaUIElement : UIElement
    {
        internal DataAreaUIElement(Control c, Rectangle r) : base(c, r, null) { }
    }

    public class RowColRegionIntersectionUIElement : UIElement
    {
        internal RowColRegionIntersectionUIElement(Control c, Rectangle r) : base(c, r, null) { }
    }

    public class RowUIElement : UIElement
    {
        internal RowUIElement(Control c, Rectangle r, UltraGridRow row) : base(c, r, row) { }
    }

    public class CellUIElement : UIElement
    {
        internal CellUIElement(Control c, Rectangle r, UltraGridCell cell) : base(c, r, cell) { }
    }

    public class HeaderUIElement : UIElement
    {
        internal HeaderUIElement(Control c, Rectangle r, UltraGridColumn column) : base(c, r, column) { }
    }

    public class VisibleRowsCollection
    {
        private readonly List<UltraGridRow> _Rows;

        internal VisibleRowsCollection(List<UltraGridRow> rows)
        {
            _Rows = rows;
        }

        public int Count { get { return _Rows.Count; } }

        public bool Contains(UltraGridRow row)
        {
            return _Rows.Contains(row);
        }
    }

    public class RowScrollRegion
    {
        private readonly UltraGrid _Grid;

        internal RowScrollRegion(UltraGrid grid)
        {
            _Grid = grid;
        }

        public VisibleRowsCollection VisibleRows
        {
            get { return new VisibleRowsCollection(_Grid.RowsOnScreen()); }
        }

        public void ScrollRowIntoView(UltraGridRow row)
        {
            _Grid.ScrollIntoView(row);
        }
    }

    [ToolboxItem(true)]
    public class UltraGrid : UltraControlBase, ISupportInitialize
    {
        private object _DataSource;
        private IList _List;
        private RowsCollection _Rows;
        private UltraGridRow _ActiveRow;
        private UltraGridCell _ActiveCell;
        private Control _Editor;
        private UltraGridCell _EditCell;
        private int _TopRow;
        private readonly VScrollBar _VScroll = new VScrollBar();
        private readonly Dictionary<UltraGridColumn, Rectangle> _ColumnRects = new Dictionary<UltraGridColumn, Rectangle>();
        private List<UltraGridRow> _Displayed = new List<UltraGridRow>();
        private bool _ActivateFirst;

        public UltraGrid()
        {
            DisplayLayout = new UltraGridLayout();
            DisplayLayout.Grid = this;
            Selected = new Selected();
            Selected.Rows.Changed = Invalidate;
            Selected.Cells.Changed = Invalidate;
            ActiveRowScrollRegion = new RowScrollRegion(this);
            BackColor = SystemColors.Window;
            _VScroll.Dock = DockStyle.Right;
            _VScroll.Scroll += (s, e) => { _TopRow = _VScroll.Value; Invalidate(); };
            Controls.Add(_VScroll);
        }

        protected override Size DefaultSize { get { return new Size(550, 150); } }

        internal int DataVersion { get; private set; }
        internal int FilterVersion { get; private set; }
        internal UIElement MainElement { get; private set; }

        public UltraGridLayout DisplayLayout { get; }
        public Selected Selected { get; }
        public RowScrollRegion ActiveRowScrollRegion { get; }

        public event InitializeRowEventHandler InitializeRow;
        public event DoubleClickRowEventHandler DoubleClickRow;
        public event BeforeRowFilterChangedEventHandler BeforeRowFilterChanged;
        public event FilterCellValueChangedEventHandler FilterCellValueChanged;
        public event FilterRowEventHandler FilterRow;
        public event BeforeRowFilterDropDownPopulateEventHandler BeforeRowFilterDropDownPopulate;
        public event BeforeCellUpdateEventHandler BeforeCellUpdate;
        public event EventHandler AfterCellActivate;
        public event EventHandler AfterRowActivate;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #region Binding

        public object DataSource
        {
            get { return _DataSource; }
            set
            {
                _DataSource = value;
                Bind();
            }
        }

        public RowsCollection Rows
        {
            get { return _Rows ?? (_Rows = new RowsCollection(Band0, null, () => new object[0])); }
        }

        private UltraGridBand Band0
        {
            get
            {
                if (DisplayLayout.Bands.Count == 0)
                    DisplayLayout.Bands.Add(new UltraGridBand("Band 0", -1));
                return DisplayLayout.Bands[0];
            }
        }

        private void Bind()
        {
            ExitEdit(false);
            if (_List is IBindingList old)
                old.ListChanged -= List_ListChanged;
            object source = _DataSource;
            if (source is DataSet ds)
                source = ds.Tables.Count > 0 ? ds.Tables[0] : null;
            _List = source == null ? null : source is IList l ? l : ((IListSource)source).GetList();
            if (_List is IBindingList bl)
                bl.ListChanged += List_ListChanged;

            DataTable table = (_List as DataView)?.Table;
            if (_List is BindingSource bsrc && bsrc.List is DataView bsv)
                table = bsv.Table;
            UltraGridBand band0 = Band0;
            List<UltraGridBand> keep = new List<UltraGridBand> { band0 };
            Dictionary<string, UltraGridBand> old2 = DisplayLayout.Bands.Cast<UltraGridBand>().Skip(1).GroupBy(b => b.Key).ToDictionary(g => g.Key, g => g.First());
            DisplayLayout.Bands.Clear();
            DisplayLayout.Bands.Add(band0);
            if (table != null)
                band0.Key = table.TableName;
            MergeColumns(band0, _List != null ? ListBindingHelper.GetListItemProperties(_List) : new PropertyDescriptorCollection(null));
            if (table != null)
                AddChildBands(band0, table, old2, new HashSet<DataTable> { table });

            _Rows = new RowsCollection(band0, null, () => (IEnumerable)_List ?? new object[0]);
            Selected.Rows.Clear();
            Selected.Cells.Clear();
            _ActiveRow = null;
            _ActiveCell = null;
            _TopRow = 0;
            _ActivateFirst = true;
            DataChanged();
        }

        private void AddChildBands(UltraGridBand parent, DataTable table, Dictionary<string, UltraGridBand> old, HashSet<DataTable> seen)
        {
            foreach (DataRelation rel in table.ChildRelations)
            {
                if (seen.Contains(rel.ChildTable))
                    continue;
                UltraGridBand band = old.TryGetValue(rel.RelationName, out UltraGridBand b) ? b : new UltraGridBand(rel.RelationName, parent.Index);
                band.RelationName = rel.RelationName;
                DisplayLayout.Bands.Add(band);
                MergeColumns(band, ListBindingHelper.GetListItemProperties(rel.ChildTable.DefaultView));
                seen.Add(rel.ChildTable);
                AddChildBands(band, rel.ChildTable, old, seen);
                seen.Remove(rel.ChildTable);
            }
        }

        /// <summary>Keeps designer columns with the same key (their settings stay) and adds the rest.</summary>
        private static void MergeColumns(UltraGridBand band, PropertyDescriptorCollection props)
        {
            List<UltraGridColumn> old = band.Columns.Cast<UltraGridColumn>().ToList();
            band.Columns.Clear();
            foreach (PropertyDescriptor p in props)
            {
                if (typeof(IBindingList).IsAssignableFrom(p.PropertyType))
                    continue;
                UltraGridColumn col = old.FirstOrDefault(c => string.Equals(c.Key, p.Name, StringComparison.OrdinalIgnoreCase)) ?? new UltraGridColumn(p.Name);
                col.Property = p;
                col.IsBound = true;
                col.DataType = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                band.Columns.AddRange(new object[] { col });
                old.Remove(col);
            }
            foreach (UltraGridColumn col in old)
                band.Columns.AddRange(new object[] { col });
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>Data, sort, group or filter changed: rows are rebuilt and filters evaluated anew on next use.</summary>
        internal void DataChanged()
        {
            DataVersion++;
            FilterVersion++;
            Invalidate();
        }

        internal void RaiseInitializeRow(UltraGridRow row)
        {
            OnInitializeRow(new InitializeRowEventArgs(row));
        }

        protected virtual void OnInitializeRow(InitializeRowEventArgs e)
        {
            InitializeRow?.Invoke(this, e);
        }

        internal bool RaiseFilterRow(UltraGridRow row, bool filteredOut)
        {
            if (FilterRow == null)
                return filteredOut;
            FilterRowEventArgs e = new FilterRowEventArgs(row, filteredOut);
            FilterRow(this, e);
            return e.RowFilteredOut;
        }

        /// <summary>
        /// Only leaves edit mode and commits the edited cell, whereas the real UpdateData also
        /// writes pending row changes through to the data source.
        /// </summary>
        public void UpdateData()
        {
            ExitEdit(true);
        }

        public UltraGridRow GetRow(ChildRow child)
        {
            if (Rows.Count == 0)
                return null;
            return child == ChildRow.First ? Rows[0] : Rows[Rows.Count - 1];
        }

        /// <summary>
        /// Returns its argument unchanged in this stub, whereas the real grid maps a row of a print
        /// layout back to the matching row on screen.
        /// </summary>
        public UltraGridRow GetRowFromPrintRow(UltraGridRow row)
        {
            return row;
        }

        #endregion

        #region Active row and cell

        public UltraGridRow ActiveRow
        {
            get { return _ActiveRow; }
            set
            {
                if (_ActiveRow == value || !ExitEdit(true))
                    return;
                _ActiveRow = value;
                if (_ActiveCell != null && _ActiveCell.Row != value)
                    _ActiveCell = null;
                if (value != null)
                    ScrollIntoView(value);
                AfterRowActivate?.Invoke(this, EventArgs.Empty);
                Invalidate();
            }
        }

        public UltraGridCell ActiveCell
        {
            get { return _ActiveCell; }
            set
            {
                if (_ActiveCell == value || !ExitEdit(true))
                    return;
                if (value != null)
                    ActiveRow = value.Row;
                _ActiveCell = value;
                OnAfterCellActivate();
                Invalidate();
            }
        }

        protected virtual void OnAfterCellActivate()
        {
            AfterCellActivate?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnBeforeCellUpdate(BeforeCellUpdateEventArgs e)
        {
            BeforeCellUpdate?.Invoke(this, e);
        }

        /// <summary>
        /// Only the first/last row, first/last cell and in-edit flags are ever set here, whereas
        /// the real grid also reports other states, such as having an active row or cell.
        /// </summary>
        public UltraGridState CurrentState
        {
            get
            {
                UltraGridState s = 0;
                List<UltraGridRow> rows = NavigableRows();
                if (_ActiveRow != null && rows.Count > 0)
                {
                    if (rows[0] == _ActiveRow)
                        s |= UltraGridState.RowFirst;
                    // A template add-row at the bottom comes after the last data row.
                    if (rows[rows.Count - 1] == _ActiveRow && DisplayLayout.Override.AllowAddNew != AllowAddNew.TemplateOnBottom)
                        s |= UltraGridState.RowLast;
                }
                if (_ActiveCell != null)
                {
                    List<UltraGridColumn> cols = VisibleColumns(_ActiveCell.Row.Band);
                    if (cols.Count > 0 && cols[0] == _ActiveCell.Column)
                        s |= UltraGridState.CellFirst;
                    if (cols.Count > 0 && cols[cols.Count - 1] == _ActiveCell.Column)
                        s |= UltraGridState.CellLast;
                }
                if (_Editor != null)
                    s |= UltraGridState.InEdit;
                return s;
            }
        }

        #endregion

        #region Actions

        public bool PerformAction(UltraGridAction action)
        {
            return PerformAction(action, false, false);
        }

        public bool PerformAction(UltraGridAction action, bool shift, bool ctrl)
        {
            List<UltraGridRow> rows = NavigableRows();
            switch (action)
            {
                case UltraGridAction.CopyWithHeaders:
                    return CopyWithHeaders();
                case UltraGridAction.EnterEditMode:
                    return EnterEdit();
                case UltraGridAction.ExitEditMode:
                    return ExitEdit(true);
                case UltraGridAction.FirstRowInGrid:
                    return rows.Count > 0 && MoveTo(rows[0], _ActiveCell?.Column);
                case UltraGridAction.LastRowInGrid:
                    return rows.Count > 0 && MoveTo(rows[rows.Count - 1], _ActiveCell?.Column);
                case UltraGridAction.FirstCellInRow:
                    return _ActiveRow != null && MoveTo(_ActiveRow, VisibleColumns(_ActiveRow.Band).FirstOrDefault());
                case UltraGridAction.AppendRow:
                    return AppendRow();
                case UltraGridAction.NextCellByTab:
                case UltraGridAction.PrevCellByTab:
                    return MoveCell(action == UltraGridAction.NextCellByTab ? 1 : -1, rows);
                case UltraGridAction.NextRowFirstCell:
                    int i = rows.IndexOf(_ActiveRow);
                    return i >= 0 && i + 1 < rows.Count && MoveTo(rows[i + 1], VisibleColumns(rows[i + 1].Band).FirstOrDefault());
            }
            // Every action not listed above returns false without doing anything in this stub,
            // whereas the real grid carries out each UltraGridAction value.
            return false;
        }

        private bool MoveTo(UltraGridRow row, UltraGridColumn column)
        {
            if (!ExitEdit(true))
                return false;
            if (column != null && row.Band == column.Band && row.Cells != null)
                ActiveCell = row.Cells[column];
            else
                ActiveRow = row;
            return true;
        }

        private bool MoveCell(int step, List<UltraGridRow> rows)
        {
            if (_ActiveRow == null || _ActiveRow.Cells == null)
                return false;
            List<UltraGridColumn> cols = VisibleColumns(_ActiveRow.Band);
            int c = _ActiveCell != null ? cols.IndexOf(_ActiveCell.Column) + step : (step > 0 ? 0 : cols.Count - 1);
            if (c >= 0 && c < cols.Count)
                return MoveTo(_ActiveRow, cols[c]);
            int r = rows.IndexOf(_ActiveRow) + step;
            if (r < 0 || r >= rows.Count || rows[r].Cells == null)
                return false;
            List<UltraGridColumn> next = VisibleColumns(rows[r].Band);
            return next.Count > 0 && MoveTo(rows[r], step > 0 ? next[0] : next[next.Count - 1]);
        }

        private bool AppendRow()
        {
            if (!ExitEdit(true) || !(_List is IBindingList bl) || !bl.AllowNew)
                return false;
            object item = bl.AddNew();
            (item as IEditableObject)?.EndEdit();
            UltraGridRow row = NavigableRows().LastOrDefault(r => r.ListObject == item || (r.ListObject as DataRowView)?.Row == (item as DataRowView)?.Row);
            if (row == null)
                return false;
            List<UltraGridColumn> cols = VisibleColumns(row.Band);
            return MoveTo(row, cols.FirstOrDefault());
        }

        private bool CopyWithHeaders()
        {
            List<UltraGridRow> rows = Selected.Rows.Cast<UltraGridRow>().ToList();
            if (rows.Count == 0 && _ActiveRow != null)
                rows.Add(_ActiveRow);
            rows = rows.Where(r => r.Cells != null).ToList();
            if (rows.Count == 0)
                return false;
            List<UltraGridColumn> cols = VisibleColumns(rows[0].Band);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join("\t", cols.Select(c => c.Header.Caption)));
            foreach (UltraGridRow r in rows)
                sb.AppendLine(string.Join("\t", cols.Select(c => r.Cells[c].Text)));
            Clipboard.SetText(sb.ToString());
            return true;
        }

        #endregion

        #region Editing

        internal Control EditControlFor(UltraGridColumn column)
        {
            return _EditCell != null && _EditCell.Column == column ? _Editor : null;
        }

        internal (int Start, int Length) EditSelection(UltraGridColumn column)
        {
            Control c = EditControlFor(column);
            if (c is TextBox t)
                return (t.SelectionStart, t.SelectionLength);
            if (c is ComboBox b)
                return (b.SelectionStart, b.SelectionLength);
            return (0, 0);
        }

        internal void SetEditSelection(UltraGridColumn column, int? start, int? length)
        {
            Control c = EditControlFor(column);
            if (c is TextBox t)
            {
                if (start.HasValue) t.SelectionStart = start.Value;
                if (length.HasValue) t.SelectionLength = length.Value;
            }
            else if (c is ComboBox b)
            {
                if (start.HasValue) b.SelectionStart = start.Value;
                if (length.HasValue) b.SelectionLength = length.Value;
            }
        }

        private bool EnterEdit()
        {
            UltraGridCell cell = _ActiveCell;
            if (cell == null || _Editor != null || !cell.CanEnterEditMode)
                return false;
            Rectangle rect = CellRect(cell);
            if (rect.IsEmpty)
                return false;
            Control editor;
            if (cell is UltraGridFilterCell fc)
            {
                editor = cell.Column.FilterOperandStyle == FilterOperandStyle.FilterUIProvider && DisplayLayout.Override.FilterUIProvider is UltraGridFilterUIProvider provider
                    ? ProviderDropDown(provider, fc) : FilterDropDown(cell.Column);
                editor.Text = cell.Text;
            }
            else if (cell.Column.ValueList is ValueList vl)
            {
                ComboBox cb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                cb.Items.AddRange(vl.ValueListItems.ToArray());
                cb.SelectedItem = vl.ValueListItems.FirstOrDefault(i => Equals(Convert.ToString(i.DataValue), Convert.ToString(cell.Value)));
                editor = cb;
            }
            else
                editor = new TextBox { BorderStyle = BorderStyle.None, Text = cell.Text };
            editor.Bounds = rect;
            editor.KeyDown += (s, e) => OnKeyDown(e);
            _Editor = editor;
            _EditCell = cell;
            Controls.Add(editor);
            editor.Focus();
            return true;
        }

        /// <summary>The filter row drop-down: distinct values of the column plus the items a handler adds.</summary>
        private ComboBox FilterDropDown(UltraGridColumn column)
        {
            // A handler may fill the list itself; Handled keeps the grid's own items (blanks, the column's values) out.
            ValueList vl = new ValueList();
            BeforeRowFilterDropDownPopulateEventArgs e = new BeforeRowFilterDropDownPopulateEventArgs(column, vl);
            BeforeRowFilterDropDownPopulate?.Invoke(this, e);
            if (!e.Handled)
            {
                vl.ValueListItems.Add(BlanksClass.Value, Resources.Customizer.GetCustomizedString("RowFilterDropDownBlanksItem"));
                vl.ValueListItems.Add(NonBlanksClass.Value, Resources.Customizer.GetCustomizedString("RowFilterDropDownNonBlanksItem"));
                foreach (var v in AllDataRows(column.Band).Select(r => r.Cells[column]).GroupBy(c => c.Text).OrderBy(g => g.Key))
                    if (v.Key.Length > 0)
                        vl.ValueListItems.Add(v.First().Value, v.Key);
            }
            ComboBox cb = new ComboBox { DrawMode = DrawMode.OwnerDrawFixed };
            cb.TextChanged += (s, a) =>
            {
                // With OnCellValueChange the filter follows the typed text at once.
                if (_EditCell != null && cb.SelectedIndex < 0 && TryParse(cb.Text, column.DataType, out object operand)
                    && (DisplayLayout.Override.FilterEvaluationTrigger == FilterEvaluationTrigger.OnCellValueChange
                        || column.Band.Override.FilterEvaluationTrigger == FilterEvaluationTrigger.OnCellValueChange))
                    _EditCell.Value = operand;
            };
            cb.Items.AddRange(vl.ValueListItems.ToArray());
            cb.DrawItem += (s, a) =>
            {
                a.DrawBackground();
                if (a.Index >= 0)
                {
                    ValueListItem item = (ValueListItem)cb.Items[a.Index];
                    vl.OnDrawValueListItem(item, a);
                    using (Font f = item.Appearance.FontData.Bold == DefaultableBoolean.True ? new Font(a.Font, FontStyle.Bold) : new Font(a.Font, FontStyle.Regular))
                        TextRenderer.DrawText(a.Graphics, item.DisplayText, f, a.Bounds, a.ForeColor, TextFormatFlags.Left);
                }
            };
            cb.SelectionChangeCommitted += (s, a) =>
            {
                ValueListItem item = (ValueListItem)cb.SelectedItem;
                UltraGridCell cell = _EditCell;
                CloseEditor();
                cell.Value = item.DataValue;
            };
            return cb;
        }

        /// <summary>
        /// The filter drop-down of a column whose operand comes from the filter UI provider: the provider's menu items.
        /// A date range item filters on its range, Equals/Before/After on the date typed in the cell, Between on
        /// the two dates typed there joined by '-', Clear Filter clears the column's filter.
        /// </summary>
        private ComboBox ProviderDropDown(UltraGridFilterUIProvider provider, UltraGridFilterCell cell)
        {
            ComboBox cb = new ComboBox { DisplayMember = "DisplayText" };
            void Add(IEnumerable<FilterTool> tools)
            {
                foreach (FilterTool tool in tools)
                    if (tool is FilterMenuTool menu)
                        Add(menu.Tools);
                    else
                        cb.Items.Add(tool);
            }
            Add(provider.PopulateMenu());
            string typed = cell.Text;
            cb.TextChanged += (s, a) => typed = cb.SelectedIndex < 0 ? cb.Text : typed;
            cb.SelectionChangeCommitted += (s, a) =>
            {
                string id = ((FilterTool)cb.SelectedItem).Id;
                CloseEditor();
                List<object> dates = typed.Split('-').Select(t => TryParse(t, typeof(DateTime), out object d) ? d : null).Where(d => d is DateTime).ToList();
                var operators = new Dictionary<string, FilterComparisionOperator>
                {
                    { "Equals", FilterComparisionOperator.Equals }, { "Before", FilterComparisionOperator.LessThan }, { "After", FilterComparisionOperator.GreaterThan }
                };
                ColumnFilter filter = new ColumnFilter(cell.Column);
                if (id == "Between")
                {
                    if (dates.Count < 2)
                        return;
                    filter.FilterConditions.Add(new FilterCondition(cell.Column, FilterComparisionOperator.GreaterThanOrEqualTo, dates[0]));
                    filter.FilterConditions.Add(new FilterCondition(cell.Column, FilterComparisionOperator.LessThanOrEqualTo, dates[1]));
                }
                else if (operators.TryGetValue(id, out FilterComparisionOperator op))
                {
                    // Without a typed date the operator waits for the one typed next.
                    cell.FilterOperator = op;
                    if (dates.Count == 0)
                        return;
                    filter.FilterConditions.Add(new FilterCondition(cell.Column, op, dates[0]));
                }
                else if (id != "Clear Filter")
                {
                    cell.FilterOperator = FilterComparisionOperator.Equals;
                    filter.FilterConditions.Add(new FilterCondition(cell.Column, FilterComparisionOperator.Equals, new SpecialFilterOperand(id)));
                }
                ApplyFilter(cell, filter);
            };
            return cb;
        }

        private bool ExitEdit(bool commit)
        {
            if (_Editor == null)
                return true;
            UltraGridCell cell = _EditCell;
            if (commit)
            {
                object value;
                if (_Editor is ComboBox cb && cb.SelectedItem is ValueListItem item && !(cell is UltraGridFilterCell))
                    value = item.DataValue;
                else if (!TryParse(_Editor.Text, cell.Column.DataType, out value))
                    return false;
                if (!Equals(Convert.ToString(value), Convert.ToString(cell.Value)))
                {
                    if (!(cell is UltraGridFilterCell) && !AllowUpdate(cell, value))
                        return false;
                    CloseEditor();
                    cell.Value = value;
                    return true;
                }
            }
            CloseEditor();
            return true;
        }

        /// <summary>Offers a new cell value to BeforeCellUpdate; false when a handler cancels.</summary>
        private bool AllowUpdate(UltraGridCell cell, object value)
        {
            BeforeCellUpdateEventArgs e = new BeforeCellUpdateEventArgs(cell);
            OnBeforeCellUpdate(e);
            return !e.Cancel;
        }

        private void CloseEditor()
        {
            Control editor = _Editor;
            _Editor = null;
            _EditCell = null;
            Controls.Remove(editor);
            // The editor may be closing from inside its own event handler: dispose it afterwards.
            if (IsHandleCreated)
                BeginInvoke(new Action(editor.Dispose));
            else
                editor.Dispose();
            Focus();
        }

        private static bool TryParse(string text, Type type, out object value)
        {
            value = DBNull.Value;
            if (string.IsNullOrEmpty(text))
                return true;
            try
            {
                value = type == typeof(string) ? text : type == typeof(DateTime)
                    ? DateTime.Parse(text, CultureInfo.CurrentCulture)
                    : Convert.ChangeType(text.Replace('.', CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]), type, CultureInfo.CurrentCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>A filter-row operand changed: the band's filter for that column is rebuilt.</summary>
        internal void FilterCellChanged(UltraGridFilterCell cell)
        {
            FilterCellValueChanged?.Invoke(this, new FilterCellValueChangedEventArgs(cell));
            ColumnFilter filter = new ColumnFilter(cell.Column);
            object value = cell.Value;
            if (value != null && !(value is DBNull) && !(value is string s && s.Length == 0))
            {
                FilterComparisionOperator op = value is BlanksClass || value is NonBlanksClass ? FilterComparisionOperator.Equals : cell.FilterOperator;
                filter.FilterConditions.Add(new FilterCondition(cell.Column, op, value));
            }
            ApplyFilter(cell, filter);
        }

        /// <summary>Offers the column's new filter to BeforeRowFilterChanged and applies it unless cancelled.</summary>
        private void ApplyFilter(UltraGridCell cell, ColumnFilter filter)
        {
            BeforeRowFilterChangedEventArgs e = new BeforeRowFilterChangedEventArgs(filter);
            BeforeRowFilterChanged?.Invoke(this, e);
            if (e.Cancel)
                return;
            cell.Row.Band.ColumnFilters[cell.Column].CopyFrom(filter);
            DataChanged();
        }

        #endregion

        #region Display rows and painting

        private int RowHeight { get { return Font.Height + 6; } }

        /// <summary>With CellMultiLine and RowSizing.AutoFree a data row is as tall as its tallest cell's wrapped text.</summary>
        private int RowHeightOf(UltraGridRow row)
        {
            UltraGridOverride o = DisplayLayout.Override;
            if (o.CellMultiLine != DefaultableBoolean.True || o.RowSizing != RowSizing.AutoFree || !row.IsDataRow)
                return RowHeight;
            return VisibleColumns(row.Band).Select(c => TextRenderer.MeasureText(row.Cells[c].Text, Font,
                new Size(_ColumnRects.TryGetValue(c, out Rectangle r) ? r.Width : c.Width, 0), TextFormatFlags.WordBreak).Height + 6).Concat(new[] { RowHeight }).Max();
        }

        private bool ShowFilterRow
        {
            get { return !Rows.FilterRow.Hidden; }
        }

        internal static List<UltraGridColumn> VisibleColumns(UltraGridBand band)
        {
            return band.OrderedColumns.Where(c => !c.Hidden && (c.Group == null || !c.Group.Hidden)).ToList();
        }

        private IEnumerable<UltraGridRow> AllDataRows(UltraGridBand band)
        {
            return Walk(Rows, true).Where(r => r.Band == band && r.IsDataRow);
        }

        /// <summary>Rows in display order; with expandedOnly, only under expanded parents.</summary>
        private IEnumerable<UltraGridRow> Walk(RowsCollection rows, bool all)
        {
            foreach (UltraGridRow r in rows)
            {
                if (!all && !r.IsVisible)
                    continue;
                yield return r;
                if (r.IsGroupByRow)
                {
                    if (all || r.Expanded)
                        foreach (UltraGridRow c in Walk(((UltraGridGroupByRow)r).Rows, all))
                            yield return c;
                }
                else if ((all || r.Expanded) && r.ChildBands != null)
                {
                    foreach (UltraGridChildBand cb in r.ChildBands)
                        foreach (UltraGridRow c in Walk(cb.Rows, all))
                            yield return c;
                }
            }
        }

        /// <summary>The rows keyboard navigation walks: visible rows on screen order.</summary>
        private List<UltraGridRow> NavigableRows()
        {
            return Walk(Rows, false).ToList();
        }

        internal List<UltraGridRow> RowsOnScreen()
        {
            int y = (ShowFilterRow ? 2 : 1) * RowHeight;
            return NavigableRows().Skip(_TopRow).TakeWhile(r => (y += RowHeightOf(r)) <= ClientSize.Height).ToList();
        }

        internal void ScrollIntoView(UltraGridRow row)
        {
            List<UltraGridRow> rows = NavigableRows();
            for (UltraGridRow p = row.ParentRow; p != null; p = p.ParentRow)
                p.Expanded = true;
            rows = NavigableRows();
            int i = rows.IndexOf(row);
            if (i < 0)
                return;
            if (i < _TopRow)
                _TopRow = i;
            else
            {
                // The row becomes the last one shown, unless it already shows.
                int room = ClientSize.Height - (ShowFilterRow ? 2 : 1) * RowHeight - RowHeightOf(row), top = i;
                while (top > _TopRow && (room -= RowHeightOf(rows[top - 1])) >= 0)
                    top--;
                _TopRow = top;
            }
            Invalidate();
        }

        private Rectangle CellRect(UltraGridCell cell)
        {
            if (!_ColumnRects.TryGetValue(cell.Column, out Rectangle col))
                return Rectangle.Empty;
            int y;
            if (cell.Row.IsFilterRow)
                y = RowHeight;
            else
            {
                List<UltraGridRow> shown = RowsOnScreen();
                int i = shown.IndexOf(cell.Row);
                if (i < 0)
                    return Rectangle.Empty;
                y = (ShowFilterRow ? 2 : 1) * RowHeight + shown.Take(i).Sum(RowHeightOf);
            }
            return new Rectangle(col.X, y, col.Width, RowHeightOf(cell.Row));
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics g = pe.Graphics;
            IUIElementDrawFilter filter = DrawFilter;
            UltraGridOverride o = DisplayLayout.Override;
            int h = RowHeight;
            int width = ClientSize.Width - _VScroll.Width;
            UIElement main = new UIElement(this, ClientRectangle, null);
            DataAreaUIElement data = new DataAreaUIElement(this, ClientRectangle);
            RowColRegionIntersectionUIElement region = new RowColRegionIntersectionUIElement(this, ClientRectangle);
            main.Add(data);
            data.Add(region);

            _ColumnRects.Clear();
            List<UltraGridColumn> cols = VisibleColumns(Band0);
            int x = 0, total = cols.Sum(c => c.Width);
            foreach (UltraGridColumn col in cols)
            {
                // AutoFitStyle: the columns share the width in proportion, or the last one takes what is left.
                int w = col.Width;
                if (DisplayLayout.AutoFitStyle == AutoFitStyle.ResizeAllColumns)
                    w = col == cols[cols.Count - 1] ? width - x : col.Width * width / Math.Max(1, total);
                else if (DisplayLayout.AutoFitStyle == AutoFitStyle.ExtendLastColumn && col == cols[cols.Count - 1])
                    w = Math.Max(w, width - x);
                Rectangle r = new Rectangle(x, 0, w, h);
                _ColumnRects[col] = r;
                HeaderUIElement he = new HeaderUIElement(this, r, col);
                data.Add(he);
                Appearance ha = new Appearance { BackColor = SystemColors.Control };
                string arrow = col.SortIndicator == SortIndicator.Ascending ? " ▲" : col.SortIndicator == SortIndicator.Descending ? " ▼" : "";
                he.Draw(g, filter, ha, col.Header.Caption + arrow);
                x += w;
            }
            int y = h;
            if (ShowFilterRow)
            {
                DrawRow(g, filter, data, Rows.FilterRow, y, width);
                y += h;
            }
            List<UltraGridRow> all = NavigableRows();
            // As it shows a new source, the grid makes its first row the active one (the currency manager's position).
            if (_ActivateFirst && all.Count > 0)
            {
                _ActivateFirst = false;
                if (_ActiveRow == null)
                    _ActiveRow = all[0];
            }
            _VScroll.Maximum = Math.Max(0, all.Count - 1);
            _VScroll.LargeChange = Math.Max(1, ClientSize.Height / h - 1);
            _TopRow = Math.Min(_TopRow, Math.Max(0, all.Count - 1));
            _VScroll.Value = _TopRow;
            _Displayed = RowsOnScreen();
            foreach (UltraGridRow row in _Displayed)
            {
                DrawRow(g, filter, region, row, y, width);
                y += RowHeightOf(row);
            }
            MainElement = main;
        }

        private void DrawRow(Graphics g, IUIElementDrawFilter filter, UIElement parent, UltraGridRow row, int y, int width)
        {
            int h = RowHeightOf(row);
            int indent = 0;
            for (UltraGridRow p = row.ParentRow; p != null; p = p.ParentRow)
                indent += 16;
            RowUIElement re = new RowUIElement(this, new Rectangle(0, y, width, h), row);
            parent.Add(re);
            UltraGridOverride o = DisplayLayout.Override;
            // A selected row that is not the active one shows the system highlight (the default selected-row look).
            Appearance state = row.IsActiveRow ? o.ActiveRowAppearance : row.Selected ? new Appearance() : null;
            Appearance ra = new Appearance { BackColor = ResolveBack(row.Appearance, state, o.RowAppearance, BackColor) };
            ra.ForeColor = !row.Appearance.ForeColor.IsEmpty ? row.Appearance.ForeColor : ForeColor;
            if (row.IsGroupByRow)
            {
                re.Draw(g, filter, ra, new string(' ', indent / 8) + (row.Expanded ? "− " : "+ ") + row.Description);
                return;
            }
            re.Draw(g, filter, ra, null);
            foreach (UltraGridColumn col in VisibleColumns(row.Band))
            {
                Rectangle cr = _ColumnRects.TryGetValue(col, out Rectangle c0) && row.Band == Band0
                    ? new Rectangle(c0.X, y, c0.Width, h)
                    : new Rectangle(indent + VisibleColumns(row.Band).TakeWhile(c => c != col).Sum(c => c.Width), y, col.Width, h);
                UltraGridCell cell = row.Cells[col];
                CellUIElement ce = new CellUIElement(this, cr, cell);
                re.Add(ce);
                Appearance ca = new Appearance
                {
                    BackColor = ResolveBack(cell.Appearance, cell.IsActiveCell ? o.ActiveCellAppearance : null, col.CellAppearance, ra.BackColor),
                    ForeColor = !cell.Appearance.ForeColor.IsEmpty ? cell.Appearance.ForeColor : ra.ForeColor
                };
                string text = cell.Text;
                if (cell.StyleResolved == ColumnStyle.CheckBox && !(cell.Value is DBNull))
                    text = Convert.ToBoolean(cell.Value) ? "☑" : "☐";
                if (row.IsFilterRow && text.Length > 0)
                    text = "[" + ((UltraGridFilterCell)cell).FilterOperatorText() + "] " + text;
                ce.Draw(g, filter, ca, text, o.CellMultiLine == DefaultableBoolean.True);
            }
        }

        private static Color ResolveBack(Appearance own, Appearance state, Appearance column, Color fallback)
        {
            if (!own.BackColor.IsEmpty)
                return own.BackColor;
            if (state != null)
                return !state.BackColor.IsEmpty ? state.BackColor : SystemColors.Highlight;
            if (column != null && !column.BackColor.IsEmpty)
                return column.BackColor;
            return fallback;
        }

        #endregion

        #region Mouse and keyboard

        private UltraGridCell HitCell(Point p, out UltraGridRow row, out UltraGridColumn header)
        {
            row = null;
            header = null;
            int h = RowHeight;
            int index = p.Y / h;
            UltraGridColumn col = _ColumnRects.FirstOrDefault(kv => kv.Value.Left <= p.X && p.X < kv.Value.Right).Key;
            if (index == 0)
            {
                header = col;
                return null;
            }
            if (ShowFilterRow && index == 1)
            {
                row = Rows.FilterRow;
                return col != null ? row.Cells[col] : null;
            }
            // The data rows below, each as tall as it is drawn.
            int y = (ShowFilterRow ? 2 : 1) * h;
            row = _Displayed.FirstOrDefault(r => (y += RowHeightOf(r)) > p.Y);
            if (row == null)
                return null;
            return col != null && row.Cells != null && row.Band == col.Band ? row.Cells[col] : null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            UltraGridCell cell = HitCell(e.Location, out UltraGridRow row, out UltraGridColumn header);
            if (header != null && header.Header.CheckBoxVisibility == HeaderCheckBoxVisibility.Always)
            {
                // The header check box sets the column in every shown row of the band.
                List<UltraGridRow> rows = NavigableRows().Where(r => r.IsDataRow && r.Band == header.Band).ToList();
                bool value = !rows.All(r => r.Cells[header].Value is bool b && b);
                foreach (UltraGridRow r in rows)
                    if (AllowUpdate(r.Cells[header], value))
                        r.Cells[header].Value = value;
                return;
            }
            if (header != null)
            {
                if (DisplayLayout.Override.HeaderClickAction != HeaderClickAction.Select && header.SortIndicator != SortIndicator.Disabled)
                {
                    bool desc = header.SortIndicator == SortIndicator.Ascending;
                    if ((ModifierKeys & Keys.Control) == 0)
                        foreach (UltraGridColumn c in header.Band.SortedColumns.Cast<UltraGridColumn>().Where(c => !c.IsGroupByColumn).ToList())
                            header.Band.SortedColumns.Remove(c);
                    header.Band.SortedColumns.Add(header, desc, header.IsGroupByColumn);
                }
                return;
            }
            if (row == null)
                return;
            if (row.IsGroupByRow || (row.ChildBands != null && e.X < 12))
            {
                row.Expanded = !row.Expanded;
                ActiveRow = row;
                return;
            }
            if (!row.IsFilterRow)
            {
                if ((ModifierKeys & Keys.Control) == 0)
                    Selected.Rows.Clear();
                row.Selected = true;
            }
            if (cell != null)
                ActiveCell = cell;
            else
                ActiveRow = row;
            CellClickAction action = cell?.Column.CellClickAction ?? CellClickAction.Default;
            if (action == CellClickAction.Default)
                action = DisplayLayout.Override.CellClickAction;
            if (cell == null || !(row.IsFilterRow || action == CellClickAction.Edit || action == CellClickAction.EditAndSelectText))
                return;
            if (cell.StyleResolved == ColumnStyle.CheckBox && !row.IsFilterRow)
            {
                bool value = !(cell.Value is bool b && b);
                if (cell.CanEnterEditMode && AllowUpdate(cell, value))
                    cell.Value = value;
            }
            else
                EnterEdit();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            HitCell(e.Location, out UltraGridRow row, out UltraGridColumn header);
            if (row != null && row.IsDataRow)
                DoubleClickRow?.Invoke(this, new DoubleClickRowEventArgs(row));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            _TopRow = Math.Max(0, Math.Min(_VScroll.Maximum, _TopRow - Math.Sign(e.Delta) * 3));
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                // Left and Right are claimed as input keys, but OnKeyDown ignores them in this
                // stub, whereas the real grid's default key mappings move between cells.
                case Keys.Left:
                case Keys.Right:
                case Keys.Tab:
                case Keys.Enter:
                case Keys.Escape:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            List<UltraGridRow> rows = NavigableRows();
            int i = rows.IndexOf(_ActiveRow);
            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (i > 0) MoveTo(rows[i - 1], _ActiveCell?.Column);
                    break;
                case Keys.Down:
                    if (i + 1 < rows.Count) MoveTo(rows[i + 1], _ActiveCell?.Column);
                    break;
                case Keys.Tab:
                    PerformAction(e.Shift ? UltraGridAction.PrevCellByTab : UltraGridAction.NextCellByTab);
                    break;
                case Keys.Enter:
                    if (_Editor != null) ExitEdit(true); else EnterEdit();
                    break;
                case Keys.F2:
                    EnterEdit();
                    break;
                case Keys.Escape:
                    ExitEdit(false);
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        #endregion
    }
}
