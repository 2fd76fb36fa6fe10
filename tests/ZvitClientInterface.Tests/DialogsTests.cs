/*
 * Drives the client's dialog forms end to end and checks what each one returns and shows. Each
 * test runs inside TestEnv.Run and first passes TestEnv.Answer<T> a handler that reads and
 * operates a form of type T. It then calls the static entry point that shows the form and asserts
 * on the return value and on what the handler captured. The handler must be set up before that
 * call, because a modal call does not return until its form closes. The private helpers reach
 * controls through their non-public field names, raise toolbar tool clicks, and answer the
 * runtime's own file dialog from a polling timer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DMF.Config;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinSchedule;
using Xunit;
using ZvitClientInterface;
using ZvitClientInterface.Client;

namespace ZvitClientInterface.Tests
{
    public class DialogsTests
    {
        /// <summary>
        /// Searches public and non-public instance fields of the object's runtime type and casts
        /// the value to T. Private fields declared only in a base class are not found, so GetField
        /// returns null and the call fails with NullReferenceException. A wrong T fails with
        /// InvalidCastException.
        /// </summary>
        private static T Field<T>(object obj, string name) =>
            (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(obj);

        /// <summary>
        /// Because of DeclaredOnly, only properties declared on the exact runtime type are seen,
        /// not inherited ones. The balloon's Title and Text are read this way.
        /// </summary>
        private static object Prop(object obj, string name) =>
            obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).GetValue(obj);

        /// <summary>
        /// The field must hold a WinForms Button. PerformClick raises Click the way a user would,
        /// and it does nothing when the button cannot be selected, for example when it is hidden or
        /// disabled.
        /// </summary>
        private static void Click(Form f, string button) => Field<Button>(f, button).PerformClick();

        /// <summary>
        /// Only buttons in panel1 whose Tag is an int count as answer variants, sorted by that Tag.
        /// Index i in the list therefore matches the variant index the form returns, and the tests
        /// rely on this when they click Answers(f)[1]. Other buttons in the panel are left out.
        /// </summary>
        private static List<Button> Answers(FormTextPrm f) =>
            Field<Panel>(f, "panel1").Controls.OfType<Button>().Where(b => b.Tag is int).OrderBy(b => (int)b.Tag).ToList();

        private static void ClickTool(FormTextPrm f, string key)
        {
            // The tool click is raised by invoking the manager's non-public OnToolClick with the
            // tool looked up by key in the "utbManager" toolbar. Nothing is drawn or clicked on
            // screen. Exceptions thrown by the tool's handler come back wrapped in
            // TargetInvocationException.
            var manager = Field<Infragistics.Win.UltraWinToolbars.UltraToolbarsManager>(f, "tbManager");
            manager.GetType().GetMethod("OnToolClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(manager, new object[] { manager.Toolbars["utbManager"].NonInheritedTools[key] });
        }

        /// <summary>Answers the next file dialog (Mono's own dialog form) as a user typing a name and pressing Save.</summary>
        private static void AnswerFileDialog(Action<FileDialog> check, string fileName)
        {
            // The file dialog opens modally from inside the code under test, so the test cannot
            // reach it directly. A UI-thread timer polls every 50 ms and runs inside that dialog's
            // modal message loop.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The runtime's file dialog window is recognised by its type name and must already
                // be visible. Until it is, the tick returns and polling goes on.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm");
                if (form == null)
                    return;
                // The timer is disposed before the dialog is answered, so no later tick can answer
                // it a second time while the Save click is being processed.
                timer.Dispose();
                // The dialog window's private "owner" field points back to the FileDialog object.
                // check reads it before a name is typed, so it sees values such as the suggested
                // FileName.
                var dialog = (FileDialog)form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                check(dialog);
                // The lookup starts from typeof(FileDialog), not the runtime subclass, because
                // private fields declared on FileDialog cannot be found through a derived type.
                Func<string, object> field = name => typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                ((ComboBox)field("fileNameComboBox")).Text = fileName;
                ((Button)field("openSaveButton")).PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void CheckBoxDialog_CheckBoxesGiveTickedTexts()
        {
            // In mode 1 the items are split on '|' and shown as check boxes, and a leading '#'
            // marks an item as ticked at the start. For "a|#b|c" only b starts ticked, the handler
            // adds c, and the ticked texts come back joined by '|', giving "b|c".
            TestEnv.Run(() =>
            {
                TestEnv.Answer<CheckBoxDialog>(f =>
                {
                    // The check boxes are expected in the control collection in the same order as
                    // the items.
                    var boxes = f.Controls.OfType<UltraCheckEditor>().ToList();
                    Assert.Equal(new[] { false, true, false }, boxes.Select(b => b.Checked));
                    boxes[2].Checked = true;
                    ((Button)f.AcceptButton).PerformClick();
                });
                Assert.Equal("b|c", CheckBoxDialog.Show("Виберіть", 1, "a|#b|c"));
            });
        }

        [Fact]
        public void CheckBoxDialog_RadioGivesChosenText_NoneCancelAndOtherTypeGiveEmpty()
        {
            TestEnv.Run(() =>
            {
                // In mode 2 the same item string becomes a single option set, and the item marked
                // with '#' is preselected.
                TestEnv.Answer<CheckBoxDialog>(f =>
                {
                    var set = f.Controls.OfType<UltraOptionSet>().Single();
                    Assert.Equal("b", set.CheckedItem.DisplayText);
                    set.CheckedIndex = 0;
                    ((Button)f.AcceptButton).PerformClick();
                });
                Assert.Equal("a", CheckBoxDialog.Show("Виберіть", 2, "a|#b|c"));
                // Without a '#' nothing is preselected, so accepting at once returns an empty
                // string.
                TestEnv.Answer<CheckBoxDialog>(f => ((Button)f.AcceptButton).PerformClick());
                Assert.Equal("", CheckBoxDialog.Show("Виберіть", 2, "a|b"));
                // Cancel returns an empty string even when an item is preselected.
                TestEnv.Answer<CheckBoxDialog>(f => ((Button)f.CancelButton).PerformClick());
                Assert.Equal("", CheckBoxDialog.Show("Виберіть", 1, "#a|b"));
                // No handler is registered before this call, so the test relies on mode 3
                // returning "" without a form that needs answering.
                Assert.Equal("", CheckBoxDialog.Show("Виберіть", 3, "#a|b"));
            });
        }

        [Fact]
        public void FormSaveChangesDecision_GivesButtonAndApplyToAll()
        {
            TestEnv.Run(() =>
            {
                TestEnv.Answer<FormSaveChangesDecision>(f =>
                {
                    // The caption passed to ShowDecision becomes the form's title.
                    Assert.Equal("Закриття", f.Text);
                    // The whole wrapped question shows above the check box.
                    Label question = Field<Label>(f, "labelControl1");
                    CheckBox box = Field<CheckBox>(f, "checkEdit1");
                    // MeasureText with the label's width, a height of 0 and WordBreak gives the
                    // height of the wrapped text. The label has to be at least that tall plus its
                    // vertical padding and must end above the check box, otherwise the question
                    // would be clipped or overlap the box.
                    Size text = TextRenderer.MeasureText(question.Text, question.Font, new Size(question.Width, 0), TextFormatFlags.WordBreak);
                    Assert.True(question.Height >= text.Height + question.Padding.Vertical && question.Bottom <= box.Top, question.Bounds + " over " + box.Bounds);
                    box.Checked = true;
                    // The check box is ticked before clicking No, so both the button choice and
                    // the "apply to all" flag come back from the same dialog.
                    TestEnv.ClickCentre(Field<Control>(f, "ultraBtNo"));
                });
                // The dialog result is the button that was clicked, and the out flag carries the
                // check box state.
                Assert.Equal(DialogResult.No, FormSaveChangesDecision.ShowDecision(TestEnv.Window, "Закриття", out bool all));
                Assert.True(all);
                // After the dialog closes, the main window's WaitVisible must be false again.
                Assert.False(TestEnv.Window.WaitVisible);
            });
        }

        [Fact]
        public void DialogRetry_ShowsConnectionLostAndCloseRetries()
        {
            TestEnv.Run(() =>
            {
                int lost = 0;
                // The handler counts its calls and returns true. The count proves that the
                // connection-lost hook runs only once across the outer call and the nested one.
                Globals.OnConnectionLost = () => { lost++; return true; };
                // The message names the server taken from the "remote_server" environment entry.
                DMFEnvironment.CurrEnvironment["remote_server"] = "srv.local:8080";
                DialogRetry.Connected = true;
                var dr = new DialogRetry();
                string message = null;
                // While the first retry box is open, a second ShowDialog on the same object
                // returns true. No handler is registered for it, so the test relies on it not
                // opening another box. The handler then closes the open box through dr.Close().
                TestEnv.Answer<RetryMessageBox>(f =>
                {
                    message = Field<Label>(f, "lblMessage").Text;
                    Assert.True(dr.ShowDialog(new Exception("again")));
                    dr.Close();
                });
                Assert.True(dr.ShowDialog(new Exception("Таймаут")));
                Assert.Equal(1, lost);
                // The message is the connection-lost text with the server, then a new line, then
                // the exception's own message.
                Assert.Equal("Втрачено з'єднання з сервером srv.local:8080." + Environment.NewLine + "Таймаут", message);
                // Closing the box through Close rather than OK leaves Terminate false.
                Assert.False(dr.Terminate);
            });
        }

        [Fact]
        public void DialogRetry_OkTerminates()
        {
            TestEnv.Run(() =>
            {
                int terminated = 0;
                // No connection-lost hook is set here, so this path depends only on the exception
                // type.
                Globals.OnConnectionLost = null;
                Globals.OnTerminate = () => terminated++;
                DMFEnvironment.CurrEnvironment["remote_server"] = "srv.local:8080";
                var dr = new DialogRetry();
                string message = null;
                TestEnv.Answer<RetryMessageBox>(f =>
                {
                    message = Field<Label>(f, "lblMessage").Text;
                    Click(f, "btOk");
                });
                // A socket timeout produces the connection-string message naming the server rather
                // than the connection-lost one. ShowDialog still returns true.
                Assert.True(dr.ShowDialog(new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.TimedOut)));
                Assert.Equal("Неправильно вказана строка підключення до серверу: srv.local:8080", message);
                // Pressing OK in the retry box sets Terminate.
                Assert.True(dr.Terminate);
                // Once Terminate is set, ShowDialog returns false straight away, with no box to
                // answer.
                Assert.False(dr.ShowDialog(new Exception("x")));
                dr.Terminate = true;
                // The count is checked after Terminate is assigned true a second time, so
                // OnTerminate ran once in total for the OK press and the repeated assignment.
                Assert.Equal(1, terminated);
                // A terminated session shows no final message (and does not exit).
                dr.ShowMessage(new Exception("x"));
            });
        }

        [Fact]
        public void FormSelectObjFactory_GivesChosenBaseAndRemember()
        {
            TestEnv.Run(() =>
            {
                Guid g1 = Guid.NewGuid(), g2 = Guid.NewGuid();
                var bases = new Dictionary<Guid, string> { { g1, "Бухгалтерія" }, { g2, "Зарплата" } };
                TestEnv.Answer<FormSelectObjFactory>(f =>
                {
                    // Item index 1 is expected to be g2, which relies on the list showing the
                    // bases in the dictionary's enumeration order.
                    var lw = Field<Infragistics.Win.UltraWinListView.UltraListView>(f, "lwDB");
                    lw.Items[1].Activate();
                    Field<CheckBox>(f, "cbSaveGUID").Checked = true;
                    TestEnv.ClickCentre(Field<Control>(f, "btOK"));
                });
                // The call returns true, the out flags carry the cbSaveGUID state, and the guid is
                // that of the active item.
                Assert.True(FormSelectObjFactory.SelectObjFactory(bases, out bool save, out Guid guid));
                Assert.True(save);
                Assert.Equal(g2, guid);
                TestEnv.Answer<FormSelectObjFactory>(f => TestEnv.ClickCentre(Field<Control>(f, "btCancel")));
                // Cancel returns false and resets the guid to Guid.Empty.
                Assert.False(FormSelectObjFactory.SelectObjFactory(bases, out save, out guid));
                Assert.Equal(Guid.Empty, guid);
                // No handler is registered here, so an empty set of bases is expected to return
                // false without a form to answer.
                Assert.False(FormSelectObjFactory.SelectObjFactory(new Dictionary<Guid, string>(), out save, out guid));
            });
        }

        [Fact]
        public void FormTableContents_ShowsTheData()
        {
            TestEnv.Run(() =>
            {
                var table = new DataTable();
                table.Columns.Add("NAME");
                table.Rows.Add("перший");
                table.Rows.Add("другий");
                string[] shown = null;
                TestEnv.Answer<FormTableContents>(f =>
                {
                    // The grid's append placeholder row (IsNewRow) is skipped, so only the table's
                    // own rows are compared.
                    shown = Field<DataGridView>(f, "dataGridView1").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                        .Select(r => (string)r.Cells[0].Value).ToArray();
                    // Run does not return until the form closes, so the handler closes it once the
                    // rows have been read.
                    f.Close();
                });
                FormTableContents.Run(table);
                Assert.Equal(new[] { "перший", "другий" }, shown);
            });
        }

        [Fact]
        public void LicenseMessage_UsesSupportContacts()
        {
            TestEnv.Run(() =>
            {
                // The license messages read SupportText, and Reset is called between settings so
                // that each change is picked up.
                LicenseMessage.Reset();
                TestEnv.Window.SupportText = "Підтримка: 0 800 111 222";
                // Only the text after the colon is used. The plain message trims it and puts it
                // after ":\r\n", while the ACSK and return variants keep the leading space, giving
                // ":\r\n 0 800 111 222".
                Assert.Equal(ZvitInterface.Properties.DocRst.MsgBuyLicense + ":\r\n0 800 111 222", LicenseMessage.GetWarnMessage());
                Assert.Equal(ZvitInterface.Properties.Resources.CskLicWarning + ":\r\n 0 800 111 222", LicenseMessage.GetWarnMessageACSK());
                Assert.Equal(ZvitInterface.Properties.DocRst.BuySendPartnerLicRetDoc + ":\r\n 0 800 111 222", LicenseMessage.GetWarnMessageRet());
                LicenseMessage.Reset();
                TestEnv.Window.SupportText = "без контактів";
                // When the support text has no colon, the plain message just ends with a full
                // stop.
                Assert.Equal(ZvitInterface.Properties.DocRst.MsgBuyLicense + ".", LicenseMessage.GetWarnMessage());
                // Reset runs again at the end so later tests start from the same state.
                LicenseMessage.Reset();
            });
        }

        [Fact]
        public void MedocToastNotification_ShowsBalloonFromUiAndWorker()
        {
            TestEnv.Run(() =>
            {
                // Mono shows one balloon window at a time; its own Close tells the icon (as a click does).
                Func<Form> balloon = () => Application.OpenForms.Cast<Form>().SingleOrDefault(f => f.GetType().Name == "BalloonWindow");
                // The Close method declared on the balloon type itself is invoked, not Form.Close.
                // As the comment above says, the balloon's own Close tells the icon, as a click
                // does.
                Action close = () => balloon().GetType().GetMethod("Close", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(balloon(), null);
                MedocToastNotification.SafeShow("Заголовок", "Текст");
                Assert.Equal("Заголовок:Текст", Prop(balloon(), "Title") + ":" + Prop(balloon(), "Text"));
                close();
                // The same call is made from a worker thread to check that the balloon still comes
                // up.
                var worker = new Thread(() => MedocToastNotification.SafeShow("З потоку", "Тіло"));
                worker.Start();
                // PumpUntil keeps the UI thread handling messages while it waits, so work that the
                // worker hands over to the UI thread can run before the worker finishes.
                Assert.True(TestEnv.PumpUntil(() => !worker.IsAlive));
                Assert.Equal("З потоку:Тіло", Prop(balloon(), "Title") + ":" + Prop(balloon(), "Text"));
                // InvokeRequired is false because the balloon was created on the UI thread, not on
                // the worker.
                Assert.False(balloon().InvokeRequired);
                close();
            });
        }

        [Fact]
        public void BitmapRegion_ShapesFormAndButton()
        {
            TestEnv.Run(() =>
            {
                // The bitmap has a white background with a red ellipse that touches all four
                // edges, so the centre is inside the shape and the corners are outside it.
                var bmp = new Bitmap(200, 100);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillEllipse(Brushes.Red, 0, 0, 200, 100);
                }
                using (var form = new Form())
                using (var button = new Button { Text = "x" })
                {
                    // For a form the call removes the border, sets the region from the bitmap's
                    // shape and resizes the form. The expected size for a 200×100 bitmap is
                    // 215×135.
                    BitmapRegion.CreateControlRegion(form, bmp);
                    Assert.Equal(new Size(215, 135), form.Size);
                    Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                    // The centre point (100,50) lies inside the ellipse and is part of the region,
                    // while the corner point (5,5) lies outside it.
                    Assert.True(form.Region.IsVisible(100, 50));
                    Assert.False(form.Region.IsVisible(5, 5));
                    // For a button the call clears the text and uses the same bitmap instance as
                    // the background image.
                    BitmapRegion.CreateControlRegion(button, bmp);
                    Assert.Equal("", button.Text);
                    Assert.Same(bmp, button.BackgroundImage);
                    Assert.True(button.Region.IsVisible(10, 50));
                    // (10,50) sits just inside the ellipse's left end, and (195,95) sits in the
                    // white corner.
                    Assert.False(button.Region.IsVisible(195, 95));
                }
            });
        }

        [Fact]
        public void CalendarUtils_LooksTimeComboAndNormalize()
        {
            TestEnv.Run(() =>
            {
                // The same instance is returned on every read.
                Assert.Same(CalendarUtils.ClnLookDef, CalendarUtils.ClnLookDef);
                Assert.Equal(ViewStyle.TwoDimensional, CalendarUtils.ClnLookDef.ViewStyle);
                Assert.Equal(Color.Red, CalendarUtils.ClnLookMSOffice.DaysOfWeekLook[DayOfWeekEnum.Sunday].Appearance.ForeColor);
                Assert.Equal(ViewStyle.VSNET, CalendarUtils.ClnLookMSOffice.ViewStyle);
                var cmb = new UltraComboEditor();
                CalendarUtils.TimeComboPopulate(cmb);
                Assert.Equal(24, cmb.Items.Count);
                // The selected hour is the one after the current hour, wrapping around, so at
                // 23:xx the index is 0.
                Assert.Equal((DateTime.Now.Hour + 1) % 24, cmb.SelectedIndex);
                Assert.Equal("05:00", cmb.Items[5]);
                // NormalizeTime trims the input, splits it at ':', pads each part to two digits
                // and joins them with '.'. So " 7:5 " becomes "07.05".
                Assert.Equal("07.05", CalendarUtils.NormalizeTime(" 7:5 "));
                // Out-of-range parts are clamped: hour 25 becomes 23 with 00 minutes, and minute
                // 75 becomes 59. Input that cannot be read gives "00.00".
                Assert.Equal("23.00", CalendarUtils.NormalizeTime("25"));
                Assert.Equal("12.59", CalendarUtils.NormalizeTime("12:75"));
                Assert.Equal("00.00", CalendarUtils.NormalizeTime("abc"));
            });
        }

        [Fact]
        public void FormController_RestoresPositionAndSize()
        {
            TestEnv.Run(() =>
            {
                // Xvfb has no window manager, so a maximized or minimized state cannot be shown here; the forms start
                // out of the taskbar as the saved settings put them (under Mono a change would recreate the window).
                string name = "FormCtl" + Guid.NewGuid().ToString("N");
                var first = new Form { Name = name, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false };
                // Constructing the controller is enough to attach it to the form, and the instance
                // itself is not kept.
                new FormController(first);
                first.Show();
                first.Bounds = new Rectangle(40, 50, 320, 240);
                // DoEvents lets the move and resize messages be handled before Close, so the
                // controller sees the final bounds.
                Application.DoEvents();
                first.Close();
                var next = new Form { Name = name, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false };
                new FormController(next);
                next.Show();
                Application.DoEvents();
                // A second form with the same name comes back with the bounds the first one had
                // when it closed.
                Assert.Equal(new Rectangle(40, 50, 320, 240), next.Bounds);
                next.Close();
                Application.DoEvents();
            });
        }

        // Under Mono the green/red colouring (and the bullet indent) that FormTextPrm applies before its window exists
        // is dropped when the RichTextBox gets its handle (Mono re-applies Font and ForeColor to all text then).
        [Fact]
        public void FormTextPrm_TextWithYearCaption()
        {
            TestEnv.Run(() =>
            {
                string caption = null, text = null;
                TestEnv.Answer<FormTextPrm>(f =>
                {
                    caption = f.Text;
                    text = f.ProtoText;
                    Click(f, "bt3");
                });
                // The caption is built from the year argument. bt3 closes the form when no answer
                // variants are given.
                FormTextPrm.CallFormTextPrm(2023, "Звіт: Документ прийнято");
                Assert.Equal("Підсумкова відомість за 2023 рік", caption);
                Assert.Equal("Звіт: Документ прийнято", text);
            });
        }

        [Fact]
        public void FormTextPrm_AnswerVariantsGiveIndex_AlsoFromWorker()
        {
            TestEnv.Run(() =>
            {
                string[] variants = { "Відправити", "Зберегти", "Скасувати" };
                TestEnv.Answer<FormTextPrm>(f =>
                {
                    Assert.Equal(variants, Answers(f).Select(b => b.Text));
                    // When variants are given, bt3 is hidden and only the tagged variant buttons
                    // are shown.
                    Assert.False(Field<Button>(f, "bt3").Visible);
                    TestEnv.ClickCentre(Answers(f)[1]);
                });
                // The return value is the index of the clicked variant, here 1.
                Assert.Equal(1, FormTextPrm.CallFormTextPrm(2023, "Що робити?", "Питання", "q", variants));
                // -5 is not a valid index, so the assertion fails if the worker never sets the
                // value.
                int fromWorker = -5;
                bool onUi = false;
                TestEnv.Answer<FormTextPrm>(f =>
                {
                    // The handler records whether it runs on the form's own thread. The Safe call
                    // from a worker must show the form on the UI thread.
                    onUi = !f.InvokeRequired;
                    TestEnv.ClickCentre(Answers(f)[2]);
                });
                var worker = new Thread(() => fromWorker = FormTextPrm.CallFormTextPrmSafe(2023, "Що робити?", "Питання", "q", variants));
                worker.Start();
                Assert.True(TestEnv.PumpUntil(() => !worker.IsAlive));
                Assert.Equal((2, true), (fromWorker, onUi));
            });
        }

        [Fact]
        public void FormTextPrm_ReportTextLines()
        {
            TestEnv.Run(() =>
            {
                var lines = new List<ReportText>
                {
                    new ReportText { Type = ReportTextType.Info, Text = "прийнято" },
                    new ReportText { Type = ReportTextType.Error, Text = "помилка" }
                };
                string text = null;
                TestEnv.Answer<FormTextPrm>(f =>
                {
                    text = f.ProtoText;
                    Click(f, "bt3");
                });
                FormTextPrm.CallFormTextPrm(2023, lines, "Протокол", "p");
                // Each ReportText line is added followed by "\n", whatever its Type.
                Assert.Equal("прийнято\nпомилка\n", text);
            });
        }

        [Fact]
        public void FormTextPrm_ShowConfigWithAnswerFuncAndLoadAfterAction()
        {
            TestEnv.Run(() =>
            {
                var asked = new List<int>();
                var cfg = new FormTextPrm.FormTextShowConfig
                {
                    Caption = "Підписання",
                    Text = "Вступ\n",
                    TextList = new List<ReportText> { new ReportText { Type = ReportTextType.Error, Text = "не підписано" } },
                    VariantsAnswer = new[] { "Підписати", "Пропустити" },
                    LoadAfterAction = f => f.SetAnswersButtonEnable(0, false),
                    // The first click is vetoed (the form stays open), the second closes it.
                    VarAnswerFunc = (f, i) => { asked.Add(i); return asked.Count == 1 ? DialogResult.None : DialogResult.Ignore; }
                };
                TestEnv.Answer<FormTextPrm>(f =>
                {
                    Assert.False(Answers(f)[0].Enabled);
                    // ProtoText is the config's Text followed by each TextList line with "\n"
                    // appended.
                    Assert.Equal("Вступ\nне підписано\n", f.ProtoText);
                    TestEnv.ClickCentre(Answers(f)[1]);
                    // The first click's VarAnswerFunc result is None, so the form stays visible
                    // after it.
                    Assert.True(f.Visible);
                    TestEnv.ClickCentre(Answers(f)[1]);
                });
                // The second click returns Ignore, which closes the form and becomes the call's
                // result. Both calls pass index 1.
                Assert.Equal(DialogResult.Ignore, FormTextPrm.CallFormTextPrm(cfg));
                Assert.Equal(new[] { 1, 1 }, asked);
            });
        }

        [Fact]
        public void FormTextPrm_NonModalWindowOwnedByMainWindow()
        {
            TestEnv.Run(() =>
            {
                // The non-modal call returns at once while the form stays open.
                FormTextPrm.CallFormTextPrmNoModal("Журнал обміну", "Журнал", "log");
                FormTextPrm f = Application.OpenForms.OfType<FormTextPrm>().Single();
                Assert.Same(TestEnv.Window, f.Owner);
                Assert.True(f.MinimizeBox);
                Assert.Equal("Журнал обміну", f.ProtoText);
                // The main window shows its wait state while the form is open and clears it when
                // the form closes.
                Assert.True(TestEnv.Window.WaitVisible);
                f.Close();
                Assert.False(TestEnv.Window.WaitVisible);
            });
        }

        [Fact]
        public void FormTextPrm_ShowFromMainThreadButtonSets()
        {
            TestEnv.Run(() =>
            {
                // Each case gives a button set, the button to click and the expected result. The
                // role of bt1..bt3 changes with the set: bt3 gives OK with OK and Cancel with
                // OKCancel, bt2 gives Yes with YesNo and No with YesNoCancel, and bt1 gives Yes
                // with YesNoCancel.
                var cases = new[]
                {
                    (MessageBoxButtons.OK, "bt3", DialogResult.OK),
                    (MessageBoxButtons.OKCancel, "bt3", DialogResult.Cancel),
                    (MessageBoxButtons.YesNo, "bt2", DialogResult.Yes),
                    (MessageBoxButtons.YesNoCancel, "bt2", DialogResult.No),
                    (MessageBoxButtons.YesNoCancel, "bt1", DialogResult.Yes)
                };
                foreach (var (buttons, button, result) in cases)
                {
                    TestEnv.Answer<FormTextPrm>(f => TestEnv.ClickCentre(Field<Button>(f, button)));
                    Assert.Equal(result, FormTextPrm.ShowFromMainThread("Продовжити?", "Питання", "q", buttons));
                }
            });
        }

        [Fact]
        public void FormTextPrm_TimerCountsDownAndClicks()
        {
            TestEnv.Run(() =>
            {
                // The handler only shortens the countdown to 1 and clicks nothing. When the
                // countdown runs out, the form returns Yes.
                TestEnv.Answer<FormTextPrm>(f => f.CountDown = 1);
                Assert.Equal(DialogResult.Yes, FormTextPrm.ShowWithTimer("Продовжити?", "Питання", "q", MessageBoxButtons.YesNo));
                Button bt2 = null;
                // The handler only captures bt2 and clicks nothing, so the form closes by its own
                // countdown of 2. That takes more than 1.5 s and returns OK.
                TestEnv.Answer<FormTextPrm>(f => bt2 = Field<Button>(f, "bt2"));
                DateTime start = DateTime.Now;
                Assert.Equal(DialogResult.OK, FormTextPrm.CallTimer("Оновлення", "Увага", 2));
                Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(1.5));
                // The button text shows the remaining count after '_', so it reads 0 once the
                // countdown has ended.
                Assert.Equal("Так_0", bt2.Text);
            });
        }

        [Fact]
        public void FormTextPrm_SaveWritesRtf()
        {
            TestEnv.Run(() =>
            {
                string path = Path.Combine(TestEnv.TempDir("textprm"), "звіт.rtf");
                string suggested = null;
                TestEnv.Answer<FormTextPrm>(f =>
                {
                    // The file-dialog answer must be armed before the tool click, because the
                    // click opens the save dialog modally and does not return until that dialog is
                    // answered.
                    AnswerFileDialog(d => suggested = d.FileName, path);
                    ClickTool(f, "ubtnSave");
                    Click(f, "bt3");
                });
                // (Mono's RTF writer does not keep Cyrillic letters, so the text here is Latin.)
                FormTextPrm.CallFormTextPrm(2023, "Total 2023", "Звіт", "total");
                // The suggested file name is the call's fourth argument with ".rtf" added.
                Assert.Equal("total.rtf", suggested);
                Assert.StartsWith(@"{\rtf", File.ReadAllText(path));
                // The saved RTF is loaded back into a RichTextBox so that its plain text can be
                // checked.
                Assert.Contains("Total 2023", new RichTextBox { Rtf = File.ReadAllText(path) }.Text);
            });
        }

        [Fact]
        public void FormTextPrm_ExportToWordWritesRtf()
        {
            TestEnv.Run(() =>
            {
                // The export always writes to this fixed file under LocalApplicationData.
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zvit9\\pfuExWord.rtf");
                // The old file is deleted first so that a file left over from an earlier run
                // cannot satisfy the check.
                File.Delete(file);
                TestEnv.Answer<FormTextPrm>(f =>
                {
                    // Mono 6.8 cannot hand a document to the desktop's opener: there Process.Start(file) throws.
                    try
                    {
                        // The RTF file is written before the opener is started, so the
                        // Win32Exception that ClickTool reports wrapped in
                        // TargetInvocationException is ignored.
                        ClickTool(f, "ubtnExportWord");
                    }
                    catch (TargetInvocationException e) when (e.InnerException is System.ComponentModel.Win32Exception)
                    {
                    }
                    Click(f, "bt3");
                });
                FormTextPrm.CallFormTextPrm(2023, "For Word", "Звіт");
                Assert.Contains("For Word", new RichTextBox { Rtf = File.ReadAllText(file) }.Text);
            });
        }
    }
}
