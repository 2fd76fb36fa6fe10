/*
 * Renders the program's custom-drawn controls into bitmaps and checks colours at chosen pixels.
 * Draw hosts a control in a shown form when it has none, lets pending messages run, and captures
 * the control. Is compares exact colours, Near allows a small tolerance for gradients, and Dark
 * counts near-black pixels to tell whether text or glyphs were drawn. Mode writes the interop
 * setting and clears Globals' private _InteropMode so the new mode is read. Each test disposes the
 * form Draw created through FindForm.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZvitClientInterface.Client;
using ZvitClientInterface.Controls;
using ZvitInterface;

namespace ZvitClientInterface.Tests
{
    /// <summary>The program's look: draw filters, palette, coloured controls, strip renderer and tool strip hosts, drawn into bitmaps.</summary>
    public class LookTests
    {
        /// <summary>Shows the control alone in a form and draws it into a bitmap.</summary>
        private static Bitmap Draw(Control c)
        {
            // A control already on a form is drawn in place, so repeated Draw calls never
            // re-parent it.
            Form form = c.FindForm();
            if (form == null)
            {
                // The host form is 20 pixels larger than the control and is shown, so the control
                // gets a handle and a layout before it is captured.
                form = new Form { ClientSize = new Size(c.Width + 20, c.Height + 20) };
                form.Controls.Add(c);
                form.Show();
            }
            // Pending layout and paint messages run here, before the capture.
            Application.DoEvents();
            var bmp = new Bitmap(c.Width, c.Height);
            c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
            return bmp;
        }

        /// <summary>
        /// ToArgb is compared because Color equality also compares known-colour names, which would
        /// tell Color.Orange and the same ARGB value apart.
        /// </summary>
        private static bool Is(Color c, Color expected) => c.ToArgb() == expected.ToArgb();

        /// <summary>
        /// A tolerance of 6 per channel absorbs the rounding at points inside a gradient.
        /// </summary>
        private static bool Near(Color c, Color expected) =>
            Math.Abs(c.R - expected.R) <= 6 && Math.Abs(c.G - expected.G) <= 6 && Math.Abs(c.B - expected.B) <= 6;

        /// <summary>
        /// A pixel counts when R + G + B is below 200: black text (0) counts, mid-gray (128 per
        /// channel, 384 in all) does not.
        /// </summary>
        private static int Dark(Bitmap bmp, Rectangle area) =>
            Enumerable.Range(area.Left, area.Width).SelectMany(x => Enumerable.Range(area.Top, area.Height).Select(y => bmp.GetPixel(x, y)))
                .Count(c => c.R + c.G + c.B < 200);

        private static void Mode(PrgInteropMode mode)
        {
            TestEnv.Server.SetSetting("InteropMode", mode);
            typeof(Globals).GetField("_InteropMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void TabFiltersFillTheActiveTabOutlineTheOthersCrossTheCloseButtonsAndHideTextInBs4()
        {
            TestEnv.Run(() =>
            {
                var tabs = new UltraTabControl { Size = new Size(300, 30) };
                tabs.Tabs.Add("a", "Звіти");
                tabs.Tabs.Add("b", "Архів").AllowClosing = DefaultableBoolean.True;
                tabs.DrawFilter = new ColorTabDrawFilter(true, Color.Orange) { HasCloseButtons = true };
                Bitmap bmp = Draw(tabs);
                // h approximates the tab row's height, used for the vertical centre and the close
                // box.
                int h = tabs.Font.Height + 8;
                // The second tab starts just after the active one's fill: its left outline is orange, its inside is not.
                int left = Enumerable.Range(0, 300).First(x => !Is(bmp.GetPixel(x, 3), Color.Orange)) - 1;
                // right is the last orange pixel on row 3 past left, that is, the second tab's
                // right outline.
                int right = Enumerable.Range(left + 1, 299 - left).Last(x => Is(bmp.GetPixel(x, 3), Color.Orange));
                Assert.True(Is(bmp.GetPixel(3, 3), Color.Orange) && Is(bmp.GetPixel(left, h / 2), Color.Orange) && Is(bmp.GetPixel(right, h / 2), Color.Orange));
                Assert.False(Is(bmp.GetPixel(left + 3, 3), Color.Orange));
                // The close cross is expected in a 14-pixel square ending 4 pixels before the
                // right outline, centred on the tab's height.
                Rectangle close = new Rectangle(right - 18, (h - 14) / 2, 14, 14);
                Assert.True(Dark(bmp, close) > 6);

                // The default filter fills the active tab light gray and draws no cross.
                tabs.DrawFilter = new ColorTabDrawFilter();
                bmp = Draw(tabs);
                Assert.True(Is(bmp.GetPixel(3, 3), ZvitColors.LightGray));
                Assert.Equal(0, Dark(bmp, close));

                // In imMedoc mode TabDrawFilter fills with the given colour. In BS4 mode it fills
                // nothing and draws no dark pixels at all, so the tab text is hidden too.
                Mode(PrgInteropMode.imMedoc);
                tabs.DrawFilter = new TabDrawFilter(Color.Orange);
                Assert.True(Is(Draw(tabs).GetPixel(3, 3), Color.Orange));
                Mode(PrgInteropMode.BS4);
                try
                {
                    tabs.DrawFilter = new TabDrawFilter(Color.Orange);
                    bmp = Draw(tabs);
                    Assert.False(Is(bmp.GetPixel(3, 3), Color.Orange));
                    Assert.Equal(0, Dark(bmp, new Rectangle(0, 0, 300, h)));
                }
                finally
                {
                    // The mode is put back even when an assert fails, so the setting does not leak
                    // into other tests.
                    Mode(PrgInteropMode.imMedoc);
                }
                tabs.FindForm().Dispose();
            });
        }

        [Fact]
        public void ToolbarFilterPaintsToolbarsAndToolsInTheSubsystemColourWithAnOptionalBorder()
        {
            TestEnv.Run(() =>
            {
                var mgr = new UltraToolbarsManager(new System.ComponentModel.Container());
                mgr.Tools.AddRange(new ToolBase[] { new ButtonTool("print") });
                mgr.Tools["print"].SharedProps.Caption = "Друк";
                var bar = new UltraToolbar("main");
                bar.NonInheritedTools.AddRange(new ToolBase[] { mgr.Tools["print"] });
                mgr.Toolbars.AddRange(new[] { bar });
                // The toolbar draws only inside a dock area, so the dock area is what gets
                // captured.
                var dock = new UltraToolbarsDockArea { DockedPosition = DockedPosition.Top, ToolbarsManager = mgr, Size = new Size(200, 30) };
                var filter = new ColorToolbarDrawFilter(Color.LightSteelBlue);
                mgr.DrawFilter = filter;
                Bitmap bmp = Draw(dock);
                // The toolbar's back, the tool's back and the toolbar's inner edge all take the colour.
                Assert.True(new[] { bmp.GetPixel(190, 15), bmp.GetPixel(4, 4), bmp.GetPixel(1, 15) }.All(c => Is(c, Color.LightSteelBlue)));

                // With DrawBorder on, the inner edge and the bottom row turn dark gray while the
                // toolbar's back keeps the colour.
                filter.DrawBorder = true;
                bmp = Draw(dock);
                Assert.True(Is(bmp.GetPixel(1, 15), Color.FromArgb(85, 85, 85)) && Is(bmp.GetPixel(190, 29), Color.FromArgb(85, 85, 85)));
                Assert.True(Is(bmp.GetPixel(190, 15), Color.LightSteelBlue));
                dock.FindForm().Dispose();
            });
        }

        [Fact]
        public void SelectionFilterPaintsActiveAndSelectedRowsItemsAndNodesInTheControlsActiveColourAndDisabledEditorsGray()
        {
            TestEnv.Run(() =>
            {
                Color active = ZvitColors.SelectedRowColor;
                var table = new DataTable("T");
                table.Columns.Add("NAME");
                table.Columns.Add("CODE");
                for (int i = 0; i < 3; i++)
                    table.Rows.Add("Рядок " + i, i.ToString());
                var grid = new UltraGrid { Size = new Size(260, 120), DataSource = table };
                grid.DisplayLayout.Override.ActiveRowAppearance.BackColor = active;
                grid.ActiveCell = grid.Rows[0].Cells[0];
                grid.Rows[1].Selected = true;
                grid.Rows[1].Cells[1].Appearance.BackColor = Color.Yellow;
                // h is the assumed row height. Cell samples a point near the right end of a column
                // taken as 100 pixels wide, below the header row.
                int h = grid.Font.Height + 6;
                Color Cell(Bitmap b, int row, int col) => b.GetPixel(col * 100 + 95, (row + 1) * h + 3);
                // Without the filter the active cell and the selected row show the system highlight.
                Bitmap bmp = Draw(grid);
                // This is the baseline before the filter: the active cell and the selected row
                // show the system highlight.
                Assert.True(Is(Cell(bmp, 0, 0), SystemColors.Highlight) && Is(Cell(bmp, 1, 0), SystemColors.Highlight));
                grid.DrawFilter = new ZvitColorSelection(grid);
                bmp = Draw(grid);
                // Both cells of the active row and the selected row's first cell take the active
                // colour. The cell with its own yellow back keeps it, and the third row is
                // untouched.
                Assert.Equal(new[] { true, true, true, false, false }, new[] { Cell(bmp, 0, 0), Cell(bmp, 0, 1), Cell(bmp, 1, 0), Cell(bmp, 1, 1), Cell(bmp, 2, 0) }
                    .Select(c => Is(c, active)));
                Assert.True(Is(Cell(bmp, 1, 1), Color.Yellow));
                // The active cell in edit mode keeps its own back colour.
                grid.PerformAction(UltraGridAction.EnterEditMode);
                Assert.True(grid.ActiveCell.IsInEditMode && Is(Cell(Draw(grid), 0, 0), SystemColors.Highlight));
                grid.FindForm().Dispose();

                var list = new UltraListView { Size = new Size(150, 80) };
                list.ItemSettings.ActiveAppearance.BackColor = active;
                foreach (string key in new[] { "a", "b", "c" })
                    list.Items.Add(key, key);
                list.Items[0].Activate();
                list.SelectedItems.Add(list.Items[1]);
                list.DrawFilter = new ZvitColorSelection(list);
                bmp = Draw(list);
                // lh is the assumed item height, used for both the list and the tree below.
                int lh = list.Font.Height + 4;
                Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => Is(bmp.GetPixel(140, i * lh + 3), active)));
                list.FindForm().Dispose();

                var tree = new UltraTree { Size = new Size(150, 80) };
                tree.Override.ActiveNodeAppearance.BackColor = active;
                UltraTreeNode[] nodes = Enumerable.Range(0, 3).Select(i => tree.Nodes.Add()).ToArray();
                tree.ActiveNode = nodes[0];
                nodes[1].Selected = true;
                tree.DrawFilter = new ZvitColorSelection(tree);
                bmp = Draw(tree);
                Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => Is(bmp.GetPixel(140, i * lh + 3), active)));
                tree.FindForm().Dispose();

                var editor = new UltraTextEditor { Size = new Size(100, 22), Enabled = false, Text = "1234" };
                editor.DrawFilter = new ZvitEditorColor.DrawFilter();
                // A disabled editor is filled with ZvitEditorColor.DISABLED through its draw
                // filter.
                Assert.True(Is(Draw(editor).GetPixel(95, 11), ZvitEditorColor.DISABLED));
                editor.FindForm().Dispose();
            });
        }

        [Fact]
        public void PaletteLabelAndPanelDrawInTheProgramsColours()
        {
            TestEnv.Run(() =>
            {
                // BaseColor depends on the mode: light gray in Dev, BaseGray in imMedoc.
                Mode(PrgInteropMode.Dev);
                Color dev = ZvitColors.BaseColor;
                Mode(PrgInteropMode.imMedoc);
                Assert.True(Is(dev, ZvitColors.LightGray));
                Assert.Equal(ZvitColors.BaseGray, ZvitColors.BaseColor);

                var label = new ZvitColorLabel { Text = "Підсумок", Size = new Size(120, 24) };
                Bitmap bmp = Draw(label);
                // The default fill covers the whole label, borders included, and the text stays on top.
                Assert.True(Is(bmp.GetPixel(0, 0), Color.FromArgb(222, 221, 223)) && Is(bmp.GetPixel(115, 12), Color.FromArgb(222, 221, 223)));
                Assert.True(Dark(bmp, new Rectangle(0, 0, 120, 24)) > 10);
                label.Appearance.BackColor = ZvitColors.LightGray;
                Assert.True(Is(Draw(label).GetPixel(0, 0), ZvitColors.LightGray));
                label.FindForm().Dispose();

                var panel = new ZvitColorPanel { BackColor = Color.White, Size = new Size(60, 40) };
                // A white back colour is drawn as BaseGray, while any other colour is drawn as
                // set.
                Assert.True(Is(Draw(panel).GetPixel(30, 20), ZvitColors.BaseGray));
                panel.BackColor = Color.Honeydew;
                Assert.True(Is(Draw(panel).GetPixel(30, 20), Color.Honeydew));
                panel.FindForm().Dispose();
            });
        }

        [Fact]
        public void RequiredTextEditorShowsCornsilk()
        {
            TestEnv.Run(() =>
            {
                var editor = new ZvitReqTextEditor { Size = new Size(100, 22) };
                editor.Appearance.BackColor = Color.White;
                // The fill is Cornsilk whatever the appearance's back colour and whether the
                // editor is empty or filled.
                Assert.True(Is(Draw(editor).GetPixel(95, 11), Color.Cornsilk));
                editor.Text = "12345678";
                Assert.True(Is(Draw(editor).GetPixel(95, 11), Color.Cornsilk));
                editor.FindForm().Dispose();
            });
        }

        [Fact]
        public void StripRendererDrawsTheGradientBandAndBorderOnToolAndMenuStrips()
        {
            TestEnv.Run(() =>
            {
                foreach (ToolStrip strip in new ToolStrip[] { new ToolStrip(new ToolStripButton("Друк")), new MenuStrip() })
                {
                    // With docking off and AutoSize off, the strip keeps the fixed 200 x 26 size
                    // the sample points assume.
                    strip.Dock = DockStyle.None;
                    strip.AutoSize = false;
                    strip.Size = new Size(200, 26);
                    strip.Renderer = new zvit.controls.ZvitStripRenderer();
                    Bitmap bmp = Draw(strip);
                    // Near is used for the gradient's top and bottom, exact colours for the bottom
                    // and right border lines. The same checks run for a ToolStrip and a MenuStrip.
                    Assert.True(Near(bmp.GetPixel(150, 1), Color.FromArgb(227, 239, 255)));
                    Assert.True(Near(bmp.GetPixel(150, 23), Color.FromArgb(193, 219, 255)));
                    Assert.True(Is(bmp.GetPixel(150, 25), Color.FromArgb(129, 155, 207)) && Is(bmp.GetPixel(199, 10), Color.FromArgb(129, 155, 207)));
                    strip.FindForm().Dispose();
                }
            });
        }

        [Fact]
        public void GroupBoxPanelDrawsItsRoundedShadowInsideThePadding()
        {
            TestEnv.Run(() =>
            {
                var panel = new ZvitGroupBoxPanel { BackColor = Color.Navy, Padding = new Padding(10), Size = new Size(120, 80) };
                Bitmap bmp = Draw(panel);
                // The padding, the panel's middle and the corner at (10, 10) stay navy; the last
                // one shows that the corner is rounded off.
                Assert.True(new[] { bmp.GetPixel(5, 40), bmp.GetPixel(40, 40), bmp.GetPixel(10, 10) }.All(c => Is(c, Color.Navy)));
                // Points along the inner edge of the padding are light on every side.
                Assert.True(new[] { bmp.GetPixel(10, 40), bmp.GetPixel(13, 40), bmp.GetPixel(60, 10), bmp.GetPixel(109, 40), bmp.GetPixel(60, 69) }.All(c => c.B > 200 && c.R > 200));
                panel.FindForm().Dispose();
            });
        }

        [Fact]
        public void ToolStripHostsCarryCheckBoxAndDateEditorsAndDateEditorClears()
        {
            TestEnv.Run(() =>
            {
                var check = new ToolStripCheckBox();
                var date = new ToolStripDateTime();
                var strip = new ToolStrip(check, date);
                var form = new Form();
                form.Controls.Add(strip);
                form.Show();
                // The hosted check box is 70 pixels wide and starts unchecked.
                Assert.Equal(70, check.Editor.Width);
                Assert.False(check.Editor.Checked);

                object sender = null;
                // OnEditorValueChanged is wired by hand. It re-raises the editor's change with the
                // host as sender, both for a date and for a DBNull clear.
                date.Editor.ValueChanged += date.OnEditorValueChanged;
                date.EditorValueChanged += (s, e) => sender = s;
                date.Editor.Value = new DateTime(2026, 3, 31);
                Assert.Same(date, sender);
                sender = null;
                date.Editor.Value = DBNull.Value;
                Assert.Same(date, sender);

                var editor = new DateTimeEditor { Value = new DateTime(2026, 3, 31), Size = new Size(140, 22) };
                Bitmap bmp = Draw(editor);
                Rectangle text = new Rectangle(3, 3, 80, editor.Height - 6);
                int dated = Dark(bmp, text);
                // After the "clear" button is added, the editor shows one Button child. Clicking
                // it sets DBNull and empties the text area.
                editor.ButtonsRight.Add(new EditorButton("clear"));
                Assert.Equal(1, editor.ButtonsRight.Count);
                editor.Controls.OfType<Button>().Single().PerformClick();
                Assert.Equal(DBNull.Value, editor.Value);
                Assert.True(dated > 10 && Dark(Draw(editor), text) == 0);
                // F4 never reaches the editor's own key handling.
                int keys = 0;
                editor.KeyDown += (s, e) => keys++;
                // F4 is sent first and F2 second; only F2 reaches KeyDown.
                foreach (Keys key in new[] { Keys.F4, Keys.F2 })
                    typeof(DateTimeEditor).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { new KeyEventArgs(key) });
                Assert.Equal(1, keys);
                editor.FindForm().Dispose();
                form.Dispose();
            });
        }
    }
}
