/*
 * Tests client services against the in-memory server store in TestEnv.Server.Store: mail server
 * lookup, copying roles, users and groups with their links, and form access rights. Other tests
 * cover DBF tables read and written through a managed FoxPro provider, the patch timer, and the
 * prompt to remove the .NET 6 runtimes. Several tests reset static state by reflection before they
 * start, such as the UpdaterTimer singleton and the OSDay config. The window's recorded Calls list
 * then shows what the patch timer did. Tests that start the timer always stop it afterwards, so it
 * cannot keep ticking into the next test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DMF.Config;
using Infragistics.Win.UltraWinEditors;
using Newtonsoft.Json;
using Xunit;
using ZvitClientInterface.Client;
using ZvitInterface;
using ZvitInterface.Adm;
using ZvitOleDb;

namespace ZvitClientInterface.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Reads a private instance field by name. Only fields declared on the runtime type itself
        /// are found.
        /// </summary>
        private static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>
        /// Starts the patch timer as at a program start (a new timer and patch form, no statistics sent today)
        /// and waits for its tick to refresh the view.
        /// </summary>
        private static bool RunPatchTimer()
        {
            // Removing today's OSDay entry for the firm makes the next tick send the day
            // statistics again.
            UserConfig.GetConfig("OSDay").Remove(Globals.CurrentFirmEDRPOU);
            // Nulling the singleton makes InitCheckRuntimeTimer build a new timer and a new patch
            // form, as at program start.
            typeof(UpdaterTimer).GetField("_UpdaterInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            TestEnv.Window.Calls.Clear();
            // Clearing the button image lets the tests see the tick set it again.
            TestEnv.Window.GetButtonToolByName("update_patch").SharedProps.AppearancesSmall.Appearance.Image = null;
            UpdaterTimer.InitCheckRuntimeTimer();
            // RefreshView is the last call a tick makes on the window, so its presence means the
            // tick has run to the end.
            bool done = TestEnv.PumpUntil(() => TestEnv.Window.Calls.Contains("RefreshView"), 20000);
            // The timer is stopped whether or not the wait succeeded, and the result of the wait
            // is returned afterwards.
            UpdaterTimer.StopCheckForNewPatches();
            return done;
        }

        [Fact]
        public void MailSettingsAreFoundByTheAddressDomain()
        {
            // The lookup uses the domain after "@" and ignores case, so "UKR.net" finds the same
            // entry as "ukr.net".
            WKServerInfo info = WKMailServers.GetInfo("Buh@UKR.net");
            Assert.Equal("smtp.ukr.net", info.SMTPServer);
            Assert.Equal(465, info.SMTPPort);
            Assert.True(info.FullLogin);
            // A domain with no entry gives null and not a default server.
            Assert.Null(WKMailServers.GetInfo("buh@unknown.example"));
        }

        [Fact]
        public void CopiesOfARoleUserAndGroupGetTheSourcesLinks()
        {
            TestEnv.Run(() =>
            {
                DataSet s = TestEnv.Server.Store;
                // Seed data: role 10 has users 1 and 2, user 2 is in group 20, and group 20 has
                // role 10.
                s.Tables["RoleCust"].Rows.Add(10, "Звіти");
                s.Tables["Workgroups"].Rows.Add(20, "Бухгалтерія");
                s.Tables["USERROLE"].Rows.Add(1, 10);
                s.Tables["USERROLE"].Rows.Add(2, 10);
                s.Tables["USERGROUP"].Rows.Add(2, 20);
                s.Tables["GROUPROLE"].Rows.Add(20, 10);
                // Each Save copies a source (role 10, user 2, group 20) to a new code (11, 3, 21).
                // All three must report success before the links are checked.
                var copies = new Func<bool>[] { new RoleSettings(10, 11).Save, new UserSettings(2, 3).Save, new GroupSettings(20, 21, CopyGroupChange.AllChange).Save };
                Assert.All(copies, save => Assert.True(save()));

                IManageRolesData roles = ObjHelper.GetManageRolesData;
                IManageUsersData users = ObjHelper.GetManageUsersData;
                // Role 11 gets role 10's users and its group.
                Assert.Equal(new long[] { 1, 2 }, roles.GetUsersByRoleId(11).Select(r => r.rcd));
                Assert.Equal(new long[] { 20 }, users.GetWorkGroupsByRoleId(11).Select(r => r.code));
                // User 3 gets user 2's group and role.
                Assert.Equal(new long[] { 20 }, users.GetWorkGroups(3).Select(r => r.code));
                Assert.Equal(new long[] { 10 }, users.GetRoleCustByUserId(3).Select(r => r.code));
                // Group 21 gets group 20's member and role.
                Assert.Equal(new long[] { 2 }, users.GetUserListByWorkgroupId(21).Select(r => r.rcd));
                Assert.Equal(new long[] { 10 }, roles.GetRolesByGroupId(21).Select(r => r.code));
            });
        }

        [Fact]
        public void BlankAccessFollowsTheRightsOnTheServer()
        {
            TestEnv.Run(() =>
            {
                DataSet s = TestEnv.Server.Store;
                // User 1 reaches form 500 through group 20 and role 10. Form 700 is granted by the
                // FORMACCESS row.
                s.Tables["USERGROUP"].Rows.Add(1, 20);
                s.Tables["GROUPROLE"].Rows.Add(20, 10);
                s.Tables["ROLEFORM"].Rows.Add(10, 1, 500);
                s.Tables["FORMACCESS"].Rows.Add(1, 1, 700);
                // With true as the second argument, a denied form shows a MsgBox, which is why the
                // handler is queued before the 501 check.
                Assert.True(BlankAccess.IsBlankAccess(500, true));
                string shown = null;
                TestEnv.Answer<MsgBox>(f => { shown = ((Control)Field(f, "_lblText")).Text; f.DialogResult = DialogResult.OK; });
                // Form 501 is not granted, so the check fails and shows BodyMsgText.
                Assert.False(BlankAccess.IsBlankAccess(501, true));
                Assert.Equal(BlankAccess.BodyMsgText, shown);

                // Form 701 passes before ISADMIN is cleared and fails after it, while 700 passes
                // through its FORMACCESS row.
                Assert.True(BlankAccess.CheckBlankAccess(701, true));
                TestEnv.Server.Row("User", "CODE", 1)["ISADMIN"] = (short)0;
                Assert.True(BlankAccess.CheckBlankAccess(700, true));
                // With false as the second argument, no message is expected, so no handler is
                // queued for it.
                Assert.False(BlankAccess.CheckBlankAccess(701, false));
            });
        }

        [Fact]
        public void DbfTablesAreReadAndCreatedThroughTheFoxProProvider()
        {
            // Registers a factory so that connections opened with the VFPOLEDB.1 provider name use
            // the managed FoxPro connection.
            ZOleDbConnection.Providers["VFPOLEDB.1"] = () => new FoxPro.VfpConnection();
            string dir = TestEnv.TempDir("dbf");
            // A FoxBASE+ table NAME C(10), SUM N(8,2) of two records, the second one deleted.
            var b = new List<byte> { 0x03, 125, 1, 1 };
            // The record count 2 is written as an int. The two shorts match the bytes written
            // before the records (32 + 2 × 32 + 1 = 97) and one record's bytes (1 + 10 + 8 = 19).
            b.AddRange(BitConverter.GetBytes(2).Concat(BitConverter.GetBytes((short)97)).Concat(BitConverter.GetBytes((short)19)).Concat(new byte[20]));
            foreach (var (name, type, length, dec) in new[] { ("NAME", 'C', 10, 0), ("SUM", 'N', 8, 2) })
            {
                var f = new byte[32];
                Encoding.ASCII.GetBytes(name).CopyTo(f, 0);
                f[11] = (byte)type;
                f[16] = (byte)length;
                f[17] = (byte)dec;
                b.AddRange(f);
            }
            b.Add(0x0D);
            // Each record is a one-character flag followed by 10 name characters and 8 sum
            // characters, encoded in code page 1251.
            b.AddRange(Encoding.GetEncoding(1251).GetBytes(" Іваненко    125.50*Петренко     -3.00"));
            b.Add(0x1A);
            File.WriteAllBytes(Path.Combine(dir, "PAY.DBF"), b.ToArray());

            // The deleted record is skipped, so exactly one row comes back.
            DataTable pay = DBFHelper.GetDBFTable(Path.Combine(dir, "PAY.DBF"));
            DataRow row = Assert.Single(pay.Rows.Cast<DataRow>());
            // The padded character field comes back trimmed, and N(8,2) comes back as decimal.
            Assert.Equal("Іваненко", row["NAME"]);
            Assert.Equal(125.50m, row["SUM"]);

            var report = new DataTable();
            report.Columns.Add("NAME", typeof(string));
            report.Columns.Add("AMOUNTTOTAL", typeof(double));
            report.Columns.Add("DOCDATE", typeof(DateTime));
            report.Rows.Add("Рядок", -1234.5, DateTime.Today);
            // CreateDBF writes only the column layout, and the read-back table has no rows.
            Assert.True(DBFHelper.CreateDBF(report, dir, "ZVITREPORT"));
            // The file name is cut to eight characters, so ZVITREPORT becomes ZVITREPO.DBF.
            Assert.Equal(new[] { "PAY.DBF", "ZVITREPO.DBF" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            DataTable created = DBFHelper.GetDBFTable(Path.Combine(dir, "ZVITREPO.DBF"));
            // Column names are cut to ten characters (AMOUNTTOTAL becomes AMOUNTTOTA), and the
            // double column reads back as Decimal.
            Assert.Equal(new[] { "NAME:String", "AMOUNTTOTA:Decimal", "DOCDATE:DateTime" }, created.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + c.DataType.Name));
            Assert.Empty(created.Rows);
        }

        [Fact]
        public void APatchThatAppearsOnALaterTickShowsItsNotice()
        {
            TestEnv.Run(() =>
            {
                UserConfig.GetConfig("OSDay").Remove(Globals.CurrentFirmEDRPOU);
                FieldInfo instance = typeof(UpdaterTimer).GetField("_UpdaterInstance", BindingFlags.Static | BindingFlags.NonPublic);
                instance.SetValue(null, null);
                TestEnv.Window.Calls.Clear();
                UpdaterTimer.InitCheckRuntimeTimer();
                // The new UpdaterInstance is also the object each tick locks, which the empty lock
                // below relies on.
                object updater = instance.GetValue(null);
                try
                {
                    // The first tick sends the day statistics and finds no patch; the lock is free when the tick has ended.
                    Assert.True(TestEnv.PumpUntil(() => TestEnv.Server.Rows("OSDAYSTAT").Any(), 20000));
                    // The empty lock only waits until the first tick has released the updater.
                    lock (updater) { }
                    // The patch is added after the first tick, so only a later tick can find it.
                    TestEnv.Server.Store.Tables["PATCH"].Rows.Add("ZVIT_PATCH_003", 0, 0);
                    bool shown = false;
                    // The handler closes the list without choosing, which is enough to prove the
                    // notice appeared.
                    TestEnv.Answer<FormNewPatchesList>(f => { shown = true; f.Close(); });
                    // The next tick comes at once instead of five minutes later.
                    ((System.Timers.Timer)Field(updater, "_Timer")).Interval = 100;

                    Assert.True(TestEnv.PumpUntil(() => TestEnv.Window.Calls.Contains("RefreshView"), 20000));
                    Assert.True(shown);
                }
                finally
                {
                    // Stopping the timer here keeps the shortened 100 ms interval from ticking
                    // into other tests.
                    UpdaterTimer.StopCheckForNewPatches();
                }
            });
        }

        [Fact]
        public void NewPatchesAreShownAndTheDayStatisticsSent()
        {
            TestEnv.Run(() =>
            {
                TestEnv.Server.Store.Tables["PATCH"].Rows.Add("ZVIT_PATCH_001", 0, 0);
                // A context is set before the tick runs and cleared again after the assertions.
                Globals.Ctx = new ZvitShared.Helpers.Ctx(1, "admin", 1);
                TestEnv.Answer<FormNewPatchesList>(f => ((Button)Field(f, "ultraBtYes")).PerformClick());
                Assert.True(RunPatchTimer());
                // The call order shows that the patch form was set up, the patch loaded after Yes,
                // and the view refreshed last.
                Assert.Equal(new[] { "InitUpdatePatchForm", "RaiseLoadPatches", "RefreshView" }, TestEnv.Window.Calls);
                Assert.NotNull(TestEnv.Window.GetButtonToolByName("update_patch").SharedProps.AppearancesSmall.Appearance.Image);
                // Exactly one statistics row is sent, carrying the firm's EDRPOU.
                Assert.Equal("12345678", Assert.Single(TestEnv.Server.Rows("OSDAYSTAT"))["EDRPOU"]);
                Globals.Ctx = null;
            });
        }

        [Fact]
        public void InTheNetworkVersionThePatchNoticeCanBeTurnedOff()
        {
            TestEnv.Run(() =>
            {
                TestEnv.Server.Store.Tables["PATCH"].Rows.Add("ZVIT_PATCH_002", 0, 0);
                // Setting remote_server makes this the network version, where the patch form hides
                // its Yes button.
                DMFEnvironment.CurrEnvironment["remote_server"] = "appserver";
                Globals.HasUpdaterTimer = true;
                bool yesHidden = false;
                TestEnv.Answer<FormNewPatchesList>(f =>
                {
                    // The check box and No are set inside the handler, while the patch form is
                    // open.
                    yesHidden = !((Control)Field(f, "ultraBtYes")).Visible;
                    ((UltraCheckEditor)Field(f, "uCheckEditorShow")).Checked = true;
                    TestEnv.ClickCentre((Control)Field(f, "ultraBtNo"));
                });
                // RunPatchTimer runs first. yesHidden is only set inside the handler that the tick
                // triggers.
                Assert.True(RunPatchTimer() && yesHidden);
                Assert.False(Globals.HasUpdaterTimer);
                // Turning the notice off with No must not load patches.
                Assert.DoesNotContain("RaiseLoadPatches", TestEnv.Window.Calls);
            });
        }

        [Fact]
        public void Net6RemovalIsAskedUntilCancelledAndEachAnswerStored()
        {
            TestEnv.Run(() =>
            {
                // The answers are stored in this JSON file under the program folder. Deleting it
                // first means the test starts with no stored answers.
                string state = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "removal_state.json");
                Directory.CreateDirectory(Path.GetDirectoryName(state));
                File.Delete(state);
                // Under Mono the Program Files folder is "", so the runtimes are looked for under the current folder,
                // by InstallHelper as dotnet/shared/..., by NetRuntimesRemoval under one folder named dotnet\shared\....
                string programFiles = TestEnv.TempDir("pf"), current = Environment.CurrentDirectory;
                // Made by the shell, as MONO_IOMAP=all would map the second name onto the first.
                System.Diagnostics.Process.Start("sh", "-c \"cd '" + programFiles + "' && mkdir -p dotnet/shared/Microsoft.WindowsDesktop.App/6.0.36 "
                    + "'dotnet\\shared\\Microsoft.WindowsDesktop.App/6.0.36' && touch -d 2025-11-01 */*/*/6.0.36 'dotnet\\shared\\Microsoft.WindowsDesktop.App/6.0.36'\"").WaitForExit();
                int asked = 0;
                // Each call queues an answer, counts that the form was asked, and runs the check
                // from the temporary folder. It then returns the stored states for the desktop and
                // ASP.NET runtimes.
                Func<DialogResult, RemovalStateItem[]> check = answer =>
                {
                    TestEnv.Answer<FormRemovalNet6>(f => { asked++; f.DialogResult = answer; });
                    Environment.CurrentDirectory = programFiles;
                    try
                    {
                        NetRuntimesRemoval.CheckNet6PackageForRemoval(true);
                    }
                    finally
                    {
                        // The current folder is restored in finally, so a failing check cannot
                        // leave other tests running from the temporary folder.
                        Environment.CurrentDirectory = current;
                    }
                    DotNetRemovalState saved = JsonConvert.DeserializeObject<NetRuntimesRemovalJson>(File.ReadAllText(state)).DotNetRemovalState;
                    return new[] { saved.Dsk6, saved.Asp6 };
                };

                RemovalStateItem[] items = check(DialogResult.Ignore);
                // Only the desktop runtime folder exists, so Asp6 is not marked as found. Ignore
                // leaves both states at PendingRetry.
                Assert.Equal(new[] { "True", "", "PendingRetry", "PendingRetry" }, new[] { items[0].Found, items[1].Found, items[0].Result, items[1].Result });
                Assert.Equal("CancelledByUser", check(DialogResult.Cancel)[0].Result);
                // After Cancel the form is not asked again: the Yes answer is never used, and the
                // stored result stays CancelledByUser.
                Assert.Equal("CancelledByUser", check(DialogResult.Yes)[0].Result);
                Assert.Equal(2, asked);
            });
        }
    }
}
