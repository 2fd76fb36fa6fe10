/*
 * Tests the client core that the dialogs build on. It covers MsgBox button sets, timeouts, the
 * hand-off from worker threads and the don't-show-again choice, along with UserConfig files, firm
 * parameters and per-firm settings in Globals, the event journal and the proxy block in shared
 * memory. It also checks subsystem enabling, FormZBase's wait screen, duplicate blocking and F1
 * help, and sound playback. Each test runs in TestEnv.Run and, before the call that shows a
 * dialog, registers a TestEnv.Answer handler that inspects and closes it. Private controls are
 * read by reflection through Field, and server rows go straight into TestEnv.Server.Store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ZvitClientInterface.Client;
using ZvitInterface;
using Xunit;

namespace ZvitClientInterface.Tests
{
    /// <summary>The core every dialog rests on: MsgBox, UserConfig, Globals, FormZBase, StaticSounds.</summary>
    public class CoreTests
    {
        /// <summary>
        /// Looks up a public or non-public instance field on the object's runtime type. Private
        /// fields declared in a base class are not found this way; a missing field makes GetValue
        /// throw a NullReferenceException, and a wrong T throws an InvalidCastException.
        /// </summary>
        internal static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Returns the buttons in the order of the panel's Controls collection; the tests below
        /// rely on that order when they take the last or the second button.
        /// </summary>
        private static List<SimpleButton> Buttons(MsgBox box) => Field<Panel>(box, "_pnlBtn").Controls.OfType<SimpleButton>().ToList();

        [Fact]
        public void MsgBoxShowsEachButtonSetIconAndDefaultAndReturnsTheClickedButton()
        {
            TestEnv.Run(() =>
            {
                // The expected captions for each button set, joined with "|" in panel order.
                var sets = new Dictionary<MessageBoxButtons, string>
                {
                    [MessageBoxButtons.OK] = "OK", [MessageBoxButtons.OKCancel] = "OK|Скасувати",
                    [MessageBoxButtons.YesNo] = "Так|Ні", [MessageBoxButtons.YesNoCancel] = "Так|Ні|Скасувати",
                    [MessageBoxButtons.RetryCancel] = "Повторити|Скасувати", [MessageBoxButtons.AbortRetryIgnore] = "Перервати|Повторити|Пропустити"
                };
                foreach (var set in sets)
                {
                    string texts = null;
                    DialogResult last = DialogResult.None;
                    // The handler captures the captions, reads the last button's own DialogResult
                    // and clicks it; Show must return that same value, whatever the set.
                    TestEnv.Answer<MsgBox>(f =>
                    {
                        texts = string.Join("|", Buttons(f).Select(b => b.Text));
                        last = Buttons(f).Last().DialogResult;
                        Buttons(f).Last().PerformClick();
                    });
                    DialogResult result = MsgBox.Show("Текст", "Заголовок", set.Key);
                    Assert.Equal(last, result);
                    Assert.Equal(set.Value, texts);
                }

                // Second case: the icon, the default button and the caption, checked from inside
                // the shown box.
                int waits = TestEnv.Window.WaitShownCount, iconWidth = -1;
                object selected = null, second = null;
                string caption = null;
                TestEnv.Answer<MsgBox>(f =>
                {
                    iconWidth = Field<PictureEdit>(f, "_pbIcon").Width;
                    selected = f.ActiveControl;
                    second = Buttons(f)[1];
                    caption = f.Text;
                    f.DialogResult = DialogResult.No;
                });
                // A null caption gives the box the program's name, the value Globals.PrgName is
                // asserted to hold elsewhere in this class. Button2 makes the second button the
                // active control, the wait count rises by exactly one, and the wait screen is
                // hidden again afterwards.
                Assert.Equal(DialogResult.No, MsgBox.Show("Питання?", null, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2));
                Assert.True(iconWidth > 0);
                Assert.Same(second, selected);
                Assert.Equal("Звітність", caption);
                Assert.Equal(waits + 1, TestEnv.Window.WaitShownCount);
                Assert.False(TestEnv.Window.WaitVisible);
            });
        }

        [Fact]
        public void MsgBoxClosesWithCancelOnTimeoutAndOnEscape()
        {
            TestEnv.Run(() =>
            {
                // No handler is registered, so only the 300 ms timeout closes the box, and it
                // yields Cancel.
                Assert.Equal(DialogResult.Cancel, MsgBox.Show("Зачекайте", MessageBoxButtons.OK, MessageBoxIcon.Information, 300));
                // Escape is sent through the protected OnKeyDown and gives Cancel, even for a
                // YesNo box that has no Cancel button.
                TestEnv.Answer<MsgBox>(f => f.GetType().GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(f, new object[] { new KeyEventArgs(Keys.Escape) }));
                Assert.Equal(DialogResult.Cancel, MsgBox.Show("Текст", MessageBoxButtons.YesNo));
            });
        }

        [Fact]
        public void SafeMsgBoxFromAWorkerShowsOnTheMainFormsThread()
        {
            TestEnv.Run(() =>
            {
                // Answer runs on the UI thread: the box belongs to it when it needs no Invoke from there.
                bool onUiThread = false;
                // The handler records whether the box needed Invoke on the thread that answers it.
                TestEnv.Answer<MsgBox>(f => { onUiThread = !f.InvokeRequired; f.DialogResult = DialogResult.Yes; });
                // The call runs on a pool thread, so SafeMsgBox has to hand the box over to the
                // main form's thread.
                var task = Task.Run(() => MsgBox.SafeMsgBox("З потоку", "Потік", MessageBoxButtons.YesNo));
                // PumpUntil keeps processing messages while waiting, which the box needs in order
                // to be shown; a false result on timeout fails the test.
                Assert.True(TestEnv.PumpUntil(() => task.IsCompleted));
                Assert.Equal(DialogResult.Yes, task.Result);
                Assert.True(onUiThread);
            });
        }

        [Fact]
        public void MsgBoxStoresTheDontShowAgainChoiceUnderItsIdAndShowsLinks()
        {
            TestEnv.Run(() =>
            {
                // A fresh id for each run, so a choice stored by an earlier run cannot make the
                // box start checked.
                string id = "msg" + Guid.NewGuid().ToString("N");
                bool? checkedNextTime = null;
                TestEnv.Answer<MsgBox>(f => { Field<CheckEdit>(f, "ChkDontShowAgain").Checked = true; f.DialogResult = DialogResult.OK; });
                MsgBox.SafeMsgBox("Текст", "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, null, true, id);
                // Ticking the box stores "true" under DONTSHOWMSG in the UserConfig section named
                // by the id.
                Assert.Equal("true", UserConfig.GetConfig(id)["DONTSHOWMSG"]);
                TestEnv.Answer<MsgBox>(f => { checkedNextTime = Field<CheckEdit>(f, "ChkDontShowAgain").Checked; f.DialogResult = DialogResult.OK; });
                MsgBox.SafeMsgBox("Текст", "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, null, true, id);
                // Assert.True on a bool? fails on null, so this also proves the box was shown the
                // second time, with its checkbox preset from the stored choice.
                Assert.True(checkedNextTime);

                bool html = false;
                TestEnv.Answer<MsgBox>(f => { html = Field<LabelControl>(f, "_lblText").AllowHtmlString; f.DialogResult = DialogResult.OK; });
                // Text with link markup switches the label to HTML rendering.
                MsgBox.Show("Див. <href=http://localhost/help>довідку</href>");
                Assert.True(html);
            });
        }

        [Fact]
        public void UserConfigRoundTripsSettingsAndCleansUp()
        {
            TestEnv.Run(() =>
            {
                // A unique section name, so the config files made here collide with none from
                // other runs.
                string ss = "UcTest" + Guid.NewGuid().ToString("N");
                var cfg = UserConfig.GetConfig(ss);
                // An int stored with SetParam reads back as the string "42".
                UserConfig.SetParam(cfg, "A", 42);
                UserConfig.SaveConfig(ss, cfg);
                Assert.True(UserConfig.GetParam(UserConfig.GetConfig(ss), "A", out string a));
                Assert.Equal("42", a);
                UserConfig.SetConfigBoolValue(ss, "B", true);
                UserConfig.SetConfigValue(ss, "C", "ц");
                Assert.True(UserConfig.GetConfigBoolValue(ss, "B"));
                Assert.True(UserConfig.GetConfigValue(ss, "C", out string c));
                Assert.Equal("ц", c);
                Assert.False(UserConfig.GetConfigValue(ss, "missing", out _));

                UserConfig.SaveConfig(ss + "_old", new Dictionary<string, string>());
                // DeleteConfigExceptActual removes the extra "_old" config and keeps the actual
                // one.
                Assert.True(UserConfig.DeleteConfigExceptActual(ss, ss));
                Assert.True(UserConfig.IsConfigExists(ss));
                Assert.False(UserConfig.IsConfigExists(ss + "_old"));

                // The Nakl section is saved as "<name>.config" in the settings folder and opened
                // again from that path.
                var nakl = UserConfig.GetNaklConfigurationSectionConfig(ss + "N");
                nakl["X"] = "1";
                UserConfig.SaveNaklConfigurationSectionConfig(ss + "N", nakl);
                Assert.True(UserConfig.TryOpenNaklConfigurationSectionFile(Path.Combine(Globals.GetSettingsLocalPath(), ss + "N.config"), out var back));
                Assert.Equal("1", back["X"]);

                // With no file of its own, a module's menu image comes from the server.
                TestEnv.Server.Store.Tables["REPIMAGE"].Rows.Add((int)SubSystems.Pay, new byte[] { 7, 8 });
                Assert.Equal(new byte[] { 7, 8 }, UserConfig.GetModuleMenuImage(SubSystems.Pay));
                // Once SetModuleMenuImage has written a file, that image wins over the server's,
                // and the menuimg folder holds just that one file.
                UserConfig.SetModuleMenuImage(SubSystems.Pay, new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, UserConfig.GetModuleMenuImage(SubSystems.Pay));
                Assert.Equal(new[] { "Pay_1.wmf" }, Directory.GetFiles(Path.Combine(Globals.GetSettingsLocalPath(), "menuimg")).Select(Path.GetFileName));
            });
        }

        [Fact]
        public void LoadOrgParamsTakesTheFirmFromTheServerAndSettingsRoundTrip()
        {
            TestEnv.Run(() =>
            {
                // Firm 2's EDRPOU and name and the program settings come from the server's rows.
                Globals.LoadOrgParams(2);
                Assert.Equal(2, Globals.CurrentFirm);
                Assert.Equal("87654321", Globals.CurrentFirmEDRPOU);
                Assert.Equal("ФОП Іваненко", Globals.CurrentFirmName);
                Assert.Equal("Звітність", Globals.PrgName);
                Assert.Equal(PrgInteropMode.imMedoc, Globals.InteropMode);

                Globals.SkeyPath = "/keys/firm2";
                // Toggled rather than set, so the later check cannot pass on the default value
                // alone.
                Globals.PrintDocRek = !Globals.PrintDocRek;
                bool printDocRek = Globals.PrintDocRek;
                Globals.UseSound = true;
                // The settings are saved per firm: firm 1 gets its own SkeyPath, and reloading
                // firm 2 brings back firm 2's path and PrintDocRek.
                Globals.SaveSettings();
                Globals.LoadOrgParams(1);
                Globals.SkeyPath = "/keys/firm1";
                Globals.SaveSettings();
                Globals.LoadOrgParams(2);
                Assert.Equal("/keys/firm2", Globals.SkeyPath);
                Assert.Equal(printDocRek, Globals.PrintDocRek);
                // UseSound is switched off again before the test ends.
                Globals.UseSound = false;

                // Loading a firm leaves the grid, form and settings folders in place.
                foreach (string dir in new[] { Globals.GetGridLocalPath(), Globals.GetFormLocalPath(), Globals.GetSettingsLocalPath() })
                    Assert.True(Directory.Exists(dir));
            });
        }

        [Fact]
        public void EventsGoToTheServersJournal()
        {
            TestEnv.Run(() =>
            {
                // Card 50 gets its RDCARD row. CopyEventDoc builds the journal text from the
                // document code, name, number and date, with the date formatted as dd.MM.yyyy.
                DataRow card = TestEnv.Server.Store.Tables["CARD"].NewRow();
                card["CODE"] = 50L; card["FORM"] = 0L; card["PERDATE"] = new DateTime(2026, 1, 1); card["PERTYPE"] = (int)EPeriodType.Quarter; card["DOCNAME"] = "Договір";
                TestEnv.Server.Store.Tables["CARD"].Rows.Add(card);
                TestEnv.Server.Store.Tables["RDCARD"].Rows.Add(50L, "RD001");
                TestEnv.Server.Row("RDCARD", "CODE", 50)["NUM"] = "7";
                TestEnv.Server.Row("RDCARD", "CODE", 50)["DOCDATE"] = new DateTime(2026, 2, 3);
                Globals.CopyEventDoc(50);
                Assert.EndsWith("  RD001  Договір  № 7 від 03.02.2026", (string)TestEnv.Server.Rows("EVENTS").Single()["TEXT"]);
                // The event is deleted, so the next two calls produce the only EVENTS rows.
                TestEnv.Server.Rows("EVENTS").Single().Delete();
                // CurrentEvent records the card and the current firm 1; CurrentUserEvent leaves
                // ORGCODE empty.
                Globals.CurrentEvent(LogEnum.reDocCopy, "копія", 77);
                Globals.CurrentUserEvent(LogEnum.reDocCopy, "користувач");
                var rows = TestEnv.Server.Rows("EVENTS").ToList();
                Assert.Equal(2, rows.Count);
                Assert.Equal(77L, rows[0]["CARDCODE"]);
                Assert.Equal(1L, rows[0]["ORGCODE"]);
                Assert.True(rows[1].IsNull("ORGCODE"));
                Assert.Equal("користувач", rows[1]["TEXT"]);
            });
        }

        [Fact]
        public void TheUsersProxyIsWrittenIntoSharedMemoryInTheGivenLayout()
        {
            TestEnv.Run(() =>
            {
                string name = "zvitproxy" + Guid.NewGuid().ToString("N");
                // The block layout follows from the assertions: an Int32 total at offset 0, then
                // three strings each behind a 2-byte length, the first in code page 1251, and one
                // last byte for the usage variant.
                Globals.WriteUserProxyToSHMem(name);
                byte[] block = File.ReadAllBytes(Path.Combine("/dev/shm", name));
                var url = Encoding.GetEncoding(1251).GetBytes("http://proxy.localhost:3128");
                // The total leaves out its own 4 bytes: for a first string of n bytes it is 2 + n
                // + 2 + 5 + 2 + 6 + 1.
                Assert.Equal(2 + url.Length + 2 + 5 + 2 + 6 + 1, BitConverter.ToInt32(block, 0));
                Assert.Equal(url.Length, BitConverter.ToInt16(block, 4));
                Assert.Equal("admin", Encoding.GetEncoding(1251).GetString(block, 4 + 2 + url.Length + 2, 5));
                Assert.Equal((byte)ProxyUsageVariant.Global, block[block.Length - 1]);
                // Removes the shared-memory file this test made.
                File.Delete(Path.Combine("/dev/shm", name));
            });
        }

        [Fact]
        public void SubSystemsAreEnabledByFirmType()
        {
            TestEnv.Run(() =>
            {
                // With ISJUR set to 1 on firm 1, BALANCE and Pay are enabled and BALANCEFOP is
                // not.
                TestEnv.Server.Row("ORG", "CODE", 1)["ISJUR"] = (short)1;
                Assert.True(Globals.IsSubSystemEnabled(SubSystems.BALANCE));
                Assert.False(Globals.IsSubSystemEnabled(SubSystems.BALANCEFOP));
                Assert.True(Globals.IsSubSystemEnabled(SubSystems.Pay));
            });
        }

        /// <summary>
        /// An empty subclass, so the behaviour checked is FormZBase's own.
        /// </summary>
        private class Dialog : FormZBase { }

        [Fact]
        public void FormZBaseDialogShowsTheWaitScreenAndRefusesASecondCopy()
        {
            TestEnv.Run(() =>
            {
                bool waitWhileModal = false;
                // The wait screen is visible while the dialog is modal and hidden once it closes.
                TestEnv.Answer<Dialog>(f => { waitWhileModal = TestEnv.Window.WaitVisible; f.DialogResult = DialogResult.OK; });
                Assert.Equal(DialogResult.OK, new Dialog().ShowDialog());
                Assert.True(waitWhileModal);
                Assert.False(TestEnv.Window.WaitVisible);

                // A second copy with the same owner and parent is closed at once with Cancel; another parent is not.
                var parent = new Form();
                var other = new Form();
                parent.Show();
                other.Show();
                // (Mono's Show goes on after a blocked copy has closed itself in Load, and then finds it disposed.)
                Func<Form, Dialog> open = p => { var d = new Dialog { TopLevel = false, Parent = p }; try { d.Show(); } catch (ObjectDisposedException) { } return d; };
                // Reads the base class's non-public IsDuplicateBlocked property.
                Func<Dialog, bool> blocked = d => (bool)typeof(FormZBase).GetProperty("IsDuplicateBlocked", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d);
                // Two dialogs share a parent and a third has another one; only the second on the
                // same parent is blocked, given Cancel and disposed.
                Dialog first = open(parent), copy = open(parent), elsewhere = open(other);
                Assert.False(blocked(first));
                Assert.True(blocked(copy));
                Assert.Equal(DialogResult.Cancel, copy.DialogResult);
                Assert.True(copy.IsDisposed);
                Assert.False(blocked(elsewhere));
                // Disposing the parents also disposes the dialogs inside them.
                parent.Dispose();
                other.Dispose();
            });
        }

        [Fact]
        public void F1OpensTheHelpFileListedForTheFormAndSubsystem()
        {
            TestEnv.Run(() =>
            {
                // Mono opens help through the viewer program MONO_HELP_VIEWER names; touch leaves the file it is given.
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", "touch");
                // The help folder under the program's base directory, where the listed files are
                // looked for.
                string help = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help")).FullName;
                // Both files are deleted first, so a file that exists at the end was created by
                // the viewer.
                File.Delete(Path.Combine(help, "pay.chm"));
                File.Delete(Path.Combine(help, "other.chm"));
                // The same form is listed under two subsystems with two files, so which file opens
                // shows that the active subsystem chose the row.
                TestEnv.Server.Store.Tables["HELPINFO"].Rows.Add("HelpInfo.xml", "Dialog", "Zp", "other.chm");
                TestEnv.Server.Store.Tables["HELPINFO"].Rows.Add("HelpInfo.xml", "Dialog", "Pay", "pay.chm");
                // The Pay module is made active before F1 and reset to None afterwards.
                TestEnv.Window.RunMenuItem(SubSystems.Pay);
                using (var dialog = new Dialog())
                {
                    dialog.Show();
                    // F1 is sent through the protected OnKeyUp.
                    typeof(FormZBase).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { new KeyEventArgs(Keys.F1) });
                }
                TestEnv.Window.RunMenuItem(SubSystems.None);
                // The viewer runs as a separate process, so the file is polled for up to 5000 ms.
                Assert.True(TestEnv.PumpUntil(() => File.Exists(Path.Combine(help, "pay.chm")), 5000));
                Assert.False(File.Exists(Path.Combine(help, "other.chm")));
            });
        }

        [Fact]
        public void PlayAsyncPlaysWhenSoundIsOnAndReturnsAtOnceWhenOff()
        {
            TestEnv.Run(() =>
            {
                Globals.UseSound = false;
                // With sound off, the returned task is already complete.
                Assert.True(StaticSounds.PlayAsync(SoundName.Notification).IsCompleted);
                Globals.UseSound = true;
                DateTime before = DateTime.Now;
                var play = StaticSounds.PlayAsync(SoundName.Alert);
                // Sound is switched off again straight away, so later tests stay silent.
                Globals.UseSound = false;
                // Playback runs on the thread pool (this machine may have no sound card to finish it on).
                Assert.NotSame(Task.CompletedTask, play);
                // The private _lastPlayTime must have been set during this call, at or after the
                // time taken just before it.
                var last = (DateTime)typeof(StaticSounds).GetField("_lastPlayTime", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Assert.True(last >= before);
            });
        }
    }
}
