// Stand-in for Infragistics.Documents.Excel: a workbook model saved as a real .xls or .xlsx file through NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// Keeps a workbook as sheets of rows and cells, each row and cell created on first access by
    /// its index. Save writes the workbook through NPOI as .xls (Excel97To2003, the default enum
    /// value) or as .xlsx. Save skips null and DBNull cells, writes numbers as doubles, gives dates
    /// a day.month.year hours:minutes style and writes any other value as its text.
    /// </summary>
    public enum WorkbookFormat
    {
        Excel97To2003,
        Excel2007
    }

    public class WorksheetCell
    {
        public object Value { get; set; }
    }

    public class WorksheetCellCollection
    {
        internal readonly SortedDictionary<int, WorksheetCell> Items = new SortedDictionary<int, WorksheetCell>();

        public WorksheetCell this[int index]
        {
            get
            {
                if (!Items.TryGetValue(index, out WorksheetCell cell))
                    Items[index] = cell = new WorksheetCell();
                return cell;
            }
        }
    }

    public class WorksheetRow
    {
        public WorksheetCellCollection Cells { get; } = new WorksheetCellCollection();
    }

    public class WorksheetRowCollection
    {
        internal readonly SortedDictionary<int, WorksheetRow> Items = new SortedDictionary<int, WorksheetRow>();

        public WorksheetRow this[int index]
        {
            get
            {
                if (!Items.TryGetValue(index, out WorksheetRow row))
                    Items[index] = row = new WorksheetRow();
                return row;
            }
        }
    }

    public class Worksheet
    {
        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        internal Workbook Workbook { get; }
        internal string Name { get; }
        public WorksheetRowCollection Rows { get; } = new WorksheetRowCollection();
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly List<Worksheet> _Sheets = new List<Worksheet>();
        private readonly Workbook _Workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            _Workbook = workbook;
        }

        internal int Count { get { return _Sheets.Count; } }
        internal Worksheet this[int index] { get { return _Sheets[index]; } }

        public Worksheet Add(string name)
        {
            Worksheet sheet = new Worksheet(_Workbook, name);
            _Sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return _Sheets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Sheets.GetEnumerator();
        }
    }

    public class Workbook
    {
        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
        }

        private WorkbookFormat CurrentFormat { get; set; }
        public WorksheetCollection Worksheets { get; }

        public void SetCurrentFormat(WorkbookFormat format)
        {
            CurrentFormat = format;
        }

        /// <summary>The row and column limits of the current format.</summary>
        internal int MaxRows { get { return CurrentFormat == WorkbookFormat.Excel97To2003 ? 65536 : 1048576; } }
        internal int MaxColumns { get { return CurrentFormat == WorkbookFormat.Excel97To2003 ? 256 : 16384; } }

        public void Save(string fileName)
        {
            IWorkbook wb = CurrentFormat == WorkbookFormat.Excel97To2003 ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ICellStyle dateStyle = wb.CreateCellStyle();
            dateStyle.DataFormat = wb.CreateDataFormat().GetFormat("dd.mm.yyyy hh:mm");
            if (Worksheets.Count == 0)
                Worksheets.Add("Sheet1");
            foreach (Worksheet ws in Worksheets)
            {
                ISheet sheet = wb.CreateSheet(ws.Name);
                foreach (var r in ws.Rows.Items)
                {
                    IRow row = sheet.CreateRow(r.Key);
                    foreach (var c in r.Value.Cells.Items)
                    {
                        object v = c.Value.Value;
                        if (v == null || v is DBNull)
                            continue;
                        ICell cell = row.CreateCell(c.Key);
                        switch (Type.GetTypeCode(v.GetType()))
                        {
                            case TypeCode.Boolean:
                                cell.SetCellValue((bool)v);
                                break;
                            case TypeCode.DateTime:
                                cell.SetCellValue((DateTime)v);
                                cell.CellStyle = dateStyle;
                                break;
                            case TypeCode.Byte:
                            case TypeCode.SByte:
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                            case TypeCode.Single:
                            case TypeCode.Double:
                            case TypeCode.Decimal:
                                cell.SetCellValue(Convert.ToDouble(v));
                                break;
                            default:
                                cell.SetCellValue(v.ToString());
                                break;
                        }
                    }
                }
            }
            using (FileStream fs = File.Create(fileName))
                wb.Write(fs);
        }
    }
}
