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
        private static T Field<T>(object obj, string name) =>
            (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(obj);

        private static object Prop(object obj, string name) =>
            obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).GetValue(obj);

        private static void Click(Form f, string button) => Field<Button>(f, button).PerformClick();

        [Fact]
        public void CheckBoxDialog_CheckBoxesGiveTickedTexts()
        {
            TestEnv.Run(() =>
            {
                TestEnv.Answer<CheckBoxDialog>(f =>
                {
                    var boxes = f.Controls.OfType<UltraCheckEditor>().ToList();
                    Assert.Equal(new[] { false, true, false }, boxes.Select(b => b.Checked));
                    boxes[2].Checked = true;
                    ((Button)f.AcceptButton).PerformClick();
                });
                Assert.Equal("b|c", CheckBoxDialog.Show("Виберіть", 1, "a|#b|c"));
            });
        }

        [Fact]
        public void CheckBoxDialog_RadioGivesChosenText_CancelAndOtherTypeGiveEmpty()
        {
            TestEnv.Run(() =>
            {
                TestEnv.Answer<CheckBoxDialog>(f =>
                {
                    var set = f.Controls.OfType<UltraOptionSet>().Single();
                    Assert.Equal("b", set.CheckedItem.DisplayText);
                    set.CheckedIndex = 2;
                    ((Button)f.AcceptButton).PerformClick();
                });
                Assert.Equal("c", CheckBoxDialog.Show("Виберіть", 2, "a|#b|c"));
                TestEnv.Answer<CheckBoxDialog>(f => ((Button)f.CancelButton).PerformClick());
                Assert.Equal("", CheckBoxDialog.Show("Виберіть", 1, "#a|b"));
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
                    Assert.Equal("Закриття", f.Text);
                    Field<CheckBox>(f, "checkEdit1").Checked = true;
                    Click(f, "ultraBtNo");
                });
                Assert.Equal(DialogResult.No, FormSaveChangesDecision.ShowDecision(TestEnv.Window, "Закриття", out bool all));
                Assert.True(all);
                Assert.False(TestEnv.Window.WaitVisible);
            });
        }

        [Fact]
        public void DialogRetry_ShowsConnectionLostAndCloseRetries()
        {
            TestEnv.Run(() =>
            {
                int lost = 0;
                Globals.OnConnectionLost = () => { lost++; return true; };
                DMFEnvironment.CurrEnvironment["remote_server"] = "srv.local:8080";
                DialogRetry.Connected = true;
                var dr = new DialogRetry();
                string message = null;
                TestEnv.Answer<RetryMessageBox>(f =>
                {
                    message = Field<Label>(f, "lblMessage").Text;
                    Assert.True(dr.ShowDialog(new Exception("again")));
                    dr.Close();
                });
                Assert.True(dr.ShowDialog(new Exception("Таймаут")));
                Assert.Equal(1, lost);
                Assert.Contains("srv.local:8080", message);
                Assert.EndsWith(Environment.NewLine + "Таймаут", message);
                Assert.False(dr.Terminate);
            });
        }

        [Fact]
        public void DialogRetry_OkTerminates()
        {
            TestEnv.Run(() =>
            {
                int terminated = 0;
                Globals.OnConnectionLost = null;
                Globals.OnTerminate = () => terminated++;
                var dr = new DialogRetry();
                TestEnv.Answer<RetryMessageBox>(f => Click(f, "btOk"));
                Assert.True(dr.ShowDialog(new Exception("x")));
                Assert.True(dr.Terminate);
                Assert.False(dr.ShowDialog(new Exception("x")));
                dr.Terminate = true;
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
                    var lw = Field<Infragistics.Win.UltraWinListView.UltraListView>(f, "lwDB");
                    lw.Items[1].Activate();
                    Field<CheckBox>(f, "cbSaveGUID").Checked = true;
                    Click(f, "btOK");
                });
                Assert.True(FormSelectObjFactory.SelectObjFactory(bases, out bool save, out Guid guid));
                Assert.True(save);
                Assert.Equal(g2, guid);
                TestEnv.Answer<FormSelectObjFactory>(f => Click(f, "btCancel"));
                Assert.False(FormSelectObjFactory.SelectObjFactory(bases, out save, out guid));
                Assert.Equal(Guid.Empty, guid);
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
                int rows = -1;
                TestEnv.Answer<FormTableContents>(f =>
                {
                    rows = Field<DataGridView>(f, "dataGridView1").Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow);
                    f.Close();
                });
                FormTableContents.Run(table);
                Assert.Equal(2, rows);
                using (var f = new FormTableContents(table))
                {
                    f.Show();
                    Assert.Equal("другий", Field<DataGridView>(f, "dataGridView1").Rows[1].Cells[0].Value);
                }
            });
        }

        [Fact]
        public void LicenseMessage_UsesSupportContacts()
        {
            TestEnv.Run(() =>
            {
                LicenseMessage.Reset();
                TestEnv.Window.SupportText = "Підтримка: 0 800 111 222";
                Assert.Equal(ZvitInterface.Properties.DocRst.MsgBuyLicense + ":\r\n0 800 111 222", LicenseMessage.GetWarnMessage());
                Assert.Equal(ZvitInterface.Properties.Resources.CskLicWarning + ":\r\n 0 800 111 222", LicenseMessage.GetWarnMessageACSK());
                Assert.Equal(ZvitInterface.Properties.DocRst.BuySendPartnerLicRetDoc + ":\r\n 0 800 111 222", LicenseMessage.GetWarnMessageRet());
                LicenseMessage.Reset();
                TestEnv.Window.SupportText = "без контактів";
                Assert.Equal(ZvitInterface.Properties.DocRst.MsgBuyLicense + ".", LicenseMessage.GetWarnMessage());
                LicenseMessage.Reset();
            });
        }

        [Fact]
        public void MedocToastNotification_ShowsBalloonFromUiAndWorker()
        {
            TestEnv.Run(() =>
            {
                // Mono shows one balloon window at a time; a new balloon replaces the last.
                Func<string> balloon = () => string.Join("/", Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "BalloonWindow")
                    .Select(f => Prop(f, "Title") + ":" + Prop(f, "Text")));
                MedocToastNotification.SafeShow("Заголовок", "Текст");
                Assert.Equal("Заголовок:Текст", balloon());
                var worker = new Thread(() => MedocToastNotification.SafeShow("З потоку", "Тіло"));
                worker.Start();
                Assert.True(TestEnv.PumpUntil(() => !worker.IsAlive));
                Assert.Equal("З потоку:Тіло", balloon());
                Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "BalloonWindow").Close();
            });
        }

        [Fact]
        public void BitmapRegion_ShapesFormAndButton()
        {
            TestEnv.Run(() =>
            {
                var bmp = new Bitmap(200, 100);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillEllipse(Brushes.Red, 0, 0, 200, 100);
                }
                using (var form = new Form())
                using (var button = new Button { Text = "x" })
                {
                    BitmapRegion.CreateControlRegion(form, bmp);
                    Assert.Equal(new Size(215, 135), form.Size);
                    Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                    Assert.True(form.Region.IsVisible(100, 50));
                    Assert.False(form.Region.IsVisible(5, 5));
                    BitmapRegion.CreateControlRegion(button, bmp);
                    Assert.Equal("", button.Text);
                    Assert.Same(bmp, button.BackgroundImage);
                    Assert.True(button.Region.IsVisible(10, 50));
                    Assert.False(button.Region.IsVisible(195, 95));
                }
            });
        }

        [Fact]
        public void CalendarUtils_LooksTimeComboAndNormalize()
        {
            TestEnv.Run(() =>
            {
                Assert.Same(CalendarUtils.ClnLookDef, CalendarUtils.ClnLookDef);
                Assert.Equal(ViewStyle.TwoDimensional, CalendarUtils.ClnLookDef.ViewStyle);
                Assert.Equal(Color.Red, CalendarUtils.ClnLookMSOffice.DaysOfWeekLook[DayOfWeekEnum.Sunday].Appearance.ForeColor);
                Assert.Equal(ViewStyle.VSNET, CalendarUtils.ClnLookMSOffice.ViewStyle);
                using (var form = new Form())
                {
                    var cmb = new UltraComboEditor { Parent = form };
                    form.Show();
                    CalendarUtils.TimeComboPopulate(cmb);
                    Assert.Equal(24, cmb.Items.Count);
                    Assert.Equal((DateTime.Now.Hour + 1) % 24, cmb.SelectedIndex);
                    Assert.Equal("05:00", cmb.Items[5]);
                }
                Assert.Equal("07.05", CalendarUtils.NormalizeTime(" 7:5 "));
                Assert.Equal("23.00", CalendarUtils.NormalizeTime("25"));
                Assert.Equal("12.59", CalendarUtils.NormalizeTime("12:75"));
                Assert.Equal("00.00", CalendarUtils.NormalizeTime("abc"));
            });
        }

        [Fact]
        public void FormController_RestoresPositionSizeAndState()
        {
            TestEnv.Run(() =>
            {
                string name = "FormCtl" + Guid.NewGuid().ToString("N");
                using (var form = new Form { Name = name, StartPosition = FormStartPosition.Manual })
                {
                    new FormController(form);
                    form.Show();
                    form.Bounds = new Rectangle(40, 50, 320, 240);
                    form.Close();
                }
                foreach (var fl in Directory.GetFiles(Globals.GetFormLocalPath())) Console.WriteLine(fl + " " + File.ReadAllText(fl));
                using (var form = new Form { Name = name, StartPosition = FormStartPosition.Manual })
                {
                    new FormController(form);
                    form.Show();
                    Assert.Equal(new Rectangle(40, 50, 320, 240), form.Bounds);
                    Assert.Equal(FormWindowState.Normal, form.WindowState);
                    form.WindowState = FormWindowState.Maximized;
                    form.Close();
                }
                using (var form = new Form { Name = name })
                {
                    new FormController(form);
                    form.Show();
                    Assert.Equal(FormWindowState.Maximized, form.WindowState);
                    form.Close();
                }
            });
        }
    }
}
