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
using NPOI.SS.UserModel;
using Xunit;
using ZvitClientInterface.Client;
using ZvitInterface.RstCommon;

namespace ZvitClientInterface.Tests
{
    public class GridsTests
    {
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);

        private static DataTable Docs()
        {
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
            Form f = new Form { Name = "FormDocs", Width = 700, Height = 400 };
            grid = g ?? new UltraGrid();
            grid.Name = "ugDocs";
            grid.Dock = DockStyle.Fill;
            f.Controls.Add(grid);
            grid.DataSource = source;
            f.Show();
            Paint(grid);
            return f;
        }

        private static void Paint(UltraGrid g)
        {
            g.Refresh();
            Application.DoEvents();
        }

        private static string[] Names(UltraGrid g) =>
            g.Rows.GetFilteredInNonGroupByRows().Select(r => (string)r.Cells["NAME"].Value).ToArray();

        /// <summary>Clicks the column's filter cell, types the text into its editor and leaves the cell.</summary>
        private static void Type(UltraGrid g, string text, string key = "NAME")
        {
            g.Rows.FilterRow.Cells[key].Activate();
            g.PerformAction(UltraGridAction.EnterEditMode);
            g.Controls.OfType<ComboBox>().Single().Text = text;
            g.PerformAction(UltraGridAction.ExitEditMode);
        }

        private static string MsgText(MsgBox m) => Field<LabelControl>(m, "_lblText").Text;

