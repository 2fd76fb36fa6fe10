using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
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
        private static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        [Fact]
        public void MailSettingsAreFoundByTheAddressDomain()
        {
            WKServerInfo info = WKMailServers.GetInfo("Buh@UKR.net");
            Assert.Equal("smtp.ukr.net", info.SMTPServer);
            Assert.Equal(465, info.SMTPPort);
            Assert.True(info.FullLogin);
            Assert.Null(WKMailServers.GetInfo("buh@unknown.example"));
        }

        [Fact]
        public void CopiesOfARoleUserAndGroupGetTheSourcesLinks()
        {
            TestEnv.Run(() =>
            {
                DataSet s = TestEnv.Server.Store;
                s.Tables["RoleCust"].Rows.Add(10, "Звіти");
                s.Tables["Workgroups"].Rows.Add(20, "Бухгалтерія");
                s.Tables["USERROLE"].Rows.Add(1, 10);
                s.Tables["USERROLE"].Rows.Add(2, 10);
                s.Tables["USERGROUP"].Rows.Add(2, 20);
                s.Tables["GROUPROLE"].Rows.Add(20, 10);
                var copies = new Func<bool>[] { new RoleSettings(10, 11).Save, new UserSettings(2, 3).Save, new GroupSettings(20, 21, CopyGroupChange.AllChange).Save };
                Assert.All(copies, save => Assert.True(save()));

                IManageRolesData roles = ObjHelper.GetManageRolesData;
                IManageUsersData users = ObjHelper.GetManageUsersData;
                Assert.Equal(new long[] { 1, 2 }, roles.GetUsersByRoleId(11).Select(r => r.rcd));
                Assert.Equal(new long[] { 20 }, users.GetWorkGroupsByRoleId(11).Select(r => r.code));
                Assert.Equal(new long[] { 20 }, users.GetWorkGroups(3).Select(r => r.code));
                Assert.Equal(new long[] { 10 }, users.GetRoleCustByUserId(3).Select(r => r.code));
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
                s.Tables["USERGROUP"].Rows.Add(1, 20);
                s.Tables["GROUPROLE"].Rows.Add(20, 10);
                s.Tables["ROLEFORM"].Rows.Add(10, 1, 500);
                s.Tables["FORMACCESS"].Rows.Add(1, 1, 700);
                Assert.True(BlankAccess.IsBlankAccess(500, true));
                string shown = null;
                TestEnv.Answer<MsgBox>(f => { shown = ((Control)Field(f, "_lblText")).Text; f.DialogResult = DialogResult.OK; });
                Assert.False(BlankAccess.IsBlankAccess(501, true));
                Assert.Equal(BlankAccess.BodyMsgText, shown);

                Assert.True(BlankAccess.CheckBlankAccess(701, true));
                TestEnv.Server.Row("User", "CODE", 1)["ISADMIN"] = (short)0;
                Assert.True(BlankAccess.CheckBlankAccess(700, true));
                Assert.False(BlankAccess.CheckBlankAccess(701, false));
            });
        }

        [Fact]
        public void DbfTablesAreReadAndCreatedThroughTheFoxProProvider()
        {
            ZOleDbConnection.Providers["VFPOLEDB.1"] = () => new FoxPro.VfpConnection();
            string dir = TestEnv.TempDir("dbf");
            // A FoxBASE+ table NAME C(10), SUM N(8,2) of two records, the second one deleted.
            var b = new List<byte> { 0x03, 125, 1, 1 };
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
            b.AddRange(Encoding.GetEncoding(1251).GetBytes(" Іваненко    125.50*Петренко     -3.00"));
            b.Add(0x1A);
            File.WriteAllBytes(Path.Combine(dir, "PAY.DBF"), b.ToArray());

            DataTable pay = DBFHelper.GetDBFTable(Path.Combine(dir, "PAY.DBF"));
            DataRow row = Assert.Single(pay.Rows.Cast<DataRow>());
            Assert.Equal("Іваненко", row["NAME"]);
            Assert.Equal(125.50m, row["SUM"]);

            var report = new DataTable();
            report.Columns.Add("NAME", typeof(string));
            report.Columns.Add("AMOUNTTOTAL", typeof(double));
            report.Columns.Add("DOCDATE", typeof(DateTime));
            report.Rows.Add("Рядок", -1234.5, DateTime.Today);
            Assert.True(DBFHelper.CreateDBF(report, dir, "ZVITREPORT"));
            Assert.Equal(new[] { "PAY.DBF", "ZVITREPO.DBF" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            DataTable created = DBFHelper.GetDBFTable(Path.Combine(dir, "ZVITREPO.DBF"));
            Assert.Equal(new[] { "NAME:String", "AMOUNTTOTA:Decimal", "DOCDATE:DateTime" }, created.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + c.DataType.Name));
            Assert.Empty(created.Rows);
        }

        [Fact]
        public void NewPatchesAreShownAndTheDayStatisticsSent()
        {
            TestEnv.Run(() =>
            {
                TestEnv.Server.Store.Tables["PATCH"].Rows.Add("ZVIT_PATCH_001", 0, 0);
                Globals.Ctx = new ZvitShared.Helpers.Ctx(1, "admin", 1);
                UserConfig.GetConfig("OSDay").Remove(Globals.CurrentFirmEDRPOU);
                TestEnv.Window.Calls.Clear();
                TestEnv.Answer<FormNewPatchesList>(f => ((Button)Field(f, "ultraBtYes")).PerformClick());
                UpdaterTimer.InitCheckRuntimeTimer();
                bool done = TestEnv.PumpUntil(() => TestEnv.Window.Calls.Contains("RefreshView"), 20000);
                UpdaterTimer.StopCheckForNewPatches();
                Assert.True(done, string.Join(",", TestEnv.Window.Calls) + " stat=" + TestEnv.Server.Rows("OSDAYSTAT").Count() + " open=" + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.Name + f.Visible)));
                Assert.Equal(new[] { "InitUpdatePatchForm", "RaiseLoadPatches", "RefreshView" }, TestEnv.Window.Calls);
                Assert.NotNull(TestEnv.Window.GetButtonToolByName("update_patch").SharedProps.AppearancesSmall.Appearance.Image);
                Assert.Equal("12345678", Assert.Single(TestEnv.Server.Rows("OSDAYSTAT"))["EDRPOU"]);
            });
        }

        [Fact]
        public void Net6RemovalIsAskedAndTheAnswerStored()
        {
            TestEnv.Run(() =>
            {
                string state = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "removal_state.json");
                Directory.CreateDirectory(Path.GetDirectoryName(state));
                File.Delete(state);
                // Under Mono the Program Files folder is "", so the runtimes are looked for under the current folder,
                // by InstallHelper as dotnet/shared/..., by NetRuntimesRemoval under one folder named dotnet\shared\....
                string programFiles = TestEnv.TempDir("pf"), current = Environment.CurrentDirectory;
                Directory.CreateDirectory(Path.Combine(programFiles, "dotnet", "shared", "Microsoft.WindowsDesktop.App", "6.0.36"));
                string desktop = Directory.CreateDirectory(Path.Combine(programFiles, @"dotnet\shared\Microsoft.WindowsDesktop.App", "6.0.36")).FullName;
                Directory.SetLastWriteTime(desktop, new DateTime(2025, 11, 1));
                TestEnv.Answer<FormRemovalNet6>(f => f.DialogResult = DialogResult.Ignore);
                Environment.CurrentDirectory = programFiles;
                try
                {
                    NetRuntimesRemoval.CheckNet6PackageForRemoval(true);
                }
                finally
                {
                    Environment.CurrentDirectory = current;
                }
                DotNetRemovalState saved = JsonConvert.DeserializeObject<NetRuntimesRemovalJson>(File.ReadAllText(state)).DotNetRemovalState;
                Assert.Equal(new[] { "True", "PendingRetry" }, new[] { saved.Dsk6.Found, saved.Dsk6.Result });
                Assert.Equal(new[] { "", "PendingRetry" }, new[] { saved.Asp6.Found, saved.Asp6.Result });
            });
        }
    }
}
