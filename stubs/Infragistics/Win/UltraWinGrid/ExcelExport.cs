// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport: writes the shown rows of a grid into a workbook.
using System;
using System.ComponentModel;
using System.Linq;
using Infragistics.Documents.Excel;

namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    public enum FileLimitBehaviour
    {
        ThrowException,
        TruncateData
    }

    public enum BandSpacing
    {
        Default,
        None,
        SingleRow
    }

    public class CellExportedEventArgs : EventArgs
    {
        internal CellExportedEventArgs(UltraGridColumn column, object value, Worksheet worksheet, int row, int col)
        {
            GridColumn = column;
            Value = value;
            CurrentWorksheet = worksheet;
            CurrentRowIndex = row;
            CurrentColumnIndex = col;
        }

        public UltraGridColumn GridColumn { get; }
        public object Value { get; }
        public Worksheet CurrentWorksheet { get; }
        public int CurrentRowIndex { get; }
        public int CurrentColumnIndex { get; }
    }

    public delegate void CellExportedEventHandler(object sender, CellExportedEventArgs e);

    /// <summary>
    /// This stub declares no RowExporting event and never creates these args, so handlers cannot
    /// skip rows during export, unlike the Infragistics exporter, which raises RowExporting before
    /// each row and leaves out any row whose handler sets Cancel.
    /// </summary>
    public class RowExportingEventArgs : CancelEventArgs
    {
        internal RowExportingEventArgs(UltraGridRow row)
        {
            GridRow = row;
        }

        public UltraGridRow GridRow { get; }
    }

    public class UltraGridExcelExporter : Component
    {
        private Worksheet _Sheet;
        private int _Row;

        public FileLimitBehaviour FileLimitBehaviour { get; set; }
        public BandSpacing BandSpacing { get; set; }

        public event CellExportedEventHandler CellExported;

        /// <summary>Exports into the workbook's first worksheet (made if there is none).</summary>
        public void Export(UltraGrid grid, Workbook workbook)
        {
            Export(grid, workbook.Worksheets.Count > 0 ? workbook.Worksheets[0] : workbook.Worksheets.Add("Sheet1"));
        }

        public void Export(UltraGrid grid, Worksheet worksheet)
        {
            grid.UpdateData();
            _Sheet = worksheet;
            _Row = 0;
            WriteHeader(grid.DisplayLayout.Bands[0], 0);
            WriteRows(grid.Rows, 0);
        }

        private bool Full
        {
            get
            {
                if (_Row < _Sheet.Workbook.MaxRows)
                    return false;
                if (FileLimitBehaviour == FileLimitBehaviour.TruncateData)
                    return true;
                throw new InvalidOperationException("Worksheet row limit reached");
            }
        }

        private void WriteHeader(UltraGridBand band, int indent)
        {
            if (Full)
                return;
            int c = indent;
            foreach (UltraGridColumn col in UltraGrid.VisibleColumns(band))
                if (c < _Sheet.Workbook.MaxColumns)
                    _Sheet.Rows[_Row].Cells[c++].Value = col.Header.Caption;
            _Row++;
        }

        private void WriteRows(RowsCollection rows, int indent)
        {
            foreach (UltraGridRow row in rows)
            {
                if (row.Hidden || row.IsFilteredOut || Full)
                    continue;
                if (row.IsGroupByRow)
                {
                    _Sheet.Rows[_Row++].Cells[indent].Value = row.Description;
                    WriteRows(((UltraGridGroupByRow)row).Rows, indent + 1);
                    continue;
                }
                int c = indent;
                foreach (UltraGridColumn col in UltraGrid.VisibleColumns(row.Band))
                {
                    if (c >= _Sheet.Workbook.MaxColumns)
                        break;
                    UltraGridCell cell = row.Cells[col];
                    object value = cell.Value;
                    if (col.ValueList != null && !(value is DBNull) && value != null)
                        value = cell.Text;
                    _Sheet.Rows[_Row].Cells[c].Value = value is DBNull ? null : value;
                    CellExported?.Invoke(this, new CellExportedEventArgs(col, value, _Sheet, _Row, c));
                    c++;
                }
                _Row++;
                if (row.ChildBands == null)
                    continue;
                foreach (UltraGridChildBand child in row.ChildBands)
                {
                    if (!child.Rows.Any(r => !r.Hidden && !r.IsFilteredOut))
                        continue;
                    WriteHeader(child.Band, indent + 1);
                    WriteRows(child.Rows, indent + 1);
                    if (BandSpacing == BandSpacing.SingleRow)
                        _Row++;
                }
            }
        }
    }
}
