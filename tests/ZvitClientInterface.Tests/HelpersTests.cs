/*
 * Tests drive the client's shared helpers against the in-memory server store and the test main
 * window that TestEnv supplies, running each body through TestEnv.Run. Tests seed store tables
 * with Add and build signed operation payloads with OpBlock. Modal message boxes are answered by a
 * Msgs instance, which also collects their texts for the asserts. Globals.Ctx is set by the tests
 * that need a user and set back to null at their end. Tests that change the interop mode clear
 * Globals' private _InteropMode field by reflection, and clear it again in finally, so the changed
 * mode does not reach other tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZvitClientInterface.Client;
using ZvitInterface;
using ZvitInterface.Adm;
using ZvitShared.Helpers;

namespace ZvitClientInterface.Tests
{
    /// <summary>The helpers the main program calls: access rights, encodings, tree/menu/window utilities and Utils.</summary>
    public class HelpersTests
    {
        /// <summary>Answers every MsgBox that shows while it lives with the result, keeping its text.</summary>
        private sealed class Msgs : IDisposable
        {
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread's message loop, so it still fires while
            /// a modal MsgBox runs its own loop; that is what lets it answer a box that is blocking
            /// the code under test.
            /// </summary>
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
            /// <summary>
            /// Texts are appended in the order the boxes were answered, so tests can index them by
            /// call order.
            /// </summary>
            public readonly List<string> Texts = new List<string>();

            public Msgs(DialogResult result = DialogResult.OK)
            {
                _timer.Tick += (s, e) =>
                {
                    // Only visible boxes whose DialogResult is still None are taken, so a box
                    // answered but not yet closed is not counted again on the next tick. ToList
                    // snapshots OpenForms because answering a box closes it and changes that
                    // collection during enumeration.
                    foreach (MsgBox box in Application.OpenForms.OfType<MsgBox>().Where(f => f.Visible && f.DialogResult == DialogResult.None).ToList())
                    {
                        // The text is read from MsgBox's private _lblText field, with newlines
                        // removed so asserts can match text the box wraps over several lines.
                        Texts.Add(((Control)typeof(MsgBox).GetField("_lblText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box)).Text.Replace("\n", ""));
                        // Setting DialogResult on a modal form closes it and makes ShowDialog
                        // return this value, so the code under test sees the chosen answer.
                        box.DialogResult = result;
                    }
                };
                _timer.Start();
            }

            /// <summary>
            /// Stopping the timer means boxes shown after the using block are no longer answered.
            /// </summary>
            public void Dispose() => _timer.Dispose();
        }

        /// <summary>Adds a row to a table of the server's store from column/value pairs.</summary>
        private static DataRow Add(string table, params object[] values)
        {
            // Values come in name/value pairs: even indexes are column names, odd indexes their
            // values. For example, Add("USERROLE", "USERID", 2L, "ROLEID", 10L) sets two columns
            // and leaves the others at their defaults. An odd count throws on values[i + 1].
            DataRow row = TestEnv.Server.Store.Tables[table].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            // The row goes straight into the store's table, so the code under test sees it at
            // once. The returned row lets a test read the columns that code writes later.
            TestEnv.Server.Store.Tables[table].Rows.Add(row);
            return row;
        }

        /// <summary>
        /// One SIGNER element is written per "title|drfo|name" string split on '|'; a string with
        /// fewer than three parts throws. The text is inserted without escaping, so callers pass
        /// text with no markup characters.
        /// </summary>
        private static byte[] OpBlock(string text, params string[] signers) => Encoding.UTF8.GetBytes("<OPBLOCK><TEXT>" + text + "</TEXT>" +
            string.Concat(signers.Select(s => s.Split('|')).Select(s => $"<SIGNER TITLE=\"{s[0]}\" DRFO=\"{s[1]}\" NAME=\"{s[2]}\"/>")) + "</OPBLOCK>");

        [Fact]
        public void SubSystemAccessAnswersFromTheUsersRolesAndCachesUntilReset()
        {
            TestEnv.Run(() =>
            {
                // User 2 is the USERID the role rows below are keyed on.
                Globals.Ctx = new Ctx(2, "buh", 1);
                // Answers are cached across calls (the receive-all asserts below show this), so
                // the cache is cleared before the rows are seeded.
                SubSystemAccess.ResetCache();
                // User 2 gets role 10 directly through USERROLE, and role 11 through workgroup 20
                // (USERGROUP plus GROUPROLE). Both routes must count.
                Add("RoleCust", "code", 10L, "name", "Nal");
                Add("RoleCust", "code", 11L, "name", "Zp.1=5");
                Add("USERROLE", "USERID", 2L, "ROLEID", 10L);
                Add("Workgroups", "code", 20L);
                Add("USERGROUP", "USERID", 2L, "GROUPID", 20L);
                Add("GROUPROLE", "GROUPID", 20L, "ROLEID", 11L);

                // Nal is granted by role 10. Zp alone is refused although role 11's name starts
                // with Zp. Zp | Nal passes, so a combined flag is granted when any one of its
                // subsystems is. The four-argument call with 1 and 5 matches the numbers in role
                // 11's name. No Msgs is active here, so none of these calls may show a box.
                Assert.True(SubSystemAccess.IsAccess(SubSystems.Nal));
                Assert.False(SubSystemAccess.IsAccess(SubSystems.Zp, true));
                Assert.True(SubSystemAccess.IsAccess(SubSystems.Zp | SubSystems.Nal));
                Assert.True(SubSystemAccess.IsAccess(SubSystems.Zp, (SettingsType)1, 5, false));
                using (var msgs = new Msgs())
                {
                    // A value of 6 no longer matches role 11's 5, and the call without a value is
                    // refused too. Each of these calls is made with true and shows the same denial
                    // text.
                    Assert.False(SubSystemAccess.IsAccess(SubSystems.Zp, (SettingsType)1, 6, true));
                    Assert.False(SubSystemAccess.IsAccess(SubSystems.Zp, (SettingsType)1, true));
                    Assert.Equal(Enumerable.Repeat("Доступ заборонено. Зверніться до адміністратора.", 2), msgs.Texts);
                }

                // Adding the role row does not change the answer until ResetCache, which proves
                // IsAccessReceiveAll reads the cached roles.
                Assert.False(SubSystemAccess.IsAccessReceiveAll());
                Add("RoleCust", "code", 12L, "name", "_135449");
                Add("USERROLE", "USERID", 2L, "ROLEID", 12L);
                Assert.False(SubSystemAccess.IsAccessReceiveAll());
                SubSystemAccess.ResetCache();
                Assert.True(SubSystemAccess.IsAccessReceiveAll());

                // User 1 has no role rows in the store, yet access to Pay is granted.
                Globals.Ctx = new Ctx(1, "admin", 1);
                Assert.True(SubSystemAccess.IsAccess(SubSystems.Pay));
                // The context is cleared so that later tests do not run as this user.
                Globals.Ctx = null;
            });
        }

        [Fact]
        public void Base64URLSafeEncodesAndDecodesBothAlphabetsAndRejectsForeignCharacters()
        {
            // These bytes make the standard encoding contain both '+' and '/', the two characters
            // the URL-safe alphabet swaps for '-' and '_'. Five bytes leave one '=' of padding.
            byte[] data = { 0xfb, 0xff, 0x10, 0x00, 0xfe };
            Assert.Equal(Convert.ToBase64String(data), Base64URLSafe.encode(data));
            // Passing false drops the padding from the standard encoding, while passing true adds
            // it to the URL-safe one.
            Assert.Equal("+/8QAP4", Base64URLSafe.encode(data, false));
            Assert.Equal("-_8QAP4", Base64URLSafe.encodeURLSafe(data));
            Assert.Equal("-_8QAP4=", Base64URLSafe.encodeURLSafe(data, true));
            // CR and LF are skipped while decoding.
            Assert.Equal(data, Base64URLSafe.decode("+/8Q\r\nAP4=\n"));
            Assert.Equal(data, Base64URLSafe.decodeURLSafe("-_8QAP4"));
            // Each decoder returns null instead of throwing when it meets the other alphabet's
            // characters, or an '=' that is not at the end.
            Assert.Null(Base64URLSafe.decode("-_8QAP4"));
            Assert.Null(Base64URLSafe.decodeURLSafe("+/8QAP4="));
            Assert.Null(Base64URLSafe.decode("+/=8"));
        }

        [Fact]
        public void InputFileCheckerRefusesMissingForeignAndLargeFilesWithTheirMessage()
        {
            TestEnv.Run(() =>
            {
                string dir = TestEnv.TempDir("checker");
                // The upper-case ".PDF" is accepted against ".pdf" further down, so the extension
                // match ignores case.
                string pdf = Path.Combine(dir, "a.PDF"), txt = Path.Combine(dir, "a.txt");
                File.WriteAllBytes(pdf, new byte[100]);
                File.WriteAllBytes(txt, new byte[10]);
                string[] exts = { ".pdf", ".xml" };
                using (var msgs = new Msgs())
                {
                    // A missing file is reported even with false. A foreign extension is reported
                    // only when the last argument is true. A 100-byte file fails a limit of 99 and
                    // passes a limit of 100, so the limit is inclusive. That gives three boxes, in
                    // the order asserted below.
                    Assert.False(InputFileChecker.CheckFile(Path.Combine(dir, "none.pdf"), exts, 1000, false));
                    Assert.False(InputFileChecker.CheckFile(txt, exts, 1000, false));
                    Assert.False(InputFileChecker.CheckFile(txt, exts, 1000, true));
                    Assert.False(InputFileChecker.CheckFile(pdf, exts, 99, true));
                    Assert.True(InputFileChecker.CheckFile(pdf, exts, 100, true));
                    Assert.Equal(3, msgs.Texts.Count);
                    Assert.Contains("не знайдено", msgs.Texts[0]);
                    Assert.EndsWith("не може бути доданий в програму", msgs.Texts[1]);
                    Assert.Contains("Об'єм файлу занадто великий", msgs.Texts[2]);
                }
            });
        }

        [Fact]
        public void TreeControllerTellsTheLastLevelOnceSetUp()
        {
            TestEnv.Run(() =>
            {
                var tree = new UltraTree();
                // The root's children are mid and leaf at the same depth, but only mid has a
                // child. IsLastLevel therefore answers by children, not by depth.
                UltraTreeNode root = tree.Nodes.Add(), mid = root.Nodes.Add(), leaf = root.Nodes.Add();
                mid.Nodes.Add();
                var controller = new TreeController(tree);
                // IsLastLevel depends on the settings that SetTypicalOverride installs. After
                // Settings is replaced with SettingStruct(false), the same call throws a plain
                // Exception.
                controller.SetTypicalOverride();
                root.Expanded = true;
                Assert.True(root.Expanded);
                Assert.True(controller.IsLastLevel(leaf));
                Assert.False(controller.IsLastLevel(mid));
                controller.Settings = new TreeController.SettingStruct(false);
                Assert.Throws<Exception>(() => controller.IsLastLevel(leaf));
            });
        }

        [Fact]
        public void MenuUtilsSetToolAndButtonImagesByKeyAtTheSizesOfEachMode()
        {
            TestEnv.Run(() =>
            {
                FieldInfo mode = typeof(Globals).GetField("_InteropMode", BindingFlags.NonPublic | BindingFlags.Static);
                // Small images are 20 and large images 40, so the asserts can tell which sizes
                // each routine follows.
                var mgr = new UltraToolbarsManager(new System.ComponentModel.Container()) { ImageSizeSmall = new Size(20, 20), ImageSizeLarge = new Size(40, 40) };
                mgr.Tools.AddRange(new ToolBase[] { new ButtonTool("btnAdd"), new ButtonTool("mine"), new ButtonTool("other") });
                // Returns the width of the image in the chosen appearance, or 0 when that
                // appearance has none.
                int Size(Func<SharedProps, object> get, string key) => (get(mgr.Tools[key].SharedProps) as Image)?.Width ?? 0;

                // With the cached mode cleared, the mode is read again from the current server
                // setting.
                mode.SetValue(null, null);
                // ChangeImagesForToolBarOld with true gives "btnAdd" 36-pixel images in the
                // normal, hot-track and pressed appearances, whatever the manager's sizes are. The
                // map gives "mine" small images at the manager's 20 but no large image, leaves the
                // unmapped "other" empty, and skips the key "absent", which has no tool.
                MenuUtils.ChangeImagesForToolBarOld(mgr, true);
                MenuUtils.ChangeImagesForToolBar(mgr, new Dictionary<string, string> { ["mine"] = "print", ["absent"] = "save" });
                Assert.Equal(new[] { 36, 36, 36 }, new[] { Size(p => p.AppearancesSmall.Appearance.Image, "btnAdd"),
                    Size(p => p.AppearancesSmall.HotTrackAppearance.Image, "btnAdd"), Size(p => p.AppearancesLarge.PressedAppearance.Image, "btnAdd") });
                Assert.Equal(new[] { 20, 20, 0, 0 }, new[] { Size(p => p.AppearancesSmall.Appearance.Image, "mine"),
                    Size(p => p.AppearancesSmall.PressedAppearance.Image, "mine"), Size(p => p.AppearancesLarge.Appearance.Image, "mine"),
                    Size(p => p.AppearancesSmall.Appearance.Image, "other") });

                TestEnv.Server.SetSetting("InteropMode", PrgInteropMode.BS4);
                mode.SetValue(null, null);
                try
                {
                    // In BS4 mode the old routine without the flag gives "btnAdd" 16-pixel images.
                    // The map with true fills both small and large appearances of "other" at the
                    // manager's 20 and 40.
                    MenuUtils.ChangeImagesForToolBarOld(mgr);
                    MenuUtils.ChangeImagesForToolBar(mgr, new Dictionary<string, string> { ["other"] = "print" }, true);
                    Assert.Equal(new[] { 16, 20, 40 }, new[] { Size(p => p.AppearancesSmall.Appearance.Image, "btnAdd"),
                        Size(p => p.AppearancesSmall.Appearance.Image, "other"), Size(p => p.AppearancesLarge.HotTrackAppearance.Image, "other") });
                }
                finally
                {
                    mode.SetValue(null, null);
                }

                var btnPrint = new UltraButton { Name = "btnPrint", ImageSize = new Size(24, 24) };
                var btnOther = new UltraButton { Name = "btnOther" };
                // Each button gets its image at its own ImageSize of 24, in both the normal and
                // pressed appearances. The null entry is skipped, and the button missing from the
                // map keeps no image.
                MenuUtils.ChangeImagesForButtons(new[] { btnPrint, null, btnOther }, new Dictionary<string, string> { ["btnPrint"] = "print" });
                Assert.Equal(24, ((Image)btnPrint.Appearance.Image).Width);
                Assert.Equal(24, ((Image)btnPrint.PressedAppearance.Image).Width);
                Assert.Null(btnOther.Appearance.Image);
            });
        }

        [Fact]
        public void MainWindowUtlHeaderClosesMaximizesRestoresMinimizesAndDrawsItsGlyphs()
        {
            TestEnv.Run(() =>
            {
                // A manual start position keeps the given bounds, so the restore assert can
                // compare against them exactly.
                var form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 10, 400, 300) };
                var label = new UltraLabel { Size = new Size(300, 30), DrawFilter = new MainWindowUtl.HeaderLabelDrawFilter() };
                form.Controls.Add(label);
                // HeaderClick keeps the restore bounds and the maximized flag in these two by ref,
                // so they must live across clicks.
                Rectangle normal = Rectangle.Empty;
                bool maximized = false;
                // Every click lands at y = 10 on the 300-wide label. The x picks the glyph: 285 is
                // the cross, 255 is maximize or restore, and 225 is minimize, as the pixel check
                // below confirms.
                void Click(int x, MouseButtons button = MouseButtons.Left) =>
                    MainWindowUtl.HeaderClick(form, new MouseEventArgs(button, 1, x, 10, 0), label, ref normal, ref maximized);

                // A right click on the cross does nothing; only the later left click disposes the
                // form.
                Click(285, MouseButtons.Right);
                // The first click fills the working area of the screen the form is on. The second
                // puts back the original bounds kept in normal.
                Click(255);
                Assert.True(maximized);
                Assert.Equal(Screen.FromControl(form).WorkingArea, form.Bounds);
                Click(255);
                Assert.False(maximized);
                Assert.Equal(new Rectangle(10, 10, 400, 300), form.Bounds);
                Click(225);
                Assert.Equal(FormWindowState.Minimized, form.WindowState);

                using (var bmp = new Bitmap(300, 30))
                {
                    // DrawToBitmap paints through the label's HeaderLabelDrawFilter, so the bitmap
                    // shows the glyphs.
                    label.DrawToBitmap(bmp, new Rectangle(0, 0, 300, 30));
                    // The cross's centre, the maximize frame's top and the minimize bar are gray; the rest is not.
                    Assert.Equal(new[] { true, true, true, false }, new[] { bmp.GetPixel(285, 15), bmp.GetPixel(255, 6), bmp.GetPixel(225, 24), bmp.GetPixel(100, 15) }
                        .Select(c => c.ToArgb() == Color.Gray.ToArgb()));
                }
                Click(285);
                Assert.True(form.IsDisposed);
            });
        }

        /// <summary>
        /// An empty subclass, so only the defaults DocEFormOperationEx supplies through
        /// IDocEFormOperation are exercised.
        /// </summary>
        private class CallerEForm : DocEFormOperationEx
        {
        }

        [Fact]
        public void DocEFormOperationExGivesACallersEFormItsDefaults()
        {
            TestEnv.Run(() =>
            {
                IDocEFormOperation op = new CallerEForm { ReadOnly = true };
                // CanEditTableRow follows ReadOnly and changes as soon as the flag does.
                Assert.False(op.CanEditTableRow());
                op.ReadOnly = false;
                Assert.True(op.CanEditTableRow());
                Assert.Null(op.CloseQuery());
                Assert.False(op.DefaultMenuProc(new ButtonTool("save")));
                DocFlags flags = (DocFlags)3;
                // The default leaves the ref flags untouched and reports no change.
                Assert.False(op.DocFlagsChanged(ref flags));
                Assert.Equal((DocFlags)3, flags);
                Assert.True(op.ExportDocument() && op.SaveDoc());
                Assert.Same(op, op.GetUserControl());
                op.Dispose();
            });
        }

        [Fact]
        public void UtilsScalesByDpiAndSwitchesTheMainWindowsTools()
        {
            TestEnv.Run(() =>
            {
                // RD multiplies by DpiX / 96 and truncates. At 144 DPI, 150 becomes 225; at 96 DPI
                // it stays 150.
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    Assert.Equal((int)(150 * g.DpiX / 96f), Utils.DPIUtil.RD(150));

                UltraToolbarsManager mgr = TestEnv.Window.ToolbarsManager;
                SharedProps on = mgr.Tools["filter_on"].SharedProps, off = mgr.Tools["filter_off"].SharedProps, patch = mgr.Tools["update_patch"].SharedProps;
                // filter_off is made visible first, so the next assert proves the Utils
                // constructor hides it.
                off.Visible = true;
                var utils = new Utils(mgr, null, null);
                Assert.False(off.Visible);
                // With (false, true), filter_on is hidden and disabled and filter_off is shown and
                // enabled. With (false, false), filter_on is visible but disabled and filter_off
                // is hidden.
                utils.SwitchPanelFilterButtons(false, true);
                Assert.Equal(new[] { false, false, true, true }, new[] { on.Visible, on.Enabled, off.Visible, off.Enabled });
                utils.SwitchPanelFilterButtons(false, false);
                Assert.Equal(new[] { true, false, false, false }, new[] { on.Visible, on.Enabled, off.Visible, off.Enabled });

                // Each state is a key, visibility and enabled state, as the asserts on
                // update_patch show. The key "absent" has no tool and is skipped without error.
                Utils.SetButtonStatesSimultaneously(new ZButtonState("update_patch", true, false), new ZButtonState("absent", false, false),
                    new ZButtonState("filter_on", true, true));
                Assert.Equal(new[] { true, false, true, true }, new[] { patch.Visible, patch.Enabled, on.Visible, on.Enabled });
            });
        }

        private class SprForm : Form
        {
            public readonly UltraTextEditor txtPartner = new UltraTextEditor { Name = "txtPartner" };
            public string Pressed;

            public SprForm()
            {
                // txtPartner sits inside a panel, so InitF4Spr has to reach controls below the
                // form's direct children.
                var panel = new Panel();
                panel.Controls.Add(txtPartner);
                Controls.Add(panel);
            }

            /// <summary>
            /// This handler is wired nowhere in the form, yet F3 calls it after InitF4Spr. The
            /// "&lt;control name&gt;_EditorButtonClick" pattern is therefore what links a control
            /// to its handler. Pressed records the sender's name and the button key.
            /// </summary>
            private void txtPartner_EditorButtonClick(object sender, EditorButtonEventArgs e) => Pressed = ((Control)sender).Name + ":" + e.Button.Key;
        }

        [Fact]
        public void UtilsInitF4SprMakesF3InAControlCallItsEditorButtonHandler()
        {
            TestEnv.Run(() =>
            {
                using (var form = new SprForm())
                {
                    new Utils().InitF4Spr(form);
                    // OnKeyDown is protected, so it is invoked by reflection to deliver keys
                    // without a focused window.
                    MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
                    // F2 reaches no handler. F3 calls the handler with the button key "show".
                    keyDown.Invoke(form.txtPartner, new object[] { new KeyEventArgs(Keys.F2) });
                    Assert.Null(form.Pressed);
                    keyDown.Invoke(form.txtPartner, new object[] { new KeyEventArgs(Keys.F3) });
                    Assert.Equal("txtPartner:show", form.Pressed);
                }
            });
        }

        [Fact]
        public void UtilsSelectionHelpersPreferSelectionOrActiveItemAsEachSays()
        {
            TestEnv.Run(() =>
            {
                var tree = new UltraTree();
                UltraTreeNode a = tree.Nodes.Add(), b = tree.Nodes.Add();
                // An empty tree gives null from both helpers, not an empty array.
                Assert.Null(Utils.GetTreeSelection(tree));
                Assert.Null(Utils.GetTreeActiveNode(tree));
                Utils.SetTreeSelection(tree, new[] { a, b });
                tree.ActiveNode = b;
                Assert.Same(b, Utils.GetTreeActiveNode(tree));
                Assert.Equal(new[] { a, b }, Utils.GetTreeSelection(tree));
                // Setting a null node clears the selection back to the active node alone.
                Utils.SetTreeSelection(tree, (UltraTreeNode)null);
                Assert.Equal(new[] { b }, Utils.GetTreeSelection(tree));

                var list = new UltraListView();
                UltraListViewItem x = list.Items.Add("x", "X"), y = list.Items.Add("y", "Y");
                Assert.Null(Utils.GetListSelection(list));
                // The second call adds x to the earlier selection instead of replacing it, and
                // makes x the active item. Passing a null array leaves only the active item.
                Utils.SetListSelection(list, y);
                Utils.SetListSelection(list, new[] { x });
                Assert.Same(x, Utils.GetListActiveItem(list));
                Assert.Equal(new[] { y, x }, Utils.GetListSelection(list));
                Utils.SetListSelection(list, (UltraListViewItem[])null);
                Assert.Equal(new[] { x }, Utils.GetListSelection(list));

                var table = new DataTable();
                table.Columns.Add("NAME", typeof(string));
                table.Columns.Add("SUM", typeof(int));
                foreach (var (name, sum) in new[] { ("a", 1), ("b", 2), ("c", 3) })
                    table.Rows.Add(name, sum);
                using (var form = new Form())
                {
                    var grid = new UltraGrid { Dock = DockStyle.Fill };
                    form.Controls.Add(grid);
                    // The grid is created on a form before binding, so the bound rows and bands
                    // exist for the asserts.
                    form.CreateControl();
                    grid.DataSource = table;
                    UltraGridBand band = grid.DisplayLayout.Bands[0];
                    // The filter SUM < 3 hides row "c". GetAllGridRows returns only the rows the
                    // filter lets through.
                    band.ColumnFilters[band.Columns["SUM"]].FilterConditions.Add(new FilterCondition(band.Columns["SUM"], FilterComparisionOperator.LessThan, 3));
                    string Names(IEnumerable<DataRow> rows) => string.Concat(rows.Select(r => r["NAME"]));

                    Assert.Equal("ab", Names(Utils.GetAllGridRows(grid)));
                    // With nothing selected and no active row the result is empty. An active row
                    // alone yields that row.
                    Assert.Equal("", Names(Utils.GetGridSelectedRows(grid)));
                    grid.ActiveRow = grid.Rows[1];
                    Assert.Equal("b", Names(Utils.GetGridSelectedRows(grid)));
                    // Two selected cells of the same row give that row once, ahead of the active
                    // row.
                    grid.Selected.Cells.Add(grid.Rows[0].Cells["NAME"]);
                    grid.Selected.Cells.Add(grid.Rows[0].Cells["SUM"]);
                    Assert.Equal("a", Names(Utils.GetGridSelectedRows(grid)));
                    // With rows "c" and "b" selected only "b" comes back: the filtered-out "c" is
                    // left out, and so is "a" from the earlier cell selection.
                    grid.Selected.Rows.Add(grid.Rows[2]);
                    grid.Selected.Rows.Add(grid.Rows[1]);
                    Assert.Equal("b", Names(Utils.GetGridSelectedRows(grid)));
                }
            });
        }

        [Fact]
        public void UtilsFillsSystemFieldsAndReadsStringsAddressesAndDates()
        {
            TestEnv.Run(() =>
            {
                var table = new DataTable();
                table.Columns.Add("EDRPOU", typeof(string));
                table.Columns.Add("NAME", typeof(int));
                table.Columns.Add("CRTDATE", typeof(DateTime));
                table.Columns.Add("OWN", typeof(string));
                // Only OWN has a value, so the asserts show which empty columns FillSysFld fills.
                DataRow row = table.Rows.Add(null, null, null, "x");
                // FillSysFld writes EDRPOU and the creation time, leaves the null int NAME alone,
                // and does not overwrite OWN. GetDBString turns the null into "".
                Utils.FillSysFld(row);
                Assert.Equal("12345678", Utils.GetDBString(row, "EDRPOU"));
                Assert.Equal("", Utils.GetDBString(row, "NAME"));
                Assert.Equal(DateTime.Today, ((DateTime)row["CRTDATE"]).Date);
                Assert.Equal("x", row["OWN"]);

                // The schema is added before the row because Add looks the table up in the store.
                TestEnv.Server.AddSchema("HBDMAINO_KVTYPE", new[] { ("NUM", typeof(string)), ("SHORTNAME", typeof(string)) });
                Add("HBDMAINO_KVTYPE", "NUM", "2", "SHORTNAME", "кв.");
                var adr = new DataTable();
                foreach (string c in "ZIP REGIONNAME AREANAME LOCALITYNAME STREETNAME STREETCATNAME BUILDNUM BUILDLETTER CORPSNUM APARTNUM APARTTYPE".Split(' '))
                    adr.Columns.Add(c);
                // Empty parts are skipped along with their separators. AREANAME gets a district
                // suffix and the building letter follows a '/'. APARTTYPE "2" is looked up in
                // HBDMAINO_KVTYPE for its short name. An empty APARTTYPE gives a different label,
                // and an empty STREETCATNAME gives a default street word. A null row yields "".
                Assert.Equal("01001, Київська, Бучанський р-н, Буча, вулиця Шевченка, 12/А, корп. 2, кв. 5",
                    Utils.GetAddress(adr.Rows.Add("01001", "Київська", "Бучанський", "Буча", "Шевченка", "", "12", "А", "2", "5", "2")));
                Assert.Equal("Київ, просп. Перемоги, 7, офіс 14", Utils.GetAddress(adr.Rows.Add("", "", "", "Київ", "Перемоги", "просп.", "7", "", "", "14", "")));
                Assert.Equal("", Utils.GetAddress(null));

                // Only two-digit dd.MM.yyyy is accepted; other formats give null instead of
                // throwing.
                Assert.Equal(new DateTime(2024, 3, 5), Utils.ParseDate("05.03.2024"));
                Assert.Null(Utils.ParseDate("5.3.2024"));
                Assert.Null(Utils.ParseDate("2024-03-05"));
            });
        }

        [Fact]
        public void UtilsFillSendDPADateTakesTheReceiptsDateAndNumberInTheirOrder()
        {
            TestEnv.Run(() =>
            {
                // Card 100 is the row FillSendDPADate writes the date and number into.
                DataRow card = Add("CARD", "CODE", 100L, "FORM", 1L);
                // The date and registration number are read from the receipt's text. Only the date
                // part of the delivery time is kept, both in the outs and in the card's columns.
                Utils.FillSendDPADate(OpBlock("Документ доставлений до Державної податкової служби України 12.10.2020 в 10:22:33. " +
                    "Документу призначено реєстраційний номер: 9000012345 Підписи документа: ..."), 100, out DateTime time, out string num);
                Assert.Equal((new DateTime(2020, 10, 12), "9000012345"), (time, num));
                Assert.Equal((new DateTime(2020, 10, 12), "9000012345"), ((DateTime)card["SENDDPADATE"], (string)card["SENDDPANUM"]));

                var hdr = new Dictionary<string, string> { ["SND_DATE"] = "20201013101112", ["DOCRNN"] = "77" };
                // When the text has neither, the header supplies them: SND_DATE is parsed as
                // yyyyMMddHHmmss with its time kept, and DOCRNN is the number.
                Utils.FillSendDPADate(OpBlock("Квитанція №1"), 100, out time, out num, hdr);
                Assert.Equal((new DateTime(2020, 10, 13, 10, 11, 12), "77"), (time, num));
                // A text with a date but no number writes the date and "" into the card.
                Utils.FillSendDPADate(OpBlock("Прийнято 14.10.2020 в 09:00:00"), 100);
                Assert.Equal((new DateTime(2020, 10, 14), ""), ((DateTime)card["SENDDPADATE"], (string)card["SENDDPANUM"]));

                // Bytes that are not a receipt, and null, both give MinValue and a null number and
                // leave the card as it was.
                Utils.FillSendDPADate(Encoding.UTF8.GetBytes("не квитанція"), 100, out time, out num);
                Assert.Equal((DateTime.MinValue, null), (time, num));
                Utils.FillSendDPADate(null, 100, out time, out num);
                Assert.Equal((DateTime.MinValue, null), (time, num));
                Assert.Equal(new DateTime(2020, 10, 14), card["SENDDPADATE"]);
            });
        }

        [Fact]
        public void UtilsCheckSignersAsksBeforeEditingASignedDocument()
        {
            TestEnv.Run(() =>
            {
                Add("FORM", "CODE", 1L, "CHARCODE", "J1201010");
                Add("FORM", "CODE", 2L, "CHARCODE", "ESVY0001");
                Add("CARD", "CODE", 100L, "FORM", 1L);
                Add("CARD", "CODE", 101L, "FORM", 2L);
                Add("CARD", "CODE", 102L, "FORM", 2L);
                // Card 100's sign operation lists a signer. Card 101's has none, and card 102 has
                // no operation at all.
                Add("CARDJOURNALOPER", "CODE", 1L, "CARDCODE", 100L, "OPERTYPE", (short)DocSendStt.SignByDirector,
                    "DATAFILE", OpBlock("Підписано", "Директор|1234567890|Іваненко І.І."));
                Add("CARDJOURNALOPER", "CODE", 2L, "CARDCODE", 101L, "OPERTYPE", (short)DocSendStt.SignByBuhAndDirector, "DATAFILE", OpBlock("Підписано"));

                // IsDocSigned is true only for card 100, so a sign operation without SIGNER
                // elements does not count.
                Assert.Equal(new[] { true, false, false }, new long[] { 100, 101, 102 }.Select(Utils.IsDocSigned));
                using (var msgs = new Msgs(DialogResult.Yes))
                {
                    // Answering Yes lets card 100 be edited after one box that lists its signer's
                    // title, DRFO and name. Unsigned card 102 asks nothing.
                    Assert.True(Utils.CheckSigners(100));
                    Assert.True(Utils.CheckSigners(102));
                    Assert.Single(msgs.Texts);
                    Assert.Contains("Директор 1234567890 Іваненко І.І.", msgs.Texts[0]);
                }
                using (var msgs = new Msgs(DialogResult.No))
                {
                    // Answering No refuses both. Card 101 is asked about although IsDocSigned is
                    // false for it, so CheckSigners does not rest on IsDocSigned alone.
                    Assert.False(Utils.CheckSigners(100, true));
                    Assert.False(Utils.CheckSigners(101));
                    Assert.Contains("буде створена нова версія", msgs.Texts[0]);
                    Assert.StartsWith("Під час редагування документа підпис буде видалено.", msgs.Texts[1]);
                }
            });
        }

        [Fact]
        public void UtilsReceivesCorrespondenceInTheRightFirmAndMarksItRead()
        {
            TestEnv.Run(() =>
            {
                // Firm 3 belongs to main firm 1, and only firm 1 has a mail server row.
                Add("ORG", "CODE", 3L, "ORGMAIN", 1L, "EDRPOU", "11111111");
                Add("FORM", "CODE", 1L, "CHARCODE", "J1201010");
                Add("FORM", "CODE", 2L, "CHARCODE", "ESVY0001");
                Add("MAILSERVERS", "CODE", 1L, "IDORG", 1L, "EMAIL", "buh@localhost");
                Add("MAILIN", "CODE", 1L, "ORGCODE", 1L, "CARDCODE", 100L, "OPERTYPE", (short)DocSendStt.GOVFirstKvt, "FILENAME", "kvt1.xml");
                Globals.Ctx = new Ctx(2, "buh", 3);
                // The detached context's cache is cleared so that it reads the ORG row just added.
                CtxDetached.ClearCache();

                // Only the mailer for main firm 1 receives. The MAILIN row becomes a
                // CARDJOURNALOPER row for card 100, keeping its file name and marked unread.
                Assert.False(Utils.COM_ReceiveCorrespondence());
                Assert.False(Utils.GetMailerForMainOrg(2).COM_ReceiveCorrespondence());
                Assert.True(Utils.GetMailerForMainOrg(1).COM_ReceiveCorrespondence());
                DataRow op = TestEnv.Server.Row("CARDJOURNALOPER", "CARDCODE", 100L);
                Assert.Equal(("kvt1.xml", (short)1), ((string)op["FILENAME"], (short)op["UNREAD"]));

                int refreshes = TestEnv.Window.Calls.Count(c => c == "ResetMailMsgCtrl");
                // The second call finds the operation already read, so the mail control is
                // refreshed only once. READUSER takes the user passed in.
                Utils.MarkDocOpReaded(UreadDocType.InReceipt, 100, 2, DocSendStt.GOVFirstKvt);
                Utils.MarkDocOpReaded(UreadDocType.InReceipt, 100, 2, DocSendStt.GOVFirstKvt);
                Assert.Equal(((short)0, 2L), ((short)op["UNREAD"], (long)op["READUSER"]));
                Assert.Equal(refreshes + 1, TestEnv.Window.Calls.Count(c => c == "ResetMailMsgCtrl"));
                Globals.Ctx = null;
            });
        }

        [Fact]
        public void UtilsFilterSettingsPreferTheFirmsKeyAndWriteOnlyIt()
        {
            TestEnv.Run(() =>
            {
                var cfg = new Dictionary<string, string>();
                // With no keys at all, the config is null and the filter is off.
                Assert.Null(Utils.GetFilterConfigString(cfg));
                Assert.False(Utils.CheckFilterEnabled(cfg));
                cfg["filter-config"] = "global";
                cfg["filter-enabled"] = "true";
                Assert.Equal("global", Utils.GetFilterConfigString(cfg));
                Assert.True(Utils.CheckFilterEnabled(cfg));
                // The setters write only the keys with suffix 1 ("" for null, "False" for false)
                // and leave the plain key alone. The getters now prefer those keys over the plain
                // ones.
                Utils.SetFilterConfigString(cfg, null);
                Utils.SetFilterEnabled(cfg, false);
                Assert.Equal(("", false), (Utils.GetFilterConfigString(cfg), Utils.CheckFilterEnabled(cfg)));
                Assert.Equal(("", "False", "global"), (cfg["filter-config1"], cfg["filter-enabled1"], cfg["filter-config"]));
            });
        }

        [Fact]
        public void UtilsRunInThreadShowsTheWaitOnlyAfterItsDelayAndRethrowsIOErrors()
        {
            TestEnv.Run(() =>
            {
                // worker starts equal to ui, so the next assert proves the action really ran on
                // another thread.
                int shown = TestEnv.Window.WaitShownCount, ui = Thread.CurrentThread.ManagedThreadId, worker = ui;
                // RunInThread returns only after the action ends, and an 800 ms run shows no wait
                // window.
                Utils.RunInThread(() => { worker = Thread.CurrentThread.ManagedThreadId; Thread.Sleep(800); });
                Assert.NotEqual(ui, worker);
                Assert.Equal(shown, TestEnv.Window.WaitShownCount);

                // A 1600 ms run shows the wait once with its default text and hides it again
                // before returning.
                Utils.RunInThread(() => Thread.Sleep(1600));
                Assert.Equal((shown + 1, "Зачекайте...", false), (TestEnv.Window.WaitShownCount, TestEnv.Window.WaitText, TestEnv.Window.WaitVisible));

                // A 1500 ms run with a message shows nothing. A 2900 ms run through the overload
                // with a handler shows the wait with the given text.
                Utils.RunInThreadWithMsg(() => Thread.Sleep(1500), "Обробка");
                Assert.Equal(shown + 1, TestEnv.Window.WaitShownCount);
                Utils.RunInThreadWithMsg(() => Thread.Sleep(2900), "Обробка", (s, e) => { });
                Assert.Equal((shown + 2, "Обробка", false), (TestEnv.Window.WaitShownCount, TestEnv.Window.WaitText, TestEnv.Window.WaitVisible));

                // An IOException from the action is rethrown on the caller, while an
                // InvalidOperationException is not.
                Assert.Throws<IOException>(() => Utils.RunInThreadWithMsg(() => throw new IOException("диск"), "Обробка"));
                Utils.RunInThreadWithMsg(() => throw new InvalidOperationException(), "Обробка");
            });
        }

        [Fact]
        public void UtilsRunInMainOrControlThreadRunsOnTheOwnersThread()
        {
            TestEnv.Run(() =>
            {
                int ui = Thread.CurrentThread.ManagedThreadId;
                var ran = new List<int>();
                Exception caught = null;
                // The control is created so it has a window handle that calls can be marshalled
                // to.
                var control = new Control();
                control.CreateControl();
                var disposed = new Control();
                disposed.Dispose();
                // On the UI thread the action's exception does not escape RunInMainThread.
                Utils.RunInMainThread(() => throw new InvalidOperationException());
                var thread = new Thread(() =>
                {
                    // From the worker, the created control and a null control both run the action
                    // on the UI thread. The disposed control runs it on the calling thread. An
                    // exception thrown through RunInControlThread does not escape.
                    Utils.RunInControlThread(() => ran.Add(Thread.CurrentThread.ManagedThreadId), control);
                    Utils.RunInControlThread(() => ran.Add(Thread.CurrentThread.ManagedThreadId), null);
                    Utils.RunInControlThread(() => ran.Add(Thread.CurrentThread.ManagedThreadId), disposed);
                    Utils.RunInControlThread(() => throw new InvalidOperationException(), control);
                    try
                    {
                        // From a worker thread the exception does reach the caller, wrapped, so
                        // the assert compares the base exception's message.
                        Utils.RunInMainThread(() => throw new InvalidOperationException("з потоку"));
                    }
                    catch (Exception e)
                    {
                        caught = e;
                    }
                });
                thread.Start();
                // PumpUntil keeps the UI message loop running so the worker's marshalled calls can
                // execute; waiting without pumping would block them.
                Assert.True(TestEnv.PumpUntil(() => !thread.IsAlive));
                Assert.Equal(new[] { ui, ui, thread.ManagedThreadId }, ran);
                Assert.Equal("з потоку", caught?.GetBaseException().Message);
                control.Dispose();
            });
        }
    }
}
