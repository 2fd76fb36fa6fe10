/*
 * Tests the program's grid tooling on Infragistics grids. GridController saves and loads views and
 * runs the filter row, search, the column chooser and the selection helpers; RstGridUtils applies
 * a column config and turns grid filters into query conditions. It also covers InputGrid's key
 * moves, UGridSelRows, the pager text, the list view draw filter and ExportUltraGridToExcel
 * writing xls and xlsx files. Most tests bind the four-row Docs table into a real form through
 * Shown and act on it with grid actions, protected handlers such as OnKeyDown called by
 * reflection, and answers queued for modal forms. Tests that write grid settings files delete them
 * again, and number checks run under the application's culture, hence the decimal commas.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Xunit;
using ZvitClientInterface.Client;
using ZvitInterface.RstCommon;

namespace ZvitClientInterface.Tests
{
    public class GridsTests
    {
        /// <summary>
        /// Walks up from the runtime type because reflection does not return private fields
        /// declared on a base class, so a field declared on any base of the object's class is found
        /// as well.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); ; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(o);
            }
        }

        /// <summary>
        /// Lets the tests call protected handlers such as OnMouseDown, OnKeyDown or OnToolClick,
        /// which is how mouse, key and toolbar input is produced without a real device.
        /// </summary>
        private static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);

        private static DataTable Docs()
        {
            // The four rows serve the filter and sort checks: "акт" occurs in the first two names,
            // row 3 has no SUM, row 4 has no date, and only row 1's date carries a time of day.
            DataTable t = new DataTable("DOCS");
            t.Columns.Add("ID", typeof(int));
            t.Columns.Add("NAME", typeof(string));
            t.Columns.Add("SUM", typeof(double));
            t.Columns.Add("DT", typeof(DateTime));
            t.Columns.Add("FLAG", typeof(bool));
            t.Rows.Add(1, "Акт", 10.5, new DateTime(2024, 3, 1, 14, 30, 0), true);
            t.Rows.Add(2, "Рахунок акт", 20.0, new DateTime(2024, 3, 2), false);
            t.Rows.Add(3, "Накладна", DBNull.Value, new DateTime(2024, 3, 3), true);
            t.Rows.Add(4, "Анульований", 40.25, DBNull.Value, false);
            return t;
        }

        /// <summary>A shown form "FormDocs" with the grid "ugDocs" bound to the source, painted once.</summary>
        private static Form Shown(object source, out UltraGrid grid, UltraGrid g = null)
        {
            // The grid fills a fixed 700 by 400 form, so how many rows fit on screen stays the
            // same from run to run.
            Form f = new Form { Name = "FormDocs", Width = 700, Height = 400 };
            // A caller may pass its own grid, such as an InputGrid; otherwise a plain UltraGrid is
            // made.
            grid = g ?? new UltraGrid();
            grid.Name = "ugDocs";
            grid.Dock = DockStyle.Fill;
            f.Controls.Add(grid);
            grid.DataSource = source;
            f.Show();
            // Painted once so UI elements exist for hit tests and visible-row counts as soon as
            // the method returns.
            Paint(grid);
            return f;
        }

        private static void Paint(UltraGrid g)
        {
            // Refresh repaints at once, and DoEvents lets any messages the paint posted run before
            // the test reads the grid.
            g.Refresh();
            Application.DoEvents();
        }

        private static string[] Names(UltraGrid g) =>
            g.Rows.GetFilteredInNonGroupByRows().Select(r => (string)r.Cells["NAME"].Value).ToArray();

        /// <summary>Clicks the column's filter cell, types the text into its editor and leaves the cell.</summary>
        private static void Type(UltraGrid g, string text, string key = "NAME")
        {
            // The filter cell must be active before EnterEditMode, which then puts the cell's
            // editor, a ComboBox, among the grid's child controls.
            g.Rows.FilterRow.Cells[key].Activate();
            g.PerformAction(UltraGridAction.EnterEditMode);
            g.Controls.OfType<ComboBox>().Single().Text = text;
            // Leaving edit mode commits the typed text, and only then does the filter take effect.
            g.PerformAction(UltraGridAction.ExitEditMode);
        }

        /// <summary>
        /// Here the message label is read as a DevExpress LabelControl.
        /// </summary>
        private static string MsgText(MsgBox m) => Field<LabelControl>(m, "_lblText").Text;

        [Fact]
        public void SaveViewAndLoadViewRoundTripTheLayoutSortGroupAndFilter()
        {
            TestEnv.Run(() =>
            {
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    // Starts with no saved view, so nothing from an earlier run is loaded.
                    gc.DeleteFromLocalStorage();
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    // Swaps NAME and ID and changes a width, a visibility and a caption: each a
                    // property the load must bring back.
                    b.Columns["NAME"].Header.VisiblePosition = 0;
                    b.Columns["ID"].Header.VisiblePosition = 1;
                    b.Columns["SUM"].Width = 155;
                    b.Columns["DT"].Hidden = true;
                    b.Columns["NAME"].Header.Caption = "Назва";
                    // FLAG becomes a group-by column in ascending order, and ID sorts descending
                    // within each group.
                    b.SortedColumns.Add(b.Columns["FLAG"], false, true);
                    b.SortedColumns.Add(b.Columns["ID"], true, false);
                    gc.FilterOn();
                    Type(g, "акт");
                    // "акт" matches both "Акт" and "Рахунок акт" regardless of case; the names are
                    // ordered because grouping sets the display order.
                    Assert.Equal(new[] { "Акт", "Рахунок акт" }, Names(g).OrderBy(n => n));
                    // The view is saved here with its filter, as the second grid shows with the
                    // filter row and the two matching rows.
                    gc.SaveView(true);
                }
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    // A new controller over a new grid reads back what the first one saved.
                    gc.LoadView();
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    Assert.Equal(new[] { 0, 1 }, new[] { b.Columns["NAME"].Header.VisiblePosition, b.Columns["ID"].Header.VisiblePosition });
                    Assert.Equal(155, b.Columns["SUM"].Width);
                    Assert.True(b.Columns["DT"].Hidden);
                    Assert.Equal("Назва", b.Columns["NAME"].Header.Caption);
                    Assert.True(b.Columns["FLAG"].IsGroupByColumn);
                    Assert.Equal(SortIndicator.Descending, b.Columns["ID"].SortIndicator);
                    Assert.False(g.DisplayLayout.GroupByBox.Hidden);
                    // The first top-level row is a group-by row, so the grouping itself is back,
                    // not only the indicator.
                    Assert.True(g.Rows[0].IsGroupByRow);
                    Assert.False(g.Rows.FilterRow.Hidden);
                    // FLAG false sorts first, so "Рахунок акт" from the false group comes before
                    // "Акт" from the true group.
                    Assert.Equal(new[] { "Рахунок акт", "Акт" }, Names(g));
                    // Turning the filter off and saving again stores the view without it, as the
                    // third grid shows with all four rows.
                    gc.FilterOff();
                    gc.SaveView();
                }
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.LoadView();
                    Assert.True(g.Rows.FilterRow.Hidden);
                    Assert.Equal(4, Names(g).Length);
                    gc.DeleteFromLocalStorage();
                    Assert.Empty(Directory.GetFiles(Globals.GetGridLocalPath(), "*_1.xml"));
                    // A settings file that can't be written is reported, and the program goes on.
                    string file = Field<string>(gc, "_SettingsFileName"), shown = null;
                    // A directory at the settings file's path makes the write fail.
                    Directory.CreateDirectory(file);
                    TestEnv.Answer<MsgBox>(m => { shown = MsgText(m); m.DialogResult = DialogResult.OK; });
                    gc.SaveView();
                    // Removed so the path is free for later tests.
                    Directory.Delete(file);
                    Assert.Equal("Користувач не має прав на запис.", shown);
                }
            });
        }

        private static RstCommonConfig Cfg()
        {
            // Every column gets caption "Поле i", width 70 and its own position, so the config
            // alone fixes the starting layout.
            RstCommonConfig cfg = new RstCommonConfig();
            string[] names = { "ID", "NAME", "SUM", "DT", "FLAG" };
            for (int i = 0; i < names.Length; i++)
                cfg.Fields.Add(new FieldDescription { Name = names[i], Caption = "Поле " + i, Width = 70, VisiblePosition = i });
            return cfg;
        }

        private static void NoFlag(string name, out bool byDefault, out bool permanently)
        {
            // SUM is hidden by default and FLAG permanently; LoadView hides both below.
            byDefault = name == "SUM";
            permanently = name == "FLAG";
        }

        [Fact]
        public void CommonConfigModeKeepsTheViewInTheCmnCfgFile()
        {
            TestEnv.Run(() =>
            {
                string file = null;
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g, Cfg(), NoFlag);
                    // The common file sits beside the ordinary settings file with the .cmn.cfg
                    // extension; deleting it makes the load below start from the config and NoFlag
                    // alone.
                    file = Path.ChangeExtension(Field<string>(gc, "_SettingsFileName"), ".cmn.cfg");
                    File.Delete(file);
                    gc = new GridController(g, Cfg(), NoFlag);
                    gc.LoadView();
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    Assert.True(b.Columns["FLAG"].Hidden);
                    Assert.True(b.Columns["SUM"].Hidden);
                    // Width, order, date sort and grouping changed here must all survive into the
                    // second grid.
                    b.Columns["NAME"].Width = 180;
                    b.Columns["NAME"].Header.VisiblePosition = 0;
                    b.Columns["ID"].Header.VisiblePosition = 1;
                    b.Columns["DT"].SortIndicator = SortIndicator.Descending;
                    b.SortedColumns.Add(b.Columns["FLAG"], false, true);
                    gc.SaveView();
                    // IsCommonParamsSaved reports that the common file was written.
                    Assert.True(gc.IsCommonParamsSaved);
                }
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g, Cfg(), NoFlag);
                    gc.LoadView();
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    Assert.Equal(180, b.Columns["NAME"].Width);
                    Assert.Equal(0, b.Columns["NAME"].Header.VisiblePosition);
                    Assert.Equal(SortIndicator.Descending, b.Columns["DT"].SortIndicator);
                    // FLAG stays hidden even though it is the group-by column.
                    Assert.True(b.Columns["FLAG"].Hidden);
                    // Grouped by FLAG (its groups in order), by date descending within a group.
                    Assert.Equal(new[] { "Рахунок акт", "Анульований", "Накладна", "Акт" }, Names(g));
                }
                // The saved file marks FLAG with excluded set to False.
                Assert.Contains("name=\"FLAG\" excluded=\"False\"", File.ReadAllText(file));
                File.Delete(file);
            });
        }

        [Fact]
        public void FilterOnAndOffSwitchTheRowAndToolsAndTheConfigRestoresTheRows()
        {
            TestEnv.Run(() =>
            {
                // The main window's two filter tools; the controller swaps their visibility
                // because CanEnableMainWindowButtons is set below.
                ButtonTool on = TestEnv.Window.GetButtonToolByName("filter_on"), off = TestEnv.Window.GetButtonToolByName("filter_off");
                string xml;
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.CanEnableMainWindowButtons = true;
                    gc.FilterOn();
                    Assert.False(g.Rows.FilterRow.Hidden);
                    Assert.True(!on.SharedProps.Visible && off.SharedProps.Visible);
                    // FilterOn leaves the user in the filter cell's editor, ready to type.
                    Assert.True(g.ActiveCell.IsFilterRowCell && g.ActiveCell.IsInEditMode);
                    // Typed in capitals and still matching "Накладна", so the row filter ignores
                    // case.
                    Type(g, "НАКЛ");
                    Assert.Equal(new[] { "Накладна" }, Names(g));
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    // A second condition, ID greater than 2, on another column; row 3 passes both.
                    b.ColumnFilters["ID"].FilterConditions.Add(new FilterCondition(b.Columns["ID"], FilterComparisionOperator.GreaterThan, 2));
                    // The XML taken here holds both conditions and is replayed on another grid
                    // below.
                    xml = gc.GetXMLFilterConfig();
                    // FilterOff hides the filter row, swaps the tools back and drops the filters,
                    // so all four rows show again.
                    gc.FilterOff();
                    Assert.True(g.Rows.FilterRow.Hidden && on.SharedProps.Visible && !off.SharedProps.Visible);
                    Assert.Equal(4, Names(g).Length);
                    // A condition added while the filter row is hidden still filters; no name
                    // equals this text.
                    b.ColumnFilters["NAME"].FilterConditions.Add(new FilterCondition(b.Columns["NAME"], FilterComparisionOperator.Equals, "Анульовано"));
                    Assert.Empty(Names(g));
                    string old = gc.GetXMLFilterConfig();
                    using (Shown(Docs(), out UltraGrid g2))
                    {
                        GridController gc2 = new GridController(g2);
                        // Replaying the first XML on a fresh grid gives the same single row.
                        gc2.SetFilterAccordingToConfig(xml);
                        Assert.Equal(new[] { "Накладна" }, Names(g2));
                        // With the second argument true, the same grid ends up with only
                        // "Анульований", not the empty result the first grid showed.
                        gc2.SetFilterAccordingToConfig(old, true);
                        Assert.Equal(new[] { "Анульований" }, Names(g2));
                    }
                }
            });
        }

        [Fact]
        public void DateColumnFilterMenuOffersTheProgramsDateFiltersAndAppliesTheChosenOne()
        {
            TestEnv.Run(() =>
            {
                DataTable t = Docs();
                // Row 1 gets today's date, so the "today" entry has exactly one match.
                t.Rows[1]["DT"] = DateTime.Today.AddHours(9);
                using (Shown(t, out UltraGrid g))
                {
                    new GridController(g).FilterOn();
                    g.Rows.FilterRow.Cells["DT"].Activate();
                    g.PerformAction(UltraGridAction.EnterEditMode);
                    // The filter editor's drop-down lists the program's own date filters.
                    ComboBox menu = g.Controls.OfType<ComboBox>().Single();
                    List<string> items = menu.Items.Cast<object>().Select(menu.GetItemText).ToList();
                    Assert.Contains("За поточний місяць", items);
                    Assert.DoesNotContain("За поточний рік", items);
                    menu.SelectedIndex = items.IndexOf("За сьогоднішній день");
                    // Setting the index alone does not apply the filter;
                    // OnSelectionChangeCommitted, the event a user's pick raises, is what applies
                    // it.
                    Call(menu, "OnSelectionChangeCommitted", EventArgs.Empty);
                    Assert.Equal(new[] { "Рахунок акт" }, Names(g));
                }
            });
        }

        [Fact]
        public void FilterRowEnabledKeepsParentsWhoseChildRowsMatch()
        {
            TestEnv.Run(() =>
            {
                DataSet ds = new DataSet();
                DataTable p = ds.Tables.Add("P"), c = ds.Tables.Add("C");
                p.Columns.Add("ID", typeof(int));
                p.Columns.Add("NAME");
                c.Columns.Add("PID", typeof(int));
                c.Columns.Add("NAME");
                p.Rows.Add(1, "Альфа");
                p.Rows.Add(2, "Гама");
                c.Rows.Add(1, "Бета");
                c.Rows.Add(2, "Дельта");
                // Each parent has one child row; only Альфа's child is named "Бета".
                ds.Relations.Add("P_C", p.Columns["ID"], c.Columns["PID"]);
                using (Shown(ds, out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.FilterOn();
                    // By default the filter checks parent names only, and no parent name contains
                    // "бета".
                    Type(g, "бета");
                    Assert.Empty(Names(g));
                    gc.FilterOff();
                    // With this set, the filter also keeps a parent whose child row matches, so
                    // "Альфа" shows.
                    gc.SetFilerRowEnabled(true);
                    gc.FilterOn();
                    Type(g, "бета");
                    Assert.Equal(new[] { "Альфа" }, Names(g));
                }
            });
        }

        [Fact]
        public void SearchWalksTheMatchingCellsRestartsFromTheTopAndSaysWhenNothingMatches()
        {
            TestEnv.Run(() =>
            {
                DataTable t = Docs();
                // Row 2's name becomes lower-case "акт" and row 0 gains a NOTE with "акт", so
                // matches lie in two columns and in both letter cases.
                t.Rows[2]["NAME"] = "акт";
                t.Columns.Add("NOTE");
                t.Rows[0]["NOTE"] = "акт звірки";
                using (Shown(t, out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.Search();
                    FormGridSearch s = Application.OpenForms.OfType<FormGridSearch>().Single();
                    SimpleButton find = Field<SimpleButton>(s, "btnFind");
                    List<string> found = new List<string>();
                    // Each press of Find records the active cell as row index and column key.
                    Action next = () => { TestEnv.ClickCentre(find); found.Add(g.ActiveCell.Row.Index + ":" + g.ActiveCell.Column.Key); };
                    s.SearchText = "акт";
                    next(); next(); next(); next();
                    // Matches come row by row, left to right within a row: both of row 0's cells
                    // come before row 1.
                    Assert.Equal(new[] { "0:NAME", "0:NOTE", "1:NAME", "2:NAME" }, found);
                    string asked = null;
                    // Past the last match the dialog asks whether to restart; Yes goes back to the
                    // first match.
                    TestEnv.Answer<MsgBox>(m => { asked = MsgText(m); m.DialogResult = DialogResult.Yes; });
                    next();
                    Assert.StartsWith("Пошук дійшов до кінця таблиці.", asked);
                    Assert.Equal("0:NAME", found.Last());
                    // Matching case from 0:NAME, "Акт" no longer matches but row 0's NOTE does, so
                    // it comes next.
                    s.MachCase = true;
                    next();
                    Assert.Equal("0:NOTE", found.Last());
                    // Past the end a second time the restart is offered again.
                    next(); next();
                    // This time the restart is declined; the message still appears, and the search
                    // stays where it was.
                    TestEnv.Answer<MsgBox>(m => { asked = MsgText(m); m.DialogResult = DialogResult.No; });
                    asked = null;
                    next();
                    Assert.StartsWith("Пошук дійшов до кінця таблиці.", asked);
                    s.SearchText = "Немає";
                    TestEnv.Answer<MsgBox>(m => { asked = MsgText(m); m.DialogResult = DialogResult.OK; });
                    // PerformClick here instead of ClickCentre; both reach the same search.
                    find.PerformClick();
                    // With no match at all, a different message is shown.
                    Assert.Equal("Збігів не знайдено.", asked);
                    gc.CloseSearch();
                    // CloseSearch disposes the search form.
                    Assert.True(s.IsDisposed);
                }
            });
        }

        private static void Tool(Form f, string key)
        {
            // The chooser's toolbar manager is its TBar field; OnToolClick is called with the
            // tool, as a user's click would call it.
            UltraToolbarsManager tb = Field<UltraToolbarsManager>(f, "TBar");
            Call(tb, "OnToolClick", tb.Tools[key]);
        }

        [Fact]
        public void ColumnChooserHidesMovesRestoresDefaultsAndCancelRollsBack()
        {
            TestEnv.Run(() =>
            {
                using (Shown(Docs(), out UltraGrid g))
                {
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    // Captions are set so the chooser shows them; the columns start in Docs order
                    // ID, NAME, SUM, DT, FLAG at positions 0 to 4.
                    foreach (var c in new[] { ("ID", "Код"), ("NAME", "Назва"), ("SUM", "Сума"), ("DT", "Дата"), ("FLAG", "Ознака") })
                        b.Columns[c.Item1].Header.Caption = c.Item2;
                    GridController gc = new GridController(g);
                    gc.DeleteFromLocalStorage();
                    // Only with this set does the chooser show its empty-columns check box.
                    gc.AllowHideEmptyColumns = true;
                    TestEnv.Answer<FormGridController>(f =>
                    {
                        UltraGrid ug = Field<UltraGrid>(f, "UGController");
                        Assert.True(Field<Control>(f, "uceCheckEmpty").Visible);
                        // The chooser lists one row per grid column, keyed by column key.
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "DT").Cells["Visible"].Value = false;
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "SUM").Activate();
                        // Moving SUM up from position 2 puts it at 1 and pushes NAME to 2.
                        Tool(f, "ButtonToolUp");
                        f.HideEmptyColumns = true;
                        TestEnv.ClickCentre(Field<SimpleButton>(f, "ubtOK"));
                    });
                    // Show returns the chooser's result; after OK its changes are in the grid.
                    Assert.Equal(DialogResult.OK, gc.Show());
                    Assert.True(b.Columns["DT"].Hidden);
                    Assert.Equal(1, b.Columns["SUM"].Header.VisiblePosition);
                    Assert.Equal(2, b.Columns["NAME"].Header.VisiblePosition);
                    Assert.True(gc.HideEmptyColumns);
                    TestEnv.Answer<FormGridController>(f =>
                    {
                        UltraGrid ug = Field<UltraGrid>(f, "UGController");
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "FLAG").Cells["Visible"].Value = false;
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "ID").Activate();
                        Tool(f, "ButtonToolDown");
                        // Hiding reaches the grid while the chooser is still open, before any OK.
                        Assert.True(b.Columns["FLAG"].Hidden);
                        f.HideEmptyColumns = false;
                        TestEnv.ClickCentre(Field<SimpleButton>(f, "ubtCancel"));
                    });
                    // Cancel restores positions and visibility from before the chooser opened and
                    // keeps HideEmptyColumns true, so DT stays hidden from the first round.
                    Assert.Equal(DialogResult.Cancel, gc.Show());
                    Assert.True(gc.HideEmptyColumns);
                    Assert.Equal(0, b.Columns["ID"].Header.VisiblePosition);
                    Assert.False(b.Columns["FLAG"].Hidden);
                    Assert.True(b.Columns["DT"].Hidden);
                    TestEnv.Answer<FormGridController>(f =>
                    {
                        Paint(Field<UltraGrid>(f, "UGController"));
                        // The default tool brings back the grid's starting layout, DT shown and
                        // SUM at 2; Save then writes it, as the new grid below loads it.
                        Tool(f, "ButtonToolDefault");
                        Paint(Field<UltraGrid>(f, "UGController"));
                        Tool(f, "ButtonToolSave");
                        f.DialogResult = DialogResult.OK;
                    });
                    gc.Show();
                    Assert.False(b.Columns["DT"].Hidden);
                    Assert.Equal(2, b.Columns["SUM"].Header.VisiblePosition);
                    using (Shown(Docs(), out UltraGrid g2))
                    {
                        new GridController(g2).LoadView();
                        Assert.False(g2.DisplayLayout.Bands[0].Columns["DT"].Hidden);
                        Assert.Equal(2, g2.DisplayLayout.Bands[0].Columns["SUM"].Header.VisiblePosition);
                    }
                    // Removes the settings file the save wrote.
                    gc.DeleteFromLocalStorage();
                }
            });
        }

        [Fact]
        public void SelectionCheckBoxesEmptyColumnsAndReadOnlyWorkOnTheGrid()
        {
            TestEnv.Run(() =>
            {
                DataTable t = Docs();
                // SEL holds the multi-select check marks; every row starts unchecked.
                t.Columns.Add("SEL", typeof(bool)).DefaultValue = false;
                t.Columns.Add("EMPTY");
                foreach (DataRow r in t.Rows)
                    r["SEL"] = false;
                // EMPTY has an empty string in row 0 and nothing in the others, so it counts as
                // empty; SUM lacks only one value and does not.
                t.Rows[0]["EMPTY"] = "";
                using (Shown(t, out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    // IsEmpty is true while nothing is selected.
                    Assert.True(GridController.IsEmpty(g));
                    g.Rows[1].Selected = true;
                    g.Rows[3].Selected = true;
                    List<int> ids = new List<int>();
                    gc.ForEachSelectedRow(r => { ids.Add((int)r.Cells["ID"].Value); return true; });
                    Assert.Equal(new[] { 2, 4 }, ids);
                    Assert.False(GridController.IsEmpty(g));
                    Assert.Equal(2, GridController.GetSelectedRows(g).Length);
                    g.Selected.Rows.Clear();
                    // Three cells in two rows are selected.
                    g.Rows[1].Cells["ID"].Selected = g.Rows[1].Cells["NAME"].Selected = g.Rows[2].Cells["NAME"].Selected = true;
                    ids.Clear();
                    gc.ForEachSelectedRow(r => { ids.Add((int)r.Cells["ID"].Value); return true; });
                    // Each row with a selected cell is visited once, so row 1 with two selected
                    // cells gives one ID.
                    Assert.Equal(new[] { 2, 3 }, ids.OrderBy(i => i));
                    g.Selected.Cells.Clear();
                    // SetSelectedRow makes the row both the only selected row and the active row.
                    GridController.SetSelectedRow(g, g.Rows[2]);
                    Assert.Same(g.Rows[2], GridController.GetSelectedRows(g).Single());
                    Assert.Same(g.Rows[2], g.ActiveRow);
                    Paint(g);
                    // After a paint all four rows are on screen.
                    Assert.Equal(4, GridController.GetVisibleRowsFromSceen(g).Count);
                    gc.DoHideEmptyColumns();
                    Assert.True(g.DisplayLayout.Bands[0].Columns["EMPTY"].Hidden);
                    Assert.False(g.DisplayLayout.Bands[0].Columns["SUM"].Hidden);
                    gc.ShowMultiSelectCheckBox(0, "SEL", true);
                    Paint(g);
                    // A left press at point 5,5 of the grid checks all four rows, as
                    // GetCheckedRows shows.
                    Call(g, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    Assert.Equal(4, gc.GetCheckedRows<DataRow>("SEL").Count);
                    gc.SetReadOnly(true);
                    // SetReadOnly(true) stops cells from entering edit mode.
                    Assert.False(g.Rows[0].Cells["NAME"].CanEnterEditMode);
                    FilterCondition c = new FilterCondition(g.DisplayLayout.Bands[0].Columns["DT"], FilterComparisionOperator.DoesNotContain, "1");
                    // For DoesNotContain on the date column the check returns true and rewrites
                    // the operator to Equals; StartsWith then gives false.
                    Assert.True(GridController.IsOperationEnabledInDb(c));
                    Assert.Equal(FilterComparisionOperator.Equals, c.ComparisionOperator);
                    c.ComparisionOperator = FilterComparisionOperator.StartsWith;
                    Assert.False(GridController.IsOperationEnabledInDb(c));
                }
            });
        }

        [Fact]
        public void ViewersShowTheSourceTheTableAndTheScheme()
        {
            TestEnv.Run(() =>
            {
                using (Shown(Docs(), out UltraGrid g))
                {
                    // Row 2 is made active before the viewer opens.
                    g.ActiveRow = g.Rows[2];
                    // The rows each viewer shows on screen.
                    int rows = -1, active = -1;
                    Action<FormZBase> look = f =>
                    {
                        UltraGrid v = f.Controls.OfType<UltraGrid>().Single();
                        // Row count and active row are read, then the viewer is closed so the Show
                        // call can return.
                        rows = v.ActiveRowScrollRegion.VisibleRows.Count;
                        active = v.ActiveRow?.Index ?? -1;
                        f.Close();
                    };
                    TestEnv.Answer(look);
                    GridController.ShowUltraGridDataSource(g);
                    // The data source viewer shows all four rows and keeps row 2 active.
                    Assert.Equal(new[] { 4, 2 }, new[] { rows, active });
                    TestEnv.Answer(look);
                    GridController.ShowDataTable(Docs());
                    Assert.Equal(4, rows);
                    TestEnv.Answer<FormZBase>(f =>
                    {
                        UltraGrid v = f.Controls.OfType<UltraGrid>().Single();
                        rows = v.ActiveRowScrollRegion.VisibleRows.Count;
                        // The scheme viewer lists one row per column with its data type; row 2 is
                        // SUM's.
                        Assert.Equal("System.Double", v.Rows[2].Cells["DataType"].Value);
                        f.Close();
                    });
                    GridController.ShowUltraGridScheme(g);
                    // Five rows, one for each column.
                    Assert.Equal(5, rows);
                }
            });
        }
        private static RstCommonConfig ListsCfg()
        {
            RstCommonConfig cfg = new RstCommonConfig();
            // ID sits in group GRP_DOC; NAME has no entry at all, which ApplyParams turns into a
            // hidden column.
            VisibleGroup grp = new VisibleGroup { Name = "GRP_DOC", Caption = "Документ" };
            cfg.Groups.Add(grp);
            cfg.Fields.Add(new FieldDescription { Name = "ID", Caption = "Код", Width = 60, VGroup = grp, FieldType = typeof(int), Align = CellTextAlign.CellTextAlign_Center });
            cfg.Fields.Add(new FieldDescription { Name = "SUM", Caption = "Сума", FieldType = typeof(double), Precision = 3 });
            // DT is excluded and has time shown; ApplyParams hides it and gives it a date-and-time
            // format.
            cfg.Fields.Add(new FieldDescription { Name = "DT", Caption = "Дата", FieldType = typeof(DateTime), DateWithTime = true, Excluded = true });
            cfg.Fields.Add(new FieldDescription { Name = "FLAG", Caption = "Ознака", FieldType = typeof(bool) });
            // STATE's list has code 1 with text and code 2 with empty text; the filter tests below
            // show what the empty text does.
            cfg.Fields.Add(new FieldDescription { Name = "STATE", Caption = "Стан", FieldType = typeof(int),
                ValList = new VList { new VListItem { Code = 1, Value = "Так" }, new VListItem { Code = 2, Value = "" } } });
            // MARK shows pictures; its item's value bl1 names the image to show.
            cfg.Fields.Add(new FieldDescription { Name = "MARK", Caption = "Позначка", FieldType = typeof(int),
                ValList = new VList { Type = VListType.VLT_ImageValueList } });
            cfg.Fields["MARK"].ValList.Add(new VListItem { Code = 1, Value = "bl1" });
            cfg.Fields.Add(new FieldDescription { Name = "KIND", Caption = "Вид", ValChoise = new ValChoise { RawSet = new[] { "Вхідний", "Вихідний" } } });
            // DEPT refers to the HBDEPART reference book and is translated to DEPTCODE in query
            // conditions.
            cfg.Fields.Add(new FieldDescription { Name = "DEPT", Caption = "Підрозділ", ValChoise = new ValChoise { Ref = ProposedValListType.PVLT_HBDEPART, TranslateTo = "DEPTCODE" } });
            cfg.Fields.Add(new FieldDescription { Name = "SENDSTT", Caption = "Стан відправки" });
            // LATE has IncludeAfterQuery set; the merge test leaves it out of the query
            // conditions.
            cfg.Fields.Add(new FieldDescription { Name = "LATE", Caption = "Пізніше", IncludeAfterQuery = true });
            return cfg;
        }

        private static DataTable ListsTable()
        {
            DataTable t = Docs();
            t.Columns.Add("STATE", typeof(int));
            t.Columns.Add("MARK", typeof(int));
            t.Columns.Add("KIND");
            t.Columns.Add("DEPT");
            // STATE gets 1 to 4: codes 1 and 2 are in the list, 3 and 4 are not.
            for (int i = 0; i < 4; i++)
                t.Rows[i]["STATE"] = i + 1;
            return t;
        }

        private static void Dept(long code, string name)
        {
            // Writes to the server store's HBDEPART table, which DEPT's drop-down and its code
            // translation read.
            DataTable t = TestEnv.Server.Store.Tables["HBDEPART"];
            DataRow r = t.NewRow();
            r["CODE"] = code;
            r["NAME"] = name;
            t.Rows.Add(r);
        }

        /// <summary>
        /// The resource manager over the client assembly's Properties.Resource; the MARK check
        /// expects a Bitmap for its item's image.
        /// </summary>
        private static RstGridUtils Utils(UltraGrid g, RstCommonConfig cfg) =>
            new RstGridUtils(g, cfg, new System.Resources.ResourceManager("ZvitClientInterface.Properties.Resource", typeof(GridController).Assembly));

        [Fact]
        public void ApplyParamsSetsGroupsCaptionsHiddenWidthsFormatsAlignmentCheckBoxesAndLists()
        {
            TestEnv.Run(() =>
            {
                using (Shown(ListsTable(), out UltraGrid g))
                {
                    Utils(g, ListsCfg()).ApplyParams();
                    ColumnsCollection c = g.DisplayLayout.Bands[0].Columns;
                    Assert.Equal("Документ", c["ID"].Group.Header.Caption);
                    // ID takes its caption, width 60 and centre alignment, and its group header
                    // shows the group's caption.
                    Assert.Equal(new object[] { "Код", 60, HAlign.Center }, new object[] { c["ID"].Header.Caption, c["ID"].Width, c["ID"].CellAppearance.TextHAlign });
                    // Precision 3 becomes format "#0.000", and a double column aligns right with
                    // no alignment in the config.
                    Assert.Equal(new object[] { "#0.000", HAlign.Right }, new object[] { c["SUM"].Format, c["SUM"].CellAppearance.TextHAlign });
                    Assert.Equal("dd.MM.yyyy HH:mm", c["DT"].Format);
                    Assert.True(c["DT"].Hidden && c["NAME"].Hidden && !c["SUM"].Hidden);
                    Assert.Equal(ColumnStyle.CheckBox, c["FLAG"].Style);
                    // A code in the list shows its text; code 3, not in the list, shows the number
                    // itself.
                    Assert.Equal(new[] { "Так", "3" }, new[] { g.Rows[0].Cells["STATE"].Text, g.Rows[2].Cells["STATE"].Text });
                    ValueList marks = (ValueList)c["MARK"].ValueList;
                    Assert.Equal(ValueListDisplayStyle.Picture, marks.DisplayStyle);
                    Assert.IsType<System.Drawing.Bitmap>(marks.ValueListItems.First().Appearance.Image);
                    // KIND's raw set switches the column's filter operand style to the filter UI
                    // type.
                    Assert.Equal(FilterOperandStyle.FilterUIType, c["KIND"].FilterOperandStyle);
                }
            });
        }

        [Fact]
        public void FillDropDownListOffersListTextsRawSetsAndReferenceBookNames()
        {
            TestEnv.Run(() =>
            {
                Dept(7, "Бухгалтерія");
                Dept(9, "Склад");
                using (Shown(ListsTable(), out UltraGrid g))
                {
                    RstGridUtils u = Utils(g, ListsCfg());
                    u.ApplyParams();
                    // The handler fills the filter drop-down each time before the grid shows it.
                    g.BeforeRowFilterDropDownPopulate += (s, e) => u.FillDropDownList(e);
                    g.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
                    Paint(g);
                    Func<string, List<ValueListItem>> items = key =>
                    {
                        g.Rows.FilterRow.Cells[key].Activate();
                        g.PerformAction(UltraGridAction.EnterEditMode);
                        // The items are read from the filter editor while it is open, then edit
                        // mode is left.
                        List<ValueListItem> list = g.Controls.OfType<ComboBox>().Single().Items.Cast<ValueListItem>().ToList();
                        g.PerformAction(UltraGridAction.ExitEditMode);
                        return list;
                    };
                    // STATE offers its list in order, the empty text included.
                    Assert.Equal(new[] { "Так", "" }, items("STATE").Select(i => i.DisplayText ?? ""));
                    Assert.Equal(new[] { "Вхідний", "Вихідний" }, items("KIND").Select(i => i.DisplayText));
                    // DEPT offers the reference book's names, each carrying its code in Tag.
                    Assert.Equal(new[] { "Бухгалтерія:7", "Склад:9" }, items("DEPT").Select(i => i.DisplayText + ":" + i.Tag));
                }
            });
        }

        [Fact]
        public void AddFilterConditionTranslatesNumbersListsAndReferenceBooks()
        {
            TestEnv.Run(() =>
            {
                // The application's culture, with its decimal comma, decides how the numbers below
                // are read and how the expected texts look.
                System.Threading.Thread.CurrentThread.CurrentCulture = DMF.Config.DMFEnvironment.AppCulture;
                Dept(7, "Бухгалтерія");
                RstGridUtils u = Utils(new UltraGrid(), ListsCfg());
                FilteringConditions c = new FilteringConditions();
                u.AddFilterCondition(c, typeof(string), ConditionType.LikeWildcard, "NAME", "акт");
                u.AddFilterCondition(c, typeof(int), ConditionType.Gt, "ID", 5);
                u.AddFilterCondition(c, typeof(DateTime), ConditionType.Lt, "DT", new DateTime(2024, 3, 1));
                // Equality on a double turns into two conditions: 12.5 gives less than 12.49995
                // and greater than 12.50005, 0.00005 either side.
                u.AddFilterCondition(c, typeof(double), ConditionType.ctEqual, "SUM", "12.5");
                // Less than 3.25 becomes less than 3.24995.
                u.AddFilterCondition(c, typeof(double), ConditionType.ctLessThan, "SUM", "3.25");
                // A whole number stays a single equality condition.
                u.AddFilterCondition(c, typeof(double), ConditionType.ctEqual, "SUM", "3");
                // ctIn on STATE with 1 becomes a list condition holding codes 1 and 2.
                u.AddFilterCondition(c, typeof(int), ConditionType.ctIn, "STATE", 1);
                // The department name is looked up in HBDEPART and becomes code 7 on DEPTCODE.
                u.AddFilterCondition(c, typeof(string), ConditionType.ctEqual, "DEPT", "Бухгалтерія");
                // The code list 39 comes out as 39 and 190.
                u.AddFilterCondition(c, typeof(int), ConditionType.ctInList, "SENDSTT", new List<int> { 39 });
                // CRTUNAME yields no condition; the expected list has nothing for it.
                u.AddFilterCondition(c, typeof(string), ConditionType.ctEqual, "CRTUNAME", "admin");
                // PAYFORMCD is kept with its Or operator, and its value comes out as text.
                u.AddFilterCondition(c, typeof(int), ConditionType.ctEqual, "PAYFORMCD", 3, FilterConditionLogicalOperator.Or);
                // Lists print as codes joined by "+", other values in the invariant culture, which
                // is why the date reads month first; the double bounds are already text with
                // commas.
                Func<object, string> text = v => v is List<int> l ? string.Join("+", l) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                Func<string, ConditionType, string, string> e = (f, o, v) => f + " " + (int)o + " " + v;
                Assert.Equal(new[]
                {
                    e("NAME", ConditionType.LikeWildcard, "акт"), e("ID", ConditionType.Gt, "5"), e("DT", ConditionType.Lt, "03/01/2024 00:00:00"),
                    e("SUM", ConditionType.Lt, "12,49995"), e("SUM", ConditionType.Gt, "12,50005"), e("SUM", ConditionType.Lt, "3,24995"), e("SUM", ConditionType.Eq, "3"),
                    e("STATE", ConditionType.ctInList, "1+2"), e("DEPTCODE", ConditionType.ctInList, "7"), e("SENDSTT", ConditionType.ctInList, "39+190"), e("PAYFORMCD", ConditionType.Eq, "3")
                }, c.Select(x => e(x.FldName, x.Operation, text(x.Val))));
                Assert.IsType<string>(c.Last().Val);
                Assert.Equal(FilterConditionLogicalOperator.Or, c.Last().LogicalOperator);
            });
        }

        private static ColumnFilter DateFilter(UltraGrid g, params (FilterComparisionOperator, object)[] conds)
        {
            UltraGridBand b = g.DisplayLayout.Bands[0];
            // DT's conditions are cleared before adding, so each call tests only the operands it
            // is given.
            ColumnFilter f = b.ColumnFilters["DT"];
            f.ClearFilterConditions();
            foreach (var c in conds)
                f.FilterConditions.Add(new FilterCondition(b.Columns["DT"], c.Item1, c.Item2));
            return f;
        }

        [Fact]
        public void ReplaseConditionsDateTimeRangeTurnsNamedRangesMonthsAndPairsIntoBetween()
        {
            TestEnv.Run(() =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = DMF.Config.DMFEnvironment.AppCulture;
                using (Shown(Docs(), out UltraGrid g))
                {
                    FilteringConditions c = new FilteringConditions();
                    // monday is the start of this week: DayOfWeek counts Sunday as 0, so adding 6
                    // and taking mod 7 gives the days since Monday, e.g. Wednesday 3 gives 2;
                    // month is the first day of this month.
                    DateTime today = DateTime.Today, monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), month = today.AddDays(1 - today.Day);
                    // Each named range becomes one between condition appended to c, in call order.
                    foreach (string range in new[] { "Today", "NextWeek", "LastMonth" })
                        Assert.True(RstGridUtils.ReplaseConditionsDateTimeRange(DateFilter(g, (FilterComparisionOperator.Equals, new SpecialFilterOperand(range))), ConditionType.ctEqual, ref c));
                    // "2024-3" names a whole month; the grid's own filter then keeps the three
                    // rows dated in that month and drops the row without a date.
                    Assert.True(RstGridUtils.ReplaseConditionsDateTimeRange(DateFilter(g, (FilterComparisionOperator.Equals, new SpecialFilterOperand("2024-3"))), ConditionType.ctEqual, ref c));
                    Assert.Equal(new[] { "Акт", "Рахунок акт", "Накладна" }, Names(g));
                    // A lower and an upper bound on the same column merge into one between.
                    Assert.True(RstGridUtils.ReplaseConditionsDateTimeRange(DateFilter(g, (FilterComparisionOperator.GreaterThanOrEqualTo, "1.3.2024"),
                        (FilterComparisionOperator.LessThanOrEqualTo, "02.03.2024")), ConditionType.ctLessThan, ref c));
                    Assert.Equal(new[] { "Акт", "Рахунок акт" }, Names(g));
                    // Greater than a day becomes greater than its last millisecond, so rows on
                    // that day stay out and only row 3 remains.
                    Assert.True(RstGridUtils.ReplaseConditionsDateTimeRange(DateFilter(g, (FilterComparisionOperator.GreaterThan, "02.03.2024")), ConditionType.Gt, ref c));
                    Assert.Equal(new[] { "Накладна" }, Names(g));
                    // day is the last millisecond of the bound's day, while the month and the pair
                    // end at 23:59:59 instead.
                    DateTime end = new DateTime(2024, 3, 31, 23, 59, 59), day = new DateTime(2024, 3, 2).AddDays(1).AddMilliseconds(-1);
                    Assert.Equal(new object[]
                    {
                        ConditionType.ctBetween, today, today.AddDays(1).AddMilliseconds(-1),
                        ConditionType.ctBetween, monday.AddDays(7), monday.AddDays(14).AddMilliseconds(-1),
                        ConditionType.ctBetween, month.AddMonths(-1), month.AddMilliseconds(-1),
                        ConditionType.ctBetween, new DateTime(2024, 3, 1), end,
                        ConditionType.ctBetween, new DateTime(2024, 3, 1), new DateTime(2024, 3, 2, 23, 59, 59),
                        ConditionType.Gt, day, null
                    }, c.SelectMany(x => new[] { x.Operation, x.Val, x.Val2 }));
                    // An operand that is not a date returns false and adds nothing to c.
                    Assert.False(RstGridUtils.ReplaseConditionsDateTimeRange(DateFilter(g, (FilterComparisionOperator.Equals, "Порожні")), ConditionType.ctEqual, ref c));
                }
            });
        }

        [Fact]
        public void DateParsingLogicalOperationsMergeAndOperatorMapping()
        {
            TestEnv.Run(() =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = DMF.Config.DMFEnvironment.AppCulture;
                DateTime d = DateTime.MinValue;
                // Day, month, two-digit year and hour:minute, with single digits allowed in each
                // part.
                Assert.True(RstGridUtils.TryParseDateTimeFromStr("02.6.11 15:6", ref d));
                Assert.Equal(new DateTime(2011, 6, 2, 15, 6, 0), d);
                Assert.True(RstGridUtils.TryParseDateTimeFromStr("2011/06/02", ref d));
                Assert.Equal(new DateTime(2011, 6, 2), d);
                // Words are refused, whether "Порожні" or a relative word.
                Assert.False(RstGridUtils.TryParseDateTimeFromStr("Порожні", ref d));
                Assert.False(RstGridUtils.TryParseDateTimeFromStr("вчора", ref d));
                // null maps to Undefined.
                Assert.Equal(new[] { "Undefined", "And", "Or" },
                    new FilterLogicalOperator?[] { null, FilterLogicalOperator.And, FilterLogicalOperator.Or }.Select(o => RstGridUtils.GetLogicalOperation(o).ToString()));
                Assert.Equal(ConditionType.LikeWildcard, FilterUtils.GetFilterConditionOperation(FilterComparisionOperator.Contains));
                Assert.Equal(ConditionType.NotStartsWithWildcard, FilterUtils.GetFilterConditionOperation(FilterComparisionOperator.DoesNotStartWith));
                // Like has no matching condition type and maps to null.
                Assert.Null(FilterUtils.GetFilterConditionOperation(FilterComparisionOperator.Like));

                ConditionsCollection cfg = new ConditionsCollection();
                // Before the merge the config holds one condition, SENDSTT.
                cfg.Add(new Condition { Name = "SENDSTT" });
                cfg.Renew();
                FilteringConditions user = new FilteringConditions
                {
                    new FilteringCondition { FldName = "KIND", Operation = ConditionType.LikeWildcard, Val = "вх" },
                    new FilteringCondition { FldName = "SUM", Operation = ConditionType.Gt, Val = 5.0 },
                    new FilteringCondition { FldName = "KIND", Operation = ConditionType.Ne, Val = "x", LogicalOperator = FilterConditionLogicalOperator.Or },
                    new FilteringCondition { FldName = "SENDSTT", Operation = ConditionType.ctInList, Val = new List<int> { 1 } },
                    new FilteringCondition { FldName = "LATE", Operation = ConditionType.Eq, Val = "1" },
                    new FilteringCondition { FldName = "NOCFG", Operation = ConditionType.Eq, Val = "1" }
                };
                // After the merge SENDSTT keeps group 0 and is not a user condition, since the
                // user's SENDSTT adds nothing; the two KIND conditions share group 1, SUM gets
                // group 2, and LATE and NOCFG are dropped.
                Utils(new UltraGrid(), ListsCfg()).MergeFilterConditions(user, cfg);
                Assert.Equal(new[] { "SENDSTT:0:False", "KIND:1:True", "SUM:2:True", "KIND:1:True" },
                    cfg.Select(x => x.Name + ":" + x.GrpId + ":" + x.UserFilterCond));
                // The merged SUM condition takes its data type from the config.
                Assert.Equal(typeof(double), cfg.ElementAt(2).DataType);
                // The last KIND condition keeps its Or.
                Assert.Equal(FilterConditionLogicalOperator.Or, cfg.Last().LogicalOperator);
            });
        }

        [Fact]
        public void CustomConditionsCompareDatesByDayAndBlanksFollowTheValueList()
        {
            TestEnv.Run(() =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = DMF.Config.DMFEnvironment.AppCulture;
                DataTable t = ListsTable();
                // Row 3's STATE becomes empty.
                t.Rows[3]["STATE"] = DBNull.Value;
                using (Shown(t, out UltraGrid g))
                {
                    Utils(g, ListsCfg()).ApplyParams();
                    // ApplyParams hid DT; it is shown again so its filter cell can be used.
                    g.DisplayLayout.Bands[0].Columns["DT"].Hidden = false;
                    g.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
                    // The handler swaps each new condition for the program's own condition classes
                    // before the grid applies it.
                    g.BeforeRowFilterChanged += (s, e) => CustomFilterCondition.ReplaceFilterConditions(e);
                    Paint(g);
                    Type(g, "01.03.2024", "DT");
                    // Row 1 matches although its date carries 14:30, because dates are compared by
                    // day.
                    Assert.Equal(new[] { "Акт" }, Names(g));
                    Assert.IsType<CustomFilterCondition>(g.DisplayLayout.Bands[0].ColumnFilters["DT"].FilterConditions[0]);
                    g.DisplayLayout.Bands[0].ColumnFilters.ClearAllFilters();
                    ((UltraGridFilterCell)g.Rows.FilterRow.Cells["DT"]).FilterOperator = FilterComparisionOperator.DoesNotContain;
                    Type(g, "01.03.2024", "DT");
                    // Negated, the other three rows remain, the one without a date included.
                    Assert.Equal(new[] { "Рахунок акт", "Накладна", "Анульований" }, Names(g));
                    g.DisplayLayout.Bands[0].ColumnFilters.ClearAllFilters();
                    g.Rows.FilterRow.Cells["STATE"].Value = BlanksClass.Value;
                    // Blank covers row 1, whose code 2 has empty list text, row 2, whose code 3 is
                    // not in the list, and row 3, which has no value.
                    Assert.Equal(new[] { "Рахунок акт", "Накладна", "Анульований" }, Names(g));
                    g.Rows.FilterRow.Cells["STATE"].Value = NonBlanksClass.Value;
                    // Only row 0, whose code has a non-empty text, counts as non-blank.
                    Assert.Equal(new[] { "Акт" }, Names(g));
                    Assert.IsType<ValueListFilterCondition>(g.DisplayLayout.Bands[0].ColumnFilters["STATE"].FilterConditions[0]);
                }
            });
        }

        /// <summary>
        /// Key presses go to the grid's protected OnKeyDown.
        /// </summary>
        private static void Key(UltraGrid g, Keys key) => Call(g, "OnKeyDown", new KeyEventArgs(key));

        /// <summary>
        /// The active cell as "row:key", with "*" while it is in edit mode.
        /// </summary>
        private static string At(UltraGrid g) => g.ActiveCell.Row.Index + ":" + g.ActiveCell.Column.Key + (g.ActiveCell.IsInEditMode ? "*" : "");

        [Fact]
        public void InputGridMovesByKeysAppendsRowsAndHonoursACancelledUpdate()
        {
            TestEnv.Run(() =>
            {
                DataTable t = Docs();
                // Only ID, NAME and SUM remain, so SUM is the last column.
                t.Columns.Remove("DT");
                t.Columns.Remove("FLAG");
                using (Shown(t, out UltraGrid ug, new InputGrid()))
                {
                    InputGrid g = (InputGrid)ug;
                    g.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
                    // The template row at the bottom is where moving down from the last row lands.
                    g.DisplayLayout.Override.AllowAddNew = AllowAddNew.TemplateOnBottom;
                    g.Rows[0].Cells["NAME"].Activate();
                    // Activation alone puts an InputGrid cell into edit mode.
                    Assert.Equal("0:NAME*", At(g));
                    // Enter moves to the next column and stays in edit mode.
                    Key(g, Keys.Return);
                    Assert.Equal("0:SUM*", At(g));
                    Key(g, Keys.Down);
                    Assert.Equal("1:SUM*", At(g));
                    // Ctrl+End goes to the last data row's first column.
                    Key(g, Keys.Control | Keys.End);
                    Assert.Equal("3:ID*", At(g));
                    Key(g, Keys.Down);
                    Assert.Equal("4:ID*", At(g));
                    // Moving down from the last row added a row to the table, so it now has five.
                    Assert.Equal(5, t.Rows.Count);
                    Key(g, Keys.Control | Keys.Home);
                    Assert.Equal("0:ID*", At(g));
                    Key(g, Keys.Right);
                    Assert.Equal("0:NAME*", At(g));
                    // The handler cancels the update whenever the editor holds "погано".
                    g.BeforeCellUpdate += (s, e) => e.Cancel = g.Controls.OfType<TextBox>().Single().Text == "погано";
                    TextBox box = g.Controls.OfType<TextBox>().Single();
                    box.Text = "погано";
                    // With the caret at the end, Right tries to leave the cell instead of moving
                    // inside the text, so the cancel is what keeps the cell active.
                    box.SelectionStart = box.Text.Length;
                    Key(g, Keys.Right);
                    Assert.Equal("0:NAME*", At(g));
                    box.Text = "добре";
                    // With an accepted value, Enter commits it and moves on.
                    Key(g, Keys.Return);
                    Assert.Equal("0:SUM*", At(g));
                    Assert.Equal("добре", t.Rows[0]["NAME"]);
                }
            });
        }

        [Fact]
        public void SelectedRowsSurviveARebind()
        {
            TestEnv.Run(() =>
            {
                using (Shown(Docs(), out UltraGrid g))
                {
                    UGridSelRows<int> sel = new UGridSelRows<int>(g, "ID");
                    g.Rows[2].Selected = true;
                    g.Rows[1].Selected = true;
                    // The keys are saved in selection order: row 2 (ID 3), then row 1 (ID 2).
                    sel.SaveSelectedRows();
                    DataTable t = Docs();
                    t.DefaultView.Sort = "ID DESC";
                    // Rebound to a fresh table sorted by ID descending, so those rows now sit at
                    // other positions.
                    g.DataSource = t.DefaultView;
                    sel.LoadSelectedRows();
                    // The first saved key's row becomes active, not the top row (ID 4).
                    Assert.Equal(new[] { 3, 2 }, g.Selected.Rows.Cast<UltraGridRow>().Select(r => (int)r.Cells["ID"].Value));
                    Assert.Equal(3, g.ActiveRow.Cells["ID"].Value);
                }
            });
        }

        [Fact]
        public void PagerShowsPageOfPagesAndTheOnePageText()
        {
            // EditorDataFilterConvertArgs has only a non-public constructor, so it is built by
            // reflection with the direction and the value.
            Func<object, long, object> show = (v, pages) => new PagerComboDataFilter { PageCount = pages }.Convert((EditorDataFilterConvertArgs)Activator.CreateInstance(
                typeof(EditorDataFilterConvertArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { ConversionDirection.EditorToDisplay, v }, null));
            Assert.Equal("Сторінка 3 з 7", show(3, 7));
            // A page number past a single page still shows page 1 of 1.
            Assert.Equal("Сторінка 1 з 1", show(5, 1));
            // No value gives an empty text.
            Assert.Equal("", show(null, 7));
        }

        [Fact]
        public void ListViewDrawFilterDrawsEachItemInItsOwnForeColour()
        {
            TestEnv.Run(() =>
            {
                // Large bold text of full block characters, so the pixel sampled at x 20 lies
                // inside a glyph.
                Infragistics.Win.UltraWinListView.UltraListView lv = new Infragistics.Win.UltraWinListView.UltraListView { Width = 200, Height = 120, Font = new System.Drawing.Font("DejaVu Sans", 20, System.Drawing.FontStyle.Bold) };
                lv.Items.Add("a", "█████").Appearance.ForeColor = System.Drawing.Color.Red;
                lv.Items.Add("b", "█████").Appearance.ForeColor = System.Drawing.Color.Blue;
                // The first item is selected, so without a draw filter it is painted in the
                // selection colours, not red.
                lv.SelectedItems.Add(lv.Items[0]);
                Func<int, System.Drawing.Color> middle = i =>
                {
                    using (var bmp = new System.Drawing.Bitmap(lv.Width, lv.Height))
                    {
                        lv.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, lv.Width, lv.Height));
                        // Each item's height is taken as the font height plus 4, and the sample is
                        // taken in its middle.
                        int h = lv.Font.Height + 4;
                        return bmp.GetPixel(20, i * h + h / 2);
                    }
                };
                Assert.NotEqual(System.Drawing.Color.Red.ToArgb(), middle(0).ToArgb());
                // With the draw filter each item keeps its own fore colour, selected or not.
                lv.DrawFilter = new StyleOverridingFilter.ListViewDrawFilter();
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), middle(0).ToArgb());
                Assert.Equal(System.Drawing.Color.Blue.ToArgb(), middle(1).ToArgb());
            });
        }
        /// <summary>Answers the next save-file dialog with the path, as a user typing it and pressing Save.</summary>
        private static void SaveAs(string path)
        {
            // Polls every 50 ms on the UI thread until the dialog's window, type name
            // "DialogForm", shows.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == "DialogForm");
                if (f == null)
                    return;
                timer.Dispose();
                // The window's owner field holds the file dialog, whose file name box and save
                // button are its own private fields.
                object dialog = Field<object>(f, "owner");
                Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Field<Button>(dialog, "openSaveButton").PerformClick();
            };
            timer.Start();
        }

        /// <summary>Runs the export, answering the file dialog and the closing message; gives the message and the sheets.</summary>
        private static List<string[][]> Export(Action export, string file, out string message)
        {
            string text = null;
            // Both answers are queued before the export runs, since it opens the save dialog and
            // then the closing message modally.
            SaveAs(file);
            TestEnv.Answer<MsgBox>(m => { text = MsgText(m); m.DialogResult = DialogResult.OK; });
            export();
            message = text;
            using (FileStream fs = File.OpenRead(file))
            {
                // Read as the extension says: an .xlsx reader refuses a BIFF8 file.
                NPOI.SS.UserModel.IWorkbook wb = file.EndsWith(".xlsx") ? new NPOI.XSSF.UserModel.XSSFWorkbook(fs) : (NPOI.SS.UserModel.IWorkbook)new NPOI.HSSF.UserModel.HSSFWorkbook(fs);
                // Each sheet becomes its rows and each row its cells as "sheet name|text"; a
                // missing row gives null, and LastRowNum + 1 is the number of rows read.
                return Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetAt(i))
                    .Select(sh => Enumerable.Range(0, sh.LastRowNum + 1).Select(r => sh.GetRow(r)?.Cells.Select(c => sh.SheetName + "|" + c.ToString()).ToArray()).ToArray())
                    .ToList();
            }
        }

        [Fact]
        public void ExportWritesAllOrSelectedRowsWithConvertedValuesToXlsAndXlsx()
        {
            TestEnv.Run(() =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = DMF.Config.DMFEnvironment.AppCulture;
                string dir = TestEnv.TempDir("grids-xls");
                DataTable t = Docs();
                t.Columns.Remove("DT");
                using (Shown(t, out UltraGrid g))
                {
                    // The header row takes this caption, not the column key.
                    g.DisplayLayout.Bands[0].Columns["NAME"].Header.Caption = "Назва";
                    int waits = TestEnv.Window.WaitShownCount;
                    var sheets = Export(() => new ExportUltraGridToExcel(g).Export(), Path.Combine(dir, "all.xlsx"), out string msg);
                    // The main window's wait display was shown during the export.
                    Assert.True(TestEnv.Window.WaitShownCount > waits);
                    Assert.Equal("Експорт в Excel завершено успішно.", msg);
                    Assert.Equal(new[] { "Sheet1|ID", "Sheet1|Назва", "Sheet1|SUM", "Sheet1|FLAG" }, sheets[0][0]);
                    // Sheet row 2 holds the second data row, with 20.0 written as 20 and false as
                    // FALSE.
                    Assert.Equal(new[] { "Sheet1|2", "Sheet1|Рахунок акт", "Sheet1|20", "Sheet1|FALSE" }, sheets[0][2]);
                    // A header plus four data rows.
                    Assert.Equal(5, sheets[0].Length);
                    // The active row 1 and the selected row 3 are the rows the next export takes.
                    g.ActiveRow = g.Rows[1];
                    g.Rows[3].Selected = true;
                    ExportCellValueConvertHandler sum = (string col, object v, out bool replace) => { replace = col == "SUM"; return "≈" + v; };
                    // Exporting only those rows, with SUM values replaced by "≈" and the value,
                    // written with the application's decimal comma.
                    sheets = Export(() => new ExportUltraGridToExcel(g, false, true).Export(sum), Path.Combine(dir, "sel.xls"), out msg);
                    Assert.Equal(new[] { "Sheet1|Рахунок акт", "Sheet1|Анульований" }, sheets[0].Skip(1).Select(r => r[1]));
                    Assert.Equal(new[] { "Sheet1|≈20", "Sheet1|≈40,25" }, sheets[0].Skip(1).Select(r => r[2]));
                    // The export leaves no row hidden afterwards.
                    Assert.False(g.Rows[0].Hidden);
                }
            });
        }

        [Fact]
        public void ExportSpreadsRowsOverSheetsWhenOneXlsSheetIsFull()
        {
            TestEnv.Run(() =>
            {
                // Grouped by G, with a child row under the last row; the converted values go to their own sheet.
                DataSet ds = new DataSet();
                DataTable t = ds.Tables.Add("T"), c = ds.Tables.Add("C");
                t.Columns.Add("N", typeof(int));
                t.Columns.Add("G", typeof(int));
                // 65600 rows: G is 0 for N below 65530 and 1 for the last 70.
                for (int i = 0; i < 65600; i++)
                    t.Rows.Add(i, i < 65530 ? 0 : 1);
                c.Columns.Add("P", typeof(int));
                c.Columns.Add("NOTE");
                // The child row belongs to the last row, N 65599.
                c.Rows.Add(65599, "Дочірній");
                ds.Relations.Add("TC", t.Columns["N"], c.Columns["P"]);
                using (Shown(t, out UltraGrid g))
                {
                    g.DisplayLayout.Bands[0].SortedColumns.Add(g.DisplayLayout.Bands[0].Columns["G"], false, true);
                    ExportCellValueConvertHandler mark = (string col, object v, out bool replace) => { replace = col == "N"; return "≈" + v; };
                    var sheets = Export(() => new ExportUltraGridToExcel(g, false).Export(mark), Path.Combine(TestEnv.TempDir("grids-big"), "big.xls"), out string msg);
                    Assert.Contains("декілька аркушів", msg);
                    // An xls sheet holds at most 65536 rows; the first sheet holds a header, both
                    // group-by rows and N 0 to 65532 (1 + 2 + 65533), and the rest go to a second
                    // sheet of 71 rows.
                    Assert.Equal(new[] { 65536, 71 }, sheets.Select(sh => sh.Length));
                    // The second sheet begins with its own header "N", and its last row ends with
                    // the child's note.
                    Assert.Equal(new[] { "Sheet1|≈65532", "Sheet2|N", "Sheet2|≈65533", "Sheet2|≈65599", "Sheet2|Дочірній" },
                        new[] { sheets[0][65535][0], sheets[1][0][0], sheets[1][2][0], sheets[1][68][0], sheets[1][70].Last() });
                    // The child row under the last row stays visible after the export.
                    Assert.False(((UltraGridGroupByRow)g.Rows[1]).Rows.Last().ChildBands[0].Rows[0].Hidden);
                }
            });
        }

        [Fact]
        public void ExportOfSeveralGridsGivesASheetEach()
        {
            TestEnv.Run(() =>
            {
                DataTable lines = new DataTable();
                lines.Columns.Add("LINE");
                lines.Rows.Add("Рядок 1");
                using (Shown(Docs(), out UltraGrid g1))
                using (Shown(lines, out UltraGrid g2))
                {
                    string file = Path.Combine(TestEnv.TempDir("grids-many"), "many.xlsx");
                    // Each grid goes to its own sheet, named by its dictionary value.
                    var sheets = Export(() => new ExportUltraGridToExcel(new Dictionary<UltraGrid, string> { { g1, "Документи" }, { g2, "Рядки" } }).Export(), file, out string msg);
                    // The closing message ends with the file's path.
                    Assert.EndsWith(file, msg);
                    // Header plus four rows on the first sheet, header plus one line on the
                    // second.
                    Assert.Equal(new[] { 5, 2 }, sheets.Select(sh => sh.Length));
                    Assert.Equal(new[] { "Документи|Накладна", "Рядки|Рядок 1" }, new[] { sheets[0][3][1], sheets[1][1][0] });
                }
            });
        }
    }
}
