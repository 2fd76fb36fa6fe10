/*
 * A dialog for editing a grid configurator's column table (DtController on GridController). The
 * user can toggle column visibility, reorder rows, reset to defaults and save. The constructor
 * binds the grid to DtController and keeps a copy of it. If the form closes with any result other
 * than OK, the table is restored from that copy, the hide-empty checkbox is reset and
 * RollBackBands is called. Reordering works in one of two ways. When RstCommonConfigUsed is set,
 * Pos values are swapped in the grid and the rows are re-sorted by GrpKey and Pos. Otherwise
 * GridController moves the row and the grid is rebound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.Misc;
using ZvitInterface;
using Common.UI;
using ZvitClientInterface.Client;
using System.Data;
using Infragistics.Win;
using DevExpress.XtraEditors;

namespace ZvitClientInterface
{

    /// <summary>
    /// Форма конфигуратора табличной части
    /// </summary>
    public class FormGridController : FormZBase
    {
        private GridController _gridController;
        /// <summary>
        /// Maps toolbar tool keys to the image names that MenuUtils.ChangeImagesForToolBar applies
        /// to those tools.
        /// </summary>
        private static Dictionary<string, string> _customRes = new Dictionary<string, string>()
        {
            { "ButtonToolSave", "save" },
            { "ButtonToolUp", "move_up" },
            { "ButtonToolDown", "move_down" },
            { "ButtonToolDefault", "to_default" }
        };
        /// <summary>
        /// Copy of DtController taken in the constructor; FormClosing merges it back when the
        /// dialog is not confirmed with OK.
        /// </summary>
        DataTable _controllerDataReserved;
        /// <summary>
        /// Checkbox state captured in Shown, so a cancelled dialog restores whatever the caller set
        /// before showing the form.
        /// </summary>
        private bool HideEmptyColumnsLastValue;
        public FormGridController()
        {
            InitializeComponent();

            // Сторона клиента пока не умеет в стили.
            if (Globals.InteropMode != PrgInteropMode.Server)
                CustomControls.SetButtonsStyle(ubtCancel);

            // Space toggles visibility of the rows chosen in UGController_KeyDown.
            UGController.KeyDown += UGController_KeyDown;
            MenuUtils.ChangeImagesForToolBar(this.TBar, _customRes);

            // костыль для borland control'а 
            var ut = TBar.Toolbars["UltraToolbar1"];
            // The toolbar is looked up by key, so a missing toolbar is skipped rather than
            // dereferenced.
            if (ut != null)
            {
                ut.Settings.HotTrackAppearance = new Infragistics.Win.Appearance()
                {
                    BackColor = Color.Transparent
                };
                ut.Settings.PressedAppearance = new Infragistics.Win.Appearance()
                {
                    BackColor = Color.Transparent
                };
            }
        }
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="gridController">конфигуратор таблицы</param>
        public FormGridController(GridController gridController)  : this()
        {
            _gridController = gridController;

            // An empty table is filled before the snapshot below, so cancelling restores the
            // generated rows, not an empty table.
            if (_gridController.DtController.Rows.Count == 0)
                _gridController.CreateDTController(false);

            // Clone copies only the schema and Merge then copies the rows, so later edits to
            // DtController do not touch the reserve.
            _controllerDataReserved = _gridController.DtController.Clone();
            _controllerDataReserved.Merge(_gridController.DtController);
            UGController.DataSource = _gridController.DtController;

            // Sorting by GrpKey first keeps the rows of each group together.
            if (_gridController.DtController.Columns.Contains("Group"))
                UGController.DisplayLayout.Bands[0].SortedColumns.Add("GrpKey", false);

            // Pos is added after GrpKey, so it orders rows within a group; this is the order the
            // up/down buttons change in this mode.
            if (gridController.RstCommonConfigUsed)            
                UGController.DisplayLayout.Bands[0].SortedColumns.Add("Pos", false);

            MenuUtils.ChangeImagesForToolBar(this.TBar, _customRes);
        }

        /// <summary>
        /// обработка нажатия кнопок на панели
        /// </summary>
        /// <param name="sender">вызвавший событие элемент</param>
        /// <param name="e">аргумент события</param>
        private void ultraToolbarsManager1_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // Index is taken before any move, so focus can later follow the moved row; an active
            // row is required here.
            int index = UGController.ActiveRow.Index;
            string key = e.Tool.Key;
            switch (key)
            {
                case "ButtonToolSave":
                    {
                        Save();
                        break;
                    }
                case "ButtonToolDefault":
                    {
                        // Resetting may replace the table's contents, so the grid is rebound to
                        // show them.
                        _gridController.DefaultDTController();
                        UGController.DataSource = _gridController.DtController;
                        break;
                    }
                case "ButtonToolUp":
                    {
                        // Pending edits are saved before the move, so a move never drops an
                        // unsaved change.
                        Save();

                        if (_gridController.RstCommonConfigUsed)
                        {
                            // The first row has no predecessor to swap with.
                            if (UGController.ActiveRow.Index > 0)
                            {
                                UltraGridRow prevRow = UGController.ActiveRow;

                                object cloneVal = prevRow.Cells["Pos"].Value;
                                UltraGridRow nextRow = UGController.Rows[UGController.ActiveRow.Index - 1];
                                // Moves never cross groups: with GrpKey values A, A, B, moving the
                                // B row up compares B with A and returns. That return also skips
                                // the reactivation below.
                                if ((prevRow.Band.Columns.Exists("GrpKey")))
                                {
                                    if (prevRow.Cells["GrpKey"].Value?.ToString() != nextRow.Cells["GrpKey"].Value?.ToString())
                                        return;
                                }

                                // Swapping Pos values: an active row at Pos 3 above-neighbour Pos
                                // 2 ends with 2, and the neighbour with 3.
                                prevRow.Cells["Pos"].Value = nextRow.Cells["Pos"].Value;
                                nextRow.Cells["Pos"].Value = cloneVal;

                                // Clearing and re-adding the sort columns makes the grid re-sort,
                                // so the swapped rows change places on screen.
                                UGController.DisplayLayout.Bands[0].SortedColumns.Clear();

                                if (UGController.DisplayLayout.Bands[0].Columns.Exists("GrpKey"))
                                    UGController.DisplayLayout.Bands[0].SortedColumns.Add("GrpKey", false);

                                UGController.DisplayLayout.Bands[0].SortedColumns.Add("Pos", false);
                            }
                        }
                        else
                        {
                            // GridController moves the row identified by its key and band key; the
                            // rebind shows the new order.
                            _gridController.DTControllerUpRow((UGController.ActiveRow.Cells["key"].Value).ToString(), (UGController.ActiveRow.Cells["BandKey"].Value).ToString());                        
                            UGController.DataSource = _gridController.DtController;
                        }

                        // The moved row is now one position higher, so index - 1 is activated; row
                        // 0 cannot move and stays active.
                        if (index == 0)
                            UGController.Rows[index].Activate();
                        else
                            UGController.Rows[index - 1].Activate();
                        break;
                    }
                case "ButtonToolDown":
                    {
                        Save();

                        if (_gridController.RstCommonConfigUsed)
                        {
                            // The last row has no successor to swap with.
                            if (UGController.ActiveRow.Index < UGController.Rows.Count - 1)
                            {
                                UltraGridRow prevRow = UGController.ActiveRow;

                                object cloneVal = prevRow.Cells["Pos"].Value;
                                UltraGridRow nextRow = UGController.Rows[UGController.ActiveRow.Index + 1];
                                if ((prevRow.Band.Columns.Exists("GrpKey")))
                                {
                                    if (prevRow.Cells["GrpKey"].Value?.ToString() != nextRow.Cells["GrpKey"].Value?.ToString())
                                        return;
                                }

                                prevRow.Cells["Pos"].Value = nextRow.Cells["Pos"].Value;
                                nextRow.Cells["Pos"].Value = cloneVal;

                                // Commits the swapped Pos values to the data source before the
                                // re-sort reads them.
                                UGController.UpdateData();

                                UGController.DisplayLayout.Bands[0].SortedColumns.Clear();

                                if (UGController.DisplayLayout.Bands[0].Columns.Exists("GrpKey"))
                                    UGController.DisplayLayout.Bands[0].SortedColumns.Add("GrpKey", false);

                                UGController.DisplayLayout.Bands[0].SortedColumns.Add("Pos", false);
                            }
                        }
                        else
                        {
                            _gridController.DTControllerDownRow((UGController.ActiveRow.Cells["key"].Value).ToString(), (UGController.ActiveRow.Cells["BandKey"].Value).ToString());
                            UGController.DataSource = _gridController.DtController;
                        }

                        // Mirror of the up case: the moved row sits at index + 1 unless it was
                        // already last.
                        if (index == UGController.Rows.Count - 1)
                            UGController.Rows[index].Activate();
                        else
                            UGController.Rows[index+1].Activate();
                        break;
                    }
            }
        }

        /// <summary>
        /// сохраняет конфиг грида
        /// </summary>
        private void Save()
        {
            // UpdateData commits any cell still in edit mode, such as a toggled checkbox, before
            // the table is saved.
            UGController.UpdateData();
            _gridController.SaveDTController();
            // The view is saved only outside common-config mode.
            if (!_gridController.RstCommonConfigUsed)
                _gridController.SaveView();
        }

        private void FormGridController_Shown(object sender, EventArgs e)
        {
            // Places the checkbox at the right end of the top dock area, 10 px from the edge,
            // centred vertically. For example, Top 0, height 35 and checkbox height 20 give y = 0
            // + 17 - 10 = 7. Left 0, width 498 and checkbox width 290 give x = 198.
            if (TBar.Tools.Count > 0)
            {
                int formWidth = _header_Toolbars_Dock_Area_Left.Left;
                int panelWidth = _header_Toolbars_Dock_Area_Top.Width;
                int x = formWidth + panelWidth - uceCheckEmpty.Width - 10;
                int formHeight = _header_Toolbars_Dock_Area_Top.Top;
                int panelHeight = _header_Toolbars_Dock_Area_Top.Height;
                int y = (formHeight + panelHeight / 2) - uceCheckEmpty.Height / 2;
                uceCheckEmpty.Location = new Point(x, y);
                HideEmptyColumnsLastValue = this.HideEmptyColumns;
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // ubtOK has DialogResult OK, so after this save FormClosing keeps the changes.
            Save();
        }


        private void FormGridController_Load(object sender, EventArgs e)
        {
            // Opens the dialog 60 px right and 60 px below the screen point mapped from the grid's
            // Location.
            var point = _gridController.Grid.PointToScreen(_gridController.Grid.Location);
            DesktopLocation = new Point(point.X + 60, point.Y + 60);
        }

        /// <summary>Обработка нажатия клавиши пробел</summary>
        private void UGController_KeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare Space is handled; any other key or modifier combination returns.
            if ((e.KeyData & ~Keys.Space) != 0 || e.Modifiers != 0)
                return;

            // A dictionary so that a row with several selected cells is toggled once, not once per
            // cell.
            Dictionary<UltraGridRow, bool> rows = new Dictionary<UltraGridRow, bool>();

            // Precedence: selected rows, then rows of selected cells, then the active row, then
            // the active cell's row.
            if (UGController.Selected.Rows.Count > 0)
            {
                foreach (UltraGridRow ugr in UGController.Selected.Rows)
                {
                    rows.Add(ugr, true);
                }
            }
            else if (UGController.Selected.Cells.Count > 0)
            {
                foreach (UltraGridCell ugc in UGController.Selected.Cells)
                {
                    if (!rows.ContainsKey(ugc.Row))
                        rows.Add(ugc.Row, true);
                }
            }
            else if (UGController.ActiveRow != null)
            {
                rows.Add(UGController.ActiveRow, true);
            }
            else if (UGController.ActiveCell != null)
            {
                rows.Add(UGController.ActiveCell.Row, true);
            }

            if (rows.Count == 0)
                return;

            foreach (var row in rows.Keys)
            {
                // Each collected row's Visible value is flipped once.
                row.Cells["Visible"].Value = !Convert.ToBoolean(row.Cells["Visible"].Value);
            }
        }

        #region Properties


        /// <summary>Доступность автоматически прятать пустые колонки</summary>
        public bool AllowHideEmpty
        {
            // Write-only; the designer hides the checkbox, so callers must enable it.
            set { uceCheckEmpty.Visible = value; }
        }

        /// <summary>Установить/получить - Автоматически прятать пустые колонки</summary>
        public bool HideEmptyColumns
        {
            get { return uceCheckEmpty.Checked; }
            set { uceCheckEmpty.Checked = value; }
        }
        #endregion

        private void FormGridController_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, Escape (CancelButton) and closing from the title bar all leave DialogResult
            // not OK and roll back.
            if (DialogResult != DialogResult.OK)
            {
                // Clear then Merge refills the same table object rather than replacing it, so
                // GridController and the grid keep referring to it.
                this._gridController.DtController.Clear();
                _gridController.DtController.Merge(_controllerDataReserved);
                HideEmptyColumns = HideEmptyColumnsLastValue;
                _gridController.RollBackBands();
            }
        }

        private void FormGridController_SizeChanged(object sender, EventArgs e)
        {
            // Repaints the whole form after a resize.
            Refresh();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager TBar;
        private Infragistics.Win.Misc.UltraPanel FormGridController_Fill_Panel;
        private Infragistics.Win.UltraWinGrid.UltraGrid UGController;
        private System.Windows.Forms.Panel panel_bottom;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uceCheckEmpty;
        private DevExpress.XtraEditors.SimpleButton ubtOK;
        private DevExpress.XtraEditors.SimpleButton ubtCancel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _header_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _header_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _header_Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _header_Toolbars_Dock_Area_Top;
        private System.Windows.Forms.Panel panel_fill;
        private System.Windows.Forms.Panel header;

        /// <summary>
        /// Disposes the designer container, which owns TBar, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. BandKey, Key, Pos and GrpKey are hidden columns; Visible, Caption
        /// (read-only) and Group are shown. The toolbar holds Up, Down and Default. OK and Cancel
        /// set the DialogResult that FormClosing checks.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("BandKey");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Key");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Pos");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Visible");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Caption");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Group");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GrpKey");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("UltraToolbar1");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonToolUp");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonToolDown");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonToolDefault");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonToolSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonToolDefault");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonToolUp");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonToolDown");
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            this.FormGridController_Fill_Panel = new Infragistics.Win.Misc.UltraPanel();
            this.UGController = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.TBar = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.header = new System.Windows.Forms.Panel();
            this.uceCheckEmpty = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this._header_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._header_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._header_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._header_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.panel_bottom = new System.Windows.Forms.Panel();
            this.ubtOK = new DevExpress.XtraEditors.SimpleButton();
            this.ubtCancel = new DevExpress.XtraEditors.SimpleButton();
            this.panel_fill = new System.Windows.Forms.Panel();
            this.FormGridController_Fill_Panel.ClientArea.SuspendLayout();
            this.FormGridController_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.UGController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TBar)).BeginInit();
            this.header.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uceCheckEmpty)).BeginInit();
            this.panel_bottom.SuspendLayout();
            this.panel_fill.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormGridController_Fill_Panel
            // 
            this.FormGridController_Fill_Panel.ClientArea.Controls.Add(this.UGController);
            this.FormGridController_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormGridController_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormGridController_Fill_Panel.Location = new System.Drawing.Point(0, 0);
            this.FormGridController_Fill_Panel.Name = "FormGridController_Fill_Panel";
            this.FormGridController_Fill_Panel.Size = new System.Drawing.Size(498, 213);
            this.FormGridController_Fill_Panel.TabIndex = 0;
            // 
            // UGController
            // 
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.UGController.DisplayLayout.Appearance = appearance1;
            this.UGController.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Hidden = true;
            ultraGridColumn2.Header.VisiblePosition = 3;
            ultraGridColumn2.Hidden = true;
            ultraGridColumn3.Header.VisiblePosition = 5;
            ultraGridColumn3.Hidden = true;
            ultraGridColumn4.Header.Caption = "Видимість";
            ultraGridColumn4.Header.VisiblePosition = 1;
            ultraGridColumn4.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
            ultraGridColumn4.Width = 90;
            ultraGridColumn5.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn5.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.CellSelect;
            ultraGridColumn5.Header.Caption = "Назва стовпця";
            ultraGridColumn5.Header.VisiblePosition = 4;
            ultraGridColumn5.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
            ultraGridColumn6.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridColumn6.Header.Caption = "Група";
            ultraGridColumn6.Header.VisiblePosition = 2;
            ultraGridColumn7.Header.VisiblePosition = 6;
            ultraGridColumn7.Hidden = true;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7});
            this.UGController.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.UGController.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.UGController.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.UGController.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.UGController.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.UGController.DisplayLayout.MaxColScrollRegions = 1;
            this.UGController.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.UGController.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.UGController.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.UGController.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.UGController.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.UGController.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.UGController.DisplayLayout.Override.CellAppearance = appearance8;
            this.UGController.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.UGController.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Window;
            appearance9.ForeColor = System.Drawing.SystemColors.ControlText;
            this.UGController.DisplayLayout.Override.EditCellAppearance = appearance9;
            appearance10.BackColor = System.Drawing.SystemColors.Control;
            appearance10.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance10.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance10.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance10.BorderColor = System.Drawing.SystemColors.Window;
            this.UGController.DisplayLayout.Override.GroupByRowAppearance = appearance10;
            appearance11.TextHAlignAsString = "Left";
            this.UGController.DisplayLayout.Override.HeaderAppearance = appearance11;
            this.UGController.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.UGController.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance12.BackColor = System.Drawing.SystemColors.Window;
            appearance12.BorderColor = System.Drawing.Color.Silver;
            this.UGController.DisplayLayout.Override.RowAppearance = appearance12;
            this.UGController.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance13.BackColor = System.Drawing.SystemColors.ControlLight;
            this.UGController.DisplayLayout.Override.TemplateAddRowAppearance = appearance13;
            this.UGController.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.UGController.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.UGController.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.UGController.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UGController.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.UGController.Location = new System.Drawing.Point(0, 0);
            this.UGController.Name = "UGController";
            this.UGController.Size = new System.Drawing.Size(498, 213);
            this.UGController.TabIndex = 2;
            // 
            // TBar
            // 
            this.TBar.DesignerFlags = 1;
            this.TBar.DockWithinContainer = this.header;
            this.TBar.ImageSizeLarge = new System.Drawing.Size(24, 24);
            this.TBar.ImageSizeSmall = new System.Drawing.Size(24, 24);
            this.TBar.ImageSizeTouchLarge = new System.Drawing.Size(24, 24);
            this.TBar.ImageSizeTouchSmall = new System.Drawing.Size(24, 24);
            this.TBar.LockToolbars = true;
            this.TBar.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.TBar.ShowFullMenusDelay = 500;
            this.TBar.ShowQuickCustomizeButton = false;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            buttonTool3.InstanceProps.IsFirstInGroup = true;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3});
            ultraToolbar1.Text = "Меню";
            this.TBar.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.TBar.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.TBar.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            this.TBar.ToolbarSettings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
            buttonTool4.SharedPropsInternal.Caption = "Зберегти";
            buttonTool4.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
            buttonTool5.SharedPropsInternal.Caption = "За замовчуванням";
            buttonTool5.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
            buttonTool6.SharedPropsInternal.Caption = "Вверх";
            buttonTool6.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.TextOnlyAlways;
            buttonTool7.SharedPropsInternal.Caption = "Вниз";
            this.TBar.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool4,
            buttonTool5,
            buttonTool6,
            buttonTool7});
            this.TBar.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            // 
            // header
            // 
            this.header.Controls.Add(this.uceCheckEmpty);
            this.header.Controls.Add(this._header_Toolbars_Dock_Area_Left);
            this.header.Controls.Add(this._header_Toolbars_Dock_Area_Right);
            this.header.Controls.Add(this._header_Toolbars_Dock_Area_Bottom);
            this.header.Controls.Add(this._header_Toolbars_Dock_Area_Top);
            this.header.Dock = System.Windows.Forms.DockStyle.Top;
            this.header.Location = new System.Drawing.Point(8, 0);
            this.header.Name = "header";
            this.header.Size = new System.Drawing.Size(498, 36);
            this.header.TabIndex = 16;
            // 
            // uceCheckEmpty
            // 
            this.uceCheckEmpty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance14.FontData.BoldAsString = "True";
            appearance14.FontData.SizeInPoints = 10F;
            this.uceCheckEmpty.Appearance = appearance14;
            this.uceCheckEmpty.AutoSize = true;
            this.uceCheckEmpty.Location = new System.Drawing.Point(202, 4);
            this.uceCheckEmpty.Name = "uceCheckEmpty";
            this.uceCheckEmpty.Size = new System.Drawing.Size(290, 20);
            this.uceCheckEmpty.TabIndex = 11;
            this.uceCheckEmpty.Text = "Автоматично приховувати пусті колонки";
            this.uceCheckEmpty.Visible = false;
            // 
            // _header_Toolbars_Dock_Area_Left
            // 
            this._header_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._header_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
            this._header_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._header_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._header_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 35);
            this._header_Toolbars_Dock_Area_Left.Name = "_header_Toolbars_Dock_Area_Left";
            this._header_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 1);
            this._header_Toolbars_Dock_Area_Left.ToolbarsManager = this.TBar;
            // 
            // _header_Toolbars_Dock_Area_Right
            // 
            this._header_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._header_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
            this._header_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._header_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._header_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(498, 35);
            this._header_Toolbars_Dock_Area_Right.Name = "_header_Toolbars_Dock_Area_Right";
            this._header_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 1);
            this._header_Toolbars_Dock_Area_Right.ToolbarsManager = this.TBar;
            // 
            // _header_Toolbars_Dock_Area_Bottom
            // 
            this._header_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._header_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
            this._header_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._header_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._header_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 36);
            this._header_Toolbars_Dock_Area_Bottom.Name = "_header_Toolbars_Dock_Area_Bottom";
            this._header_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(498, 0);
            this._header_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.TBar;
            // 
            // _header_Toolbars_Dock_Area_Top
            // 
            this._header_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._header_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
            this._header_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._header_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._header_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._header_Toolbars_Dock_Area_Top.Name = "_header_Toolbars_Dock_Area_Top";
            this._header_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(498, 35);
            this._header_Toolbars_Dock_Area_Top.ToolbarsManager = this.TBar;
            // 
            // panel_bottom
            // 
            this.panel_bottom.Controls.Add(this.ubtOK);
            this.panel_bottom.Controls.Add(this.ubtCancel);
            this.panel_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_bottom.Location = new System.Drawing.Point(8, 249);
            this.panel_bottom.Name = "panel_bottom";
            this.panel_bottom.Size = new System.Drawing.Size(498, 34);
            this.panel_bottom.TabIndex = 5;
            // 
            // ubtOK
            // 
            this.ubtOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ubtOK.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ubtOK.Appearance.Options.UseFont = true;
            this.ubtOK.AutoWidthInLayoutControl = true;
            this.ubtOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ubtOK.Location = new System.Drawing.Point(336, 6);
            this.ubtOK.Name = "ubtOK";
            this.ubtOK.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ubtOK.Size = new System.Drawing.Size(75, 23);
            this.ubtOK.TabIndex = 3;
            this.ubtOK.Text = "ОК";
            this.ubtOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // ubtCancel
            // 
            this.ubtCancel.AllowFocus = false;
            this.ubtCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ubtCancel.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ubtCancel.Appearance.Options.UseFont = true;
            this.ubtCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ubtCancel.Location = new System.Drawing.Point(417, 6);
            this.ubtCancel.Name = "ubtCancel";
            this.ubtCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ubtCancel.Size = new System.Drawing.Size(75, 23);
            this.ubtCancel.TabIndex = 2;
            this.ubtCancel.Text = "Скасувати";
            // 
            // panel_fill
            // 
            this.panel_fill.Controls.Add(this.FormGridController_Fill_Panel);
            this.panel_fill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_fill.Location = new System.Drawing.Point(8, 36);
            this.panel_fill.Name = "panel_fill";
            this.panel_fill.Size = new System.Drawing.Size(498, 213);
            this.panel_fill.TabIndex = 17;
            // 
            // FormGridController
            // 
            this.AcceptButton = this.ubtOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ubtCancel;
            this.ClientSize = new System.Drawing.Size(514, 291);
            this.Controls.Add(this.panel_fill);
            this.Controls.Add(this.header);
            this.Controls.Add(this.panel_bottom);
            this.MinimumSize = new System.Drawing.Size(530, 330);
            this.Name = "FormGridController";
            this.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Конфігуратор таблиці";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGridController_FormClosing);
            this.Load += new System.EventHandler(this.FormGridController_Load);
            this.Shown += new System.EventHandler(this.FormGridController_Shown);
            this.SizeChanged += new System.EventHandler(this.FormGridController_SizeChanged);
            this.FormGridController_Fill_Panel.ClientArea.ResumeLayout(false);
            this.FormGridController_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.UGController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TBar)).EndInit();
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uceCheckEmpty)).EndInit();
            this.panel_bottom.ResumeLayout(false);
            this.panel_fill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
