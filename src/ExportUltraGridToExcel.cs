/*
 * Exports one UltraGrid, or a set of grids, to an Excel file the user picks in a save dialog.
 * Export shows the dialog and, optionally, a wait control. It packs the grid and converter, or the
 * grid dictionary, into ThExportExcelArgs and calls bgw_DoWork directly. For one grid, rows that
 * are not wanted are hidden first. ExportToExcel then shows one page of rows at a time, each page
 * at most a per-format cap, exports each page to its own worksheet and unhides all rows in
 * between. For several grids, each grid becomes one worksheet without paging. The exporter gets
 * the grid itself, so Hidden flags decide what is written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Documents.Excel;
using Infragistics.Win.UltraWinGrid;
using System.ComponentModel;
using System.Text;
using ZvitInterface;
using ZvitInterface.RstCommon;
using ZvitInterface.Rst;
using ZvitData;
using ZvitShared.Client;

namespace ZvitClientInterface
{
    /// <summary>
    /// An instance is built either for one grid or for a dictionary of grids, never both; Export
    /// branches on which field is set.
    /// </summary>
    public class ExportUltraGridToExcel
    {
        /// <summary>
        /// Set only by the grid constructors; stays null when the instance is built from a
        /// dictionary.
        /// </summary>
        private UltraGrid grid = null;
        /// <summary>
        /// Maps each grid to the name of its worksheet; only the dictionary constructor sets it.
        /// </summary>
        private readonly Dictionary<UltraGrid, String> grids = null;
        /// <summary>
        /// When true, Export shows the main window's wait control during the export. The
        /// one-argument grid constructor turns it on; the dictionary constructor turns it off.
        /// </summary>
        private bool enableWait;
        /// <summary>
        /// This flag and expAllWithoutFiltered steer HideRowsWichWillNotExport; when both are set,
        /// onlySelected takes precedence.
        /// </summary>
        private bool onlySelected;
        private bool expAllWithoutFiltered;

        /// <summary>
        /// Per-worksheet row caps. ExportToExcel uses the first when the file extension is exactly
        /// ".xls" and the second otherwise.
        /// </summary>
        private int max_rows_ver97 = 65535;
        private int max_rows_verNEW = 1048574;
        /// <summary>
        /// Paging state written by ExportToExcel. bgw_DoWork reads cntPage afterwards to decide
        /// whether to add the several-sheets note.
        /// </summary>
        private int cntPage = 0;
        private int rowFrom = 0;
        private int rowsExp = 0;

        public ExportUltraGridToExcel(Dictionary<UltraGrid, String> grids)
        {
            this.grids = grids;
            enableWait = false;
            onlySelected = false;
            expAllWithoutFiltered = false;
        }
        public ExportUltraGridToExcel(UltraGrid grid)
            : this(grid, true)
        {

        }
        public ExportUltraGridToExcel(UltraGrid grid, bool enableWait)
            : this(grid, enableWait, false)
        {

        }

        public ExportUltraGridToExcel(UltraGrid grid, bool enableWait, bool onlySelected)
            : this(grid, enableWait, onlySelected, false)
        {

        }

        public ExportUltraGridToExcel(UltraGrid grid, bool enableWait, bool onlySelected, bool expAllWithoutFiltered)
        {
            this.grid = grid;
            this.enableWait = enableWait;
            this.onlySelected = onlySelected;
            this.expAllWithoutFiltered = expAllWithoutFiltered;
        }

        public void Export()
        {
            Export(null);
        }

        /// <summary>
        /// Does nothing when there is nothing to export or the dialog is cancelled. Because
        /// &amp;&amp; binds tighter than ||, the test reads as (grid with rows) or (non-empty
        /// dictionary).
        /// </summary>
        public void Export(ExportCellValueConvertHandler convertHandler)
        {
            if (grid != null && grid.Rows.Count > 0 || grids != null && grids.Count > 0)
            {
                using (SaveFileDialog sf = new SaveFileDialog())
                {
                    sf.DefaultExt = "xls";
                    // The chosen extension later decides both the workbook format and the
                    // per-sheet row cap.
                    sf.Filter = "Excel files (*.xls)|*.xls|Excel files (*.xlsx)|*.xlsx";
                    
                    if (sf.ShowDialog() == DialogResult.OK)
                    {
                        if (grid != null)
                        {
                            // The single-grid path reads the target file name back from Tag in
                            // bgw_DoWork, because its ThExportExcelArgs carries no file name. Any
                            // earlier Tag value is overwritten.
                            grid.Tag = sf.FileName;
                        }
                        object bgw_this = null;
                        try
                        {
                            if (enableWait)
                            {
                                // Refresh paints the wait control at once, because the export
                                // below runs on this same thread and would keep it from being
                                // painted.
                                bgw_this = Client.Globals.MainWindow.ShowWait(Properties.Resource.Waiting);
                                (bgw_this as UserControl).Refresh();
                            }

                            ThExportExcelArgs arg;
                            if (grid != null)
                            {
                                arg = new ThExportExcelArgs(grid, convertHandler);
                            }
                            else
                            {
                                arg = new ThExportExcelArgs(grids, sf.FileName);
                            }
                            // Called directly rather than through a worker, so the whole export
                            // runs synchronously here. bgw_DoWork shows its own error and success
                            // messages.
                            bgw_DoWork(null, new DoWorkEventArgs(arg));
                        }
                        finally
                        {
                            // Runs in finally, so the wait control is hidden even when the export
                            // throws.
                            if (bgw_this != null)
                            {
                                Client.Globals.MainWindow.HideWait(bgw_this);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Pages the grid's visible rows: each page is shown alone through Hidden flags, exported,
        /// and then all rows are unhidden. Example: 70000 visible rows written to a .xls file give
        /// cntPage 2, with 65535 rows on the first sheet and 4465 on Sheet2.
        /// </summary>
        private void ExportToExcel(UltraGridExcelExporter exclExp, UltraGrid grid, String fileName)
        {
            // Takes the text from the last dot on, for example ".xlsx". A name without a dot makes
            // Substring throw. The Equals below is case-sensitive, so ".XLS" gets the larger cap
            // and the 2007 format.
            String extension = fileName.Substring(fileName.LastIndexOf("."));
            int maxRows = extension.Equals(".xls") ? max_rows_ver97 : max_rows_verNEW;

            int cntVisbleRows = 0;
            int maxRowsCountAll = 0;
            // Visible rows are counted at every level, group-by rows included, which matches the
            // numbering in ShowCurRowsToExportRecursive.
            foreach (UltraGridRow row in grid.Rows)
            {
                cntVisbleRows = cntVisbleRows + CountVisibleRows(row);
            }
            maxRowsCountAll = cntVisbleRows;
                
            double cntPgs = ((double)cntVisbleRows / (double)maxRows);

            // Rounds the quotient up, so any remainder adds a page. Zero visible rows give zero
            // pages, and the loop is skipped before Save.
            cntPage = ((double)((int)cntPgs) != cntPgs) ? ((int)cntPgs) + 1 : (int)cntPgs;

            int maxRowsRemain = maxRowsCountAll;

            // Reset so that a second export with the same instance starts again from the first
            // row.
            rowFrom = 0;
            rowsExp = 0;

            Workbook workbook = new Workbook();

            if (extension.Equals(".xls"))
            {
                workbook.SetCurrentFormat(WorkbookFormat.Excel97To2003);
            }
            else
            {
                workbook.SetCurrentFormat(WorkbookFormat.Excel2007);   
            }
            for (int i = 0; i < cntPage; i++)
            {
                // Every page takes the full cap except the last, which takes whatever remains.
                rowsExp = maxRows < maxRowsRemain ? maxRows : maxRowsRemain;

                ShowCurRowsToExport(grid, rowFrom, rowsExp);
                // For the first page the exporter writes into the workbook itself. Later pages get
                // a new worksheet named from i + 1, so Sheet2, Sheet3 and so on.
                if (i == 0)
                {
                    exclExp.Export(grid, workbook);
                }
                else
                {
                    Worksheet workSheet = workbook.Worksheets.Add("Sheet" + (i + 1).ToString());
                    exclExp.Export(grid, workSheet);
                }
                // Needed before the next page. Rows hidden for this page would otherwise fail the
                // !row.Hidden test, take no index and shift the next page's window.
                VisibleAllRows(grid);

                rowFrom = rowFrom + rowsExp;
                maxRowsRemain = maxRowsRemain - rowsExp;
            }
            workbook.Save(fileName);
        }


        /// <summary>
        /// Counts the row when it is not hidden, plus, recursively, every visible row in its child
        /// bands. Children of a hidden row are still visited.
        /// </summary>
        private int CountVisibleRows(UltraGridRow row)
        {
            if (row == null) return 0;
            int count = !row.Hidden ? 1 : 0;
            // if no child bands or nested rows => end of branch
            if (row.ChildBands != null)
            {
                foreach (UltraGridChildBand band in row.ChildBands)
                {
                    // Null bands or null row collections are skipped rather than dereferenced.
                    if (band == null || band.Rows == null) continue;
                    foreach (UltraGridRow child in band.Rows.Cast<UltraGridRow>())
                    {
                        count = count + CountVisibleRows(child);
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Numbers the rows of the whole grid in tree order with one shared index. Only data rows
        /// with index from "from" up to but excluding from + count are shown.
        /// </summary>
        private void ShowCurRowsToExport(UltraGrid grid, int from, int count)
        {
            int indx=0;
            
            foreach (UltraGridRow rw in grid.Rows)
            {
                // The index is passed by ref and shared by all top-level rows, so numbering
                // continues from one root's subtree into the next.
                ShowCurRowsToExportRecursive(rw, ref indx, from, from + count);
            }
            rowsExp = count;
        }
        /// <summary>
        /// Example with from 0 and to 3. Group row G takes index 0 and its children A, B and C take
        /// 1, 2 and 3. A and B are shown, C is hidden, and G stays shown, so exactly three visible
        /// rows are exported.
        /// </summary>
        private void ShowCurRowsToExportRecursive(UltraGridRow row, ref int index, int from, int to)
        {
            if (row == null) return;
            // Group-by rows take an index too, as CountVisibleRows counts them; their visibility
            // is decided below from their children.
            if (row.IsGroupByRow && !row.Hidden)
            {
                index++;
            }
            // Data rows that are already hidden are skipped here: they take no index and keep
            // their Hidden flag.
            if (!row.IsGroupByRow && !row.Hidden)
            {
                // The window is half-open, so index to itself falls outside and is hidden.
                if (index >= from && index < to)
                {
                    row.Hidden = false;
                }
                else
                {
                    row.Hidden = true;
                }
                index++;
            }
            // if no child bands or nested rows => end of branch
            if (row.ChildBands != null)
            {
                foreach (UltraGridChildBand band in row.ChildBands)
                {
                    if (band == null || band.Rows == null) continue;
                    foreach (UltraGridRow rowChild in band.Rows.Cast<UltraGridRow>())
                    {
                        ShowCurRowsToExportRecursive(rowChild, ref index, from, to);
                    }
                }
            }

            // Runs after the children have been processed, so their Hidden flags are final.
            // all_hidden becomes true as soon as one direct child is visible, and the group row is
            // then shown. A group row whose children are all hidden is itself hidden.
            if (row.IsGroupByRow)
            {
                bool  all_hidden = false;

                // check childs visibility
                if (row.ChildBands != null)
                {
                    foreach (UltraGridChildBand band in row.ChildBands)
                    {
                        if (band == null || band.Rows == null) continue;
                        foreach (UltraGridRow rowChild in band.Rows.Cast<UltraGridRow>())
                        {
                            if (!rowChild.Hidden)
                            {
                                all_hidden = true;
                                break;
                            }
                        }
                    }
                }
                if (all_hidden)
                {
                    row.Hidden = false;
                }
                else
                {
                    row.Hidden = true;
                }
            }
        }


        /// <summary>
        /// Необходимо скрыть строки которые мне не нужно экспортировать
        /// так как я не использую даные параметры при передачи грида,
        /// а использую напрямую грид.
        /// </summary>
        private bool HideRowsWichWillNotExport(UltraGrid grid)
        {
            // The result tells the caller whether to unhide rows after the export.
            bool rowsWasHidden = false;
            if (onlySelected || expAllWithoutFiltered)
            {
                // Only top-level rows are examined, plus, for group-by rows, the rows of the first
                // child band; deeper levels are not touched.
                foreach (UltraGridRow row in grid.Rows)
                {
                    // Stays true only when every child was hidden, or when there are no children,
                    // in which case the group row is hidden too.
                    bool allRowHidden = true;
                    if (onlySelected)
                    {
                        if (row.IsGroupByRow)
                        {
                            // A group-by row that is itself selected or active keeps all its
                            // children. Otherwise each child that is neither active nor selected
                            // is hidden.
                            if (!row.Selected && !row.IsActiveRow)
                            {
                                foreach (UltraGridRow childRow in row.ChildBands[0].Rows)
                                {
                                    if (!childRow.IsActiveRow && !childRow.Selected)
                                    {
                                        rowsWasHidden = true;
                                        childRow.Hidden = true;
                                    }
                                    else
                                    {
                                        allRowHidden = false;
                                    }
                                }
                                if (allRowHidden)
                                {
                                    rowsWasHidden = true;
                                    row.Hidden = true;
                                }
                            }
                        }
                        else if (!row.IsActiveRow && !row.Selected)
                        {
                            rowsWasHidden = true;
                            row.Hidden = true;
                        }
                    }
                    else if (expAllWithoutFiltered)
                    {
                        // Every top-level row gets Hidden = IsFilterRow, so filter rows are hidden
                        // and all other rows are shown. In this mode the method reports true as
                        // soon as there is any row.
                        rowsWasHidden = true;
                        row.Hidden = row.IsFilterRow;
                    }
                }
            }
            return rowsWasHidden;
        }

        /// <summary>
        /// Unhides the rows at every level of the tree, group-by rows and child bands included.
        /// </summary>
        private void VisibleAllRows(UltraGrid grid)
        {
            foreach (UltraGridRow row in grid.Rows)
            {
                VisibleAllRows(row);
            }
        }

        /// <summary>
        /// Depth-first: all descendants are unhidden before the row itself.
        /// </summary>
        private void VisibleAllRows(UltraGridRow row)
        {
            if (row.ChildBands != null)
            {
                foreach (UltraGridChildBand band in row.ChildBands)
                {
                    foreach (UltraGridRow childRow in band.Rows)
                    {
                        VisibleAllRows(childRow);
                    }
                }
            }
            row.Hidden = false;
        }

        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
				MsgBox.Show(String.Format(Properties.Resource.ExpError, e.Error.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
				MsgBox.Show(Properties.Resource.ExpOK, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Does the actual export for both paths. If the argument is not a ThExportExcelArgs, arg
        /// is null, and the resulting exception lands in the outer catch as an ExpError message.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ThExportExcelArgs arg = e.Argument as ThExportExcelArgs;
                UltraGrid grid = arg.Grid;
                Dictionary<UltraGrid, String> grids = arg.Grids;
                StringBuilder messWarn = new StringBuilder();
                // The single-grid path needs a file name in Tag, which Export sets. With no Tag or
                // an empty name, nothing is exported and no message appears.
                if (grid != null && grid.Tag != null)
                {
                    String fileName = grid.Tag.ToString();

                    if (!String.IsNullOrEmpty(fileName))
                    {
                        using (UltraGridExcelExporter exclExp = new UltraGridExcelExporter())
                        {
                            try
                            {
                                if (arg.ExportHandler != null)
                                {
                                    // The converter wrapper is attached only for this export and
                                    // removed again in finally, on success and on failure alike.
                                    exclExp.CellExported += arg.ExportHandler;
                                }
                                // These exporter settings are made before any row is written.
                                // ExportToExcel also pages rows itself against the per-sheet caps.
                                exclExp.FileLimitBehaviour = FileLimitBehaviour.TruncateData;
                                exclExp.BandSpacing = BandSpacing.SingleRow;

                                // Hides unwanted rows in the grid itself, because the exporter
                                // writes whatever is visible.
                                bool resort = HideRowsWichWillNotExport(grid);

                                ExportToExcel(exclExp, grid, fileName);

                                if (resort)
                                {
                                    VisibleAllRows(grid);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors in this path are shown here, and the return below skips
                                // the success message. An IOException gets its own text. An
                                // InvalidOperationException whose message is exactly
                                // "Excel.Application" gets a text chosen by
                                // ResourceLifeTimeManager.IsNetRealization.
                                if (ex is IOException)
                                {
                                    MsgBox.Show("Файл заблоковано іншим процесом.", 
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else if (ex is InvalidOperationException && ex.Message == "Excel.Application")
                                {
                                    if (ResourceLifeTimeManager.IsNetRealization)
                                    {
                                        MsgBox.Show("Не встановлено Microsoft Excel на сервері Miveno.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        MsgBox.Show("Не встановлено Microsoft Excel.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                                else
                                {
                                    MsgBox.Show("Виникла помилка" + Environment.NewLine + ex.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }

                                return;
                            }
                            finally
                            {
                                if (arg.ExportHandler != null)
                                {
                                    exclExp.CellExported -= arg.ExportHandler;
                                }
                            }
                        }
                        // cntPage still holds the page count from ExportToExcel; above one page, a
                        // note about the extra sheets is appended.
                        MsgBox.Show(
                            "Експорт в Excel завершено успішно." + ((cntPage > 1) ? "\nУ файлі створено декілька аркушів так як перевищений ліміт записів для одного аркуша." : ""), 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Information);
                    }
                }
                else if (grids != null && grids.Count > 0)
                {
                    // Multi-grid path: one workbook, one worksheet per grid, no paging.
                    // EndsWith(".xls") is false for ".xlsx", so that extension selects Excel2007.
                    Workbook book = new Workbook();
                    book.SetCurrentFormat(arg.fileName.EndsWith(".xls") ? WorkbookFormat.Excel97To2003 : WorkbookFormat.Excel2007);

                    using (UltraGridExcelExporter exclExp = new UltraGridExcelExporter())
                    {
                        try
                        {
                            // A ThExportExcelArgs built from a dictionary never sets
                            // ExportHandler, so no cell converter runs on this path.
                            if (arg.ExportHandler != null)
                            {
                                exclExp.CellExported += arg.ExportHandler;
                            }
                            exclExp.FileLimitBehaviour = FileLimitBehaviour.TruncateData;
                            exclExp.BandSpacing = BandSpacing.SingleRow;

                            foreach (var grd in grids)
                            {
                                // The sheet is named by the dictionary value for that grid.
                                Worksheet sheet = book.Worksheets.Add(grd.Value);
                                // Each grid's unwanted rows are hidden only for its own export and
                                // unhidden straight after it.
                                bool wasResort = HideRowsWichWillNotExport(grd.Key);

                                exclExp.Export(grd.Key, sheet);

                                if (wasResort)
                                {
                                    VisibleAllRows(grd.Key);
                                }
                            }
                        }
                        finally
                        {
                            if (arg.ExportHandler != null)
                            {
                                exclExp.CellExported -= arg.ExportHandler;
                            }
                        }
                    }

                    // Saved after the exporter is disposed; an error here reaches the outer catch
                    // below.
                    book.Save(arg.fileName);
                    // messWarn is still empty, so the message is the save text, a line break and
                    // the file name.
                    messWarn.Insert(0, ZvitInterface.Doc.DocEdit.SaveExpFileMess + "\r\n" + arg.fileName);
                    MsgBox.Show(messWarn.ToString(), Client.Globals.PrgName);
                }
            }
            catch (MissingMethodException)
            {
                // A MissingMethodException opens a form with a link resource chosen by whether the
                // OS is 64-bit.
                FormLinkLabel.ShowForm(Properties.Resource.ErrNotInstalFramework, Utils.CheckIs64bitOS() ? Properties.Resource.PathNetSP2x64 : Properties.Resource.PathNetSP2x86);
            }
            catch (Exception ex)
            {
				MsgBox.Show(String.Format(Properties.Resource.ExpError, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void exclExp_RowExporting(object sender, RowExportingEventArgs e)
        {
            if (onlySelected || expAllWithoutFiltered)
            {
                UltraGridRow row = ((UltraGrid)e.GridRow.Band.Layout.Grid).GetRowFromPrintRow(e.GridRow);
                if (onlySelected)
                {
                    if (row.ParentRow != null && row.ParentRow.IsGroupByRow
                        && (row.ParentRow.Selected || row.ParentRow.IsActiveRow))
                    {
                        e.Cancel = false;
                        return;
                    }
                    if (!row.IsActiveRow && !row.Selected)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                if (expAllWithoutFiltered)
                {
                    e.Cancel = !row.IsFilterRow;
                }
            }
        }
    }

    /// <summary>
    /// Carries either a grid with an optional cell converter, or a grid dictionary with a file
    /// name, into bgw_DoWork.
    /// </summary>
    internal class ThExportExcelArgs
    {
        public UltraGrid Grid;
        public String fileName { get; set; }
        public Dictionary<UltraGrid, String> Grids { get; set; }
        /// <summary>
        /// Set only when a converter is given; bgw_DoWork attaches it to the exporter's
        /// CellExported event.
        /// </summary>
        public CellExportedEventHandler ExportHandler;

        public ThExportExcelArgs(UltraGrid grid) : this(grid, null) { }
        public ThExportExcelArgs(UltraGrid grid, ExportCellValueConvertHandler handler)
        {
            Grid = grid;
            if (handler != null)
            {
                // Wraps the converter. When it reports handled, the cell just written in the
                // current worksheet is overwritten with the converted value; otherwise the
                // exported value stays.
                ExportHandler += (sender, args) =>
                {
                    bool handled;
                    // The converter receives the column key and the exported value, and must set
                    // handled through its out parameter.
                    Object value = handler(args.GridColumn.Key, args.Value, out handled);
                    if (handled)
                    {
                        args.CurrentWorksheet.Rows[args.CurrentRowIndex].Cells[args.CurrentColumnIndex].Value = value;
                    }
                };
            }
        }
        /// <summary>
        /// Sets neither Grid nor ExportHandler, so bgw_DoWork takes the multi-grid path without
        /// conversion.
        /// </summary>
        public ThExportExcelArgs(Dictionary<UltraGrid, String> grids, String fileName)
        {
            Grids = grids;
            this.fileName = fileName;
        }
    }
}