        [Fact]
        public void SaveViewAndLoadViewRoundTripTheLayoutSortGroupAndFilter()
        {
            TestEnv.Run(() =>
            {
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.DeleteFromLocalStorage();
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    b.Columns["NAME"].Header.VisiblePosition = 0;
                    b.Columns["ID"].Header.VisiblePosition = 1;
                    b.Columns["SUM"].Width = 155;
                    b.Columns["DT"].Hidden = true;
                    b.Columns["NAME"].Header.Caption = "Назва";
                    b.SortedColumns.Add(b.Columns["FLAG"], false, true);
                    b.SortedColumns.Add(b.Columns["ID"], true, false);
                    gc.FilterOn();
                    Type(g, "акт");
                    Assert.Equal(new[] { "Акт", "Рахунок акт" }, Names(g).OrderBy(n => n));
                    gc.SaveView(true);
                }
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.LoadView();
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    Assert.Equal(new[] { 0, 1 }, new[] { b.Columns["NAME"].Header.VisiblePosition, b.Columns["ID"].Header.VisiblePosition });
                    Assert.Equal(155, b.Columns["SUM"].Width);
                    Assert.True(b.Columns["DT"].Hidden);
                    Assert.Equal("Назва", b.Columns["NAME"].Header.Caption);
                    Assert.True(b.Columns["FLAG"].IsGroupByColumn);
                    Assert.Equal(SortIndicator.Descending, b.Columns["ID"].SortIndicator);
                    Assert.False(g.DisplayLayout.GroupByBox.Hidden);
                    Assert.True(g.Rows[0].IsGroupByRow);
                    Assert.False(g.Rows.FilterRow.Hidden);
                    Assert.Equal(new[] { "Рахунок акт", "Акт" }, Names(g));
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
                }
            });
        }

        private static RstCommonConfig Cfg()
        {
            RstCommonConfig cfg = new RstCommonConfig();
            string[] names = { "ID", "NAME", "SUM", "DT", "FLAG" };
            for (int i = 0; i < names.Length; i++)
                cfg.Fields.Add(new FieldDescription { Name = names[i], Caption = "Поле " + i, Width = 70, VisiblePosition = i });
            return cfg;
        }

        private static void NoFlag(string name, out bool byDefault, out bool permanently)
        {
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
                    file = Path.ChangeExtension(Field<string>(gc, "_SettingsFileName"), ".cmn.cfg");
                    File.Delete(file);
                    gc = new GridController(g, Cfg(), NoFlag);
                    gc.LoadView();
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    Assert.True(b.Columns["FLAG"].Hidden);
                    Assert.True(b.Columns["SUM"].Hidden);
                    b.Columns["NAME"].Width = 180;
                    b.Columns["NAME"].Header.VisiblePosition = 0;
                    b.Columns["ID"].Header.VisiblePosition = 1;
                    b.Columns["DT"].SortIndicator = SortIndicator.Descending;
                    gc.SaveView();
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
                    Assert.True(b.Columns["FLAG"].Hidden);
                }
                Assert.Contains("name=\"FLAG\" excluded=\"False\"", File.ReadAllText(file));
                File.Delete(file);
            });
        }

        [Fact]
        public void FilterOnAndOffSwitchTheRowAndToolsAndTheConfigRestoresTheRows()
        {
            TestEnv.Run(() =>
            {
                ButtonTool on = TestEnv.Window.GetButtonToolByName("filter_on"), off = TestEnv.Window.GetButtonToolByName("filter_off");
                string xml;
                using (Shown(Docs(), out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.CanEnableMainWindowButtons = true;
                    gc.FilterOn();
                    Assert.False(g.Rows.FilterRow.Hidden);
                    Assert.True(!on.SharedProps.Visible && off.SharedProps.Visible);
                    Assert.True(g.ActiveCell.IsFilterRowCell && g.ActiveCell.IsInEditMode);
                    Type(g, "НАКЛ");
                    Assert.Equal(new[] { "Накладна" }, Names(g));
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    b.ColumnFilters["ID"].FilterConditions.Add(new FilterCondition(b.Columns["ID"], FilterComparisionOperator.GreaterThan, 2));
                    xml = gc.GetXMLFilterConfig();
                    gc.FilterOff();
                    Assert.True(g.Rows.FilterRow.Hidden && on.SharedProps.Visible && !off.SharedProps.Visible);
                    Assert.Equal(4, Names(g).Length);
                    b.ColumnFilters["NAME"].FilterConditions.Add(new FilterCondition(b.Columns["NAME"], FilterComparisionOperator.Equals, "Анульовано"));
                    Assert.Empty(Names(g));
                    string old = gc.GetXMLFilterConfig();
                    using (Shown(Docs(), out UltraGrid g2))
                    {
                        GridController gc2 = new GridController(g2);
                        gc2.SetFilterAccordingToConfig(xml);
                        Assert.Equal(new[] { "Накладна" }, Names(g2));
                        gc2.SetFilterAccordingToConfig(old, true);
                        Assert.Equal(new[] { "Анульований" }, Names(g2));
                    }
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
                ds.Relations.Add("P_C", p.Columns["ID"], c.Columns["PID"]);
                using (Shown(ds, out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    gc.FilterOn();
                    Type(g, "бета");
                    Assert.Empty(Names(g));
                    gc.FilterOff();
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
                    Action next = () => { find.PerformClick(); found.Add(g.ActiveCell.Row.Index + ":" + g.ActiveCell.Column.Key); };
                    s.SearchText = "акт";
                    next(); next(); next(); next();
                    Assert.Equal(new[] { "0:NAME", "0:NOTE", "1:NAME", "2:NAME" }, found);
                    string asked = null;
                    TestEnv.Answer<MsgBox>(m => { asked = MsgText(m); m.DialogResult = DialogResult.Yes; });
                    next();
                    Assert.StartsWith("Пошук дійшов до кінця таблиці.", asked);
                    Assert.Equal("0:NAME", found.Last());
                    s.MachCase = true;
                    next();
                    Assert.Equal("2:NAME", found.Last());
                    s.SearchText = "Немає";
                    TestEnv.Answer<MsgBox>(m => { asked = MsgText(m); m.DialogResult = DialogResult.OK; });
                    find.PerformClick();
                    Assert.Equal("Збігів не знайдено.", asked);
                    gc.CloseSearch();
                    Assert.True(s.IsDisposed);
                }
            });
        }

        private static void Tool(Form f, string key)
        {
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
                    GridController gc = new GridController(g);
                    gc.DeleteFromLocalStorage();
                    gc.AllowHideEmptyColumns = true;
                    UltraGridBand b = g.DisplayLayout.Bands[0];
                    TestEnv.Answer<FormGridController>(f =>
                    {
                        UltraGrid ug = Field<UltraGrid>(f, "UGController");
                        Assert.True(Field<Control>(f, "uceCheckEmpty").Visible);
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "DT").Cells["Visible"].Value = false;
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "SUM").Activate();
                        Tool(f, "ButtonToolUp");
                        f.HideEmptyColumns = true;
                        Field<SimpleButton>(f, "ubtOK").PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, gc.Show());
                    Assert.True(b.Columns["DT"].Hidden);
                    Assert.Equal(1, b.Columns["SUM"].Header.VisiblePosition);
                    Assert.Equal(2, b.Columns["NAME"].Header.VisiblePosition);
                    Assert.True(gc.HideEmptyColumns);
                    TestEnv.Answer<FormGridController>(f =>
                    {
                        UltraGrid ug = Field<UltraGrid>(f, "UGController");
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "ID").Activate();
                        Tool(f, "ButtonToolDown");
                        ug.Rows.Single(r => (string)r.Cells["Key"].Value == "FLAG").Cells["Visible"].Value = false;
                        Field<SimpleButton>(f, "ubtCancel").PerformClick();
                    });
                    Assert.Equal(DialogResult.Cancel, gc.Show());
                    Assert.Equal(0, b.Columns["ID"].Header.VisiblePosition);
                    Assert.False(b.Columns["FLAG"].Hidden);
                    Assert.True(b.Columns["DT"].Hidden);
                    TestEnv.Answer<FormGridController>(f =>
                    {
                        Tool(f, "ButtonToolDefault");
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
                t.Columns.Add("SEL", typeof(bool)).DefaultValue = false;
                t.Columns.Add("EMPTY");
                foreach (DataRow r in t.Rows)
                    r["SEL"] = false;
                using (Shown(t, out UltraGrid g))
                {
                    GridController gc = new GridController(g);
                    Assert.True(GridController.IsEmpty(g));
                    g.Rows[1].Selected = true;
                    g.Rows[3].Selected = true;
                    List<int> ids = new List<int>();
                    gc.ForEachSelectedRow(r => { ids.Add((int)r.Cells["ID"].Value); return true; });
                    Assert.Equal(new[] { 2, 4 }, ids);
                    Assert.Equal(2, GridController.GetSelectedRows(g).Length);
                    GridController.SetSelectedRow(g, g.Rows[2]);
                    Assert.Same(g.Rows[2], GridController.GetSelectedRows(g).Single());
                    Assert.Same(g.Rows[2], g.ActiveRow);
                    Paint(g);
                    Assert.Equal(4, GridController.GetVisibleRowsFromSceen(g).Count);
                    gc.DoHideEmptyColumns();
                    Assert.True(g.DisplayLayout.Bands[0].Columns["EMPTY"].Hidden);
                    Assert.False(g.DisplayLayout.Bands[0].Columns["SUM"].Hidden);
                    gc.ShowMultiSelectCheckBox(0, "SEL", true);
                    Paint(g);
                    Call(g, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    Assert.Equal(4, gc.GetCheckedRows<DataRow>("SEL").Count);
                    gc.SetReadOnly(true);
                    Assert.False(g.Rows[0].Cells["NAME"].CanEnterEditMode);
                    FilterCondition c = new FilterCondition(g.DisplayLayout.Bands[0].Columns["DT"], FilterComparisionOperator.DoesNotContain, "1");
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
                    g.ActiveRow = g.Rows[2];
                    int rows = -1, active = -1;
                    Action<FormZBase> look = f =>
                    {
                        UltraGrid v = f.Controls.OfType<UltraGrid>().Single();
                        rows = v.Rows.Count;
                        active = v.ActiveRow?.Index ?? -1;
                        f.Close();
                    };
                    TestEnv.Answer(look);
                    GridController.ShowUltraGridDataSource(g);
                    Assert.Equal(new[] { 4, 2 }, new[] { rows, active });
                    TestEnv.Answer(look);
                    GridController.ShowDataTable(Docs());
                    Assert.Equal(4, rows);
                    TestEnv.Answer<FormZBase>(f =>
                    {
                        UltraGrid v = f.Controls.OfType<UltraGrid>().Single();
                        rows = v.Rows.Count;
                        Assert.Equal("System.Double", v.Rows[2].Cells["DataType"].Value);
                        f.Close();
                    });
                    GridController.ShowUltraGridScheme(g);
                    Assert.Equal(5, rows);
                }
            });
        }
    }
}
