/*
 * Checks firm backup and restore against the in-memory test server. Each test runs in TestEnv.Run
 * and seeds rows into TestEnv.Server.Store through AddRow or AddFirmDocs. It then writes an
 * archive with CreateBackup into a temporary folder and edits or deletes rows before restoring and
 * reading the store back through Rows and AssertFirmDocs. Firm restores are expected to renumber
 * keys and rewrite every link to them, while a full restore puts back the original keys and
 * contents. The remaining tests cover the threaded create with its message boxes and cancel, the
 * archive header, pruning of old archives, free-space and lock checks, payroll restore, zip
 * testing and the saved config.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZvitClientInterface.Backup;
using ZvitClientInterface.Client;
using ZvitInterface;
using ZvitInterface.Backup;

namespace ZvitClientInterface.Tests
{
    public class BackupTests
    {
        /// <summary>
        /// Returns the live DataTable from the server's DataSet, so rows added or deleted through
        /// it change the same store that Create and Restore work on.
        /// </summary>
        private static DataTable T(string name) => TestEnv.Server.Store.Tables[name];

        /// <summary>
        /// Filters one table on one column value; callers pass values with the types they were
        /// stored with, such as 1L for ORGCODE, and every assertion below reads the store this way.
        /// </summary>
        private static IEnumerable<DataRow> Rows(string table, string column, object value) => TestEnv.Server.Rows(table, column, value);

        /// <summary>The sample firm's documents: two report codes; two addresses, only the second with a phone; two persons, only
        /// the second with an experience record; a government query; card 10 with a value, a report code and a tax-invoice row
        /// naming card 11, its child card 11 with a journal row and a signature (the archive's last record, uploaded in a
        /// batch); and a card of firm 2.</summary>
        private static void AddFirmDocs()
        {
            // Both report codes share IDCLASSIF 1; card 10 points at code 2, so AssertFirmDocs can
            // check the card still reaches NUM "02" and that no duplicate codes appear after a
            // restore.
            AddRow("REPCODE", ("CODE", 1L), ("IDCLASSIF", 1L), ("NUM", "01"), ("NAME", "Доходи"));
            AddRow("REPCODE", ("CODE", 2L), ("IDCLASSIF", 1L), ("NUM", "02"), ("NAME", "Витрати"));
            AddRow("ORGADR", ("CODE", 5L), ("ORG", 1L), ("ADDR", "Львів, пл. Ринок, 1"));
            // Only this second address (CODE 6) gets a phone row, so a phone found under the
            // restored address proves ORGADRTEL.ORGADR followed the address to its new key.
            AddRow("ORGADR", ("CODE", 6L), ("ORG", 1L), ("ADDR", "Одеса, вул. Дерибасівська, 2"));
            AddRow("ORGADRTEL", ("CODE", 30L), ("ORGADR", 6L), ("TELNUM", "048 700 00 00"));
            AddRow("PHYSPERSONS", ("CODE", 7L), ("IDORG", 1L), ("NAME", "Коваль"));
            AddRow("PHYSPERSONS", ("CODE", 8L), ("IDORG", 1L), ("NAME", "Бондар"));
            // PERSCODE 8 ties the experience row to the second person, not the first, so the link
            // has to follow that person's new key in the same way.
            AddRow("PHYSPERSONSEXP", ("CODE", 40L), ("PERSCODE", 8L), ("PFUEXPCODE", "ЗП"));
            AddRow("GOVQRY", ("CODE", 50L), ("IDORG", 1L), ("QRYNUM", "12/3"));
            // MODUSER is set here on purpose: the round-trip test expects it to come back empty.
            AddRow("CARD", ("CODE", 10L), ("ORGCODE", 1L), ("DOCNAME", "Декларація"), ("MODUSER", 1L), ("IDREPCODE", 2L));
            AddRow("CARDVALUE", ("CARDCODE", 10L), ("FIELD", "R01G3"), ("VALUE", "1500"));
            // NAKLCODE 11 is a link from a row of card 10 to card 11 that is separate from the
            // IDPARENT link, so a restore that renumbers cards must rewrite this column as well.
            AddRow("FJ1201501_TAB1", ("CODE", 300L), ("CARDCODE", 10L), ("NAKLCODE", 11L));
            AddRow("CARD", ("CODE", 11L), ("ORGCODE", 1L), ("DOCNAME", "Додаток"), ("IDPARENT", 10L));
            AddRow("CARDJOURNALOPER", ("CODE", 100L), ("CARDCODE", 11L), ("OPERTYPE", (short)1), ("DATAFILE", new byte[] { 1, 2, 3 }));
            AddRow("DOCSIGN", ("CODE", 200L), ("CARDCODE", 11L), ("FILENAME", "sign.p7s"));
            // ORGCODE 2 belongs to the second firm; several tests check that a restore of firm 1
            // leaves this card exactly as it was.
            AddRow("CARD", ("CODE", 20L), ("ORGCODE", 2L), ("DOCNAME", "Інша фірма"));
        }

        /// <summary>
        /// Sets only the listed columns; every other column keeps its default (DBNull unless the
        /// table defines one). A misspelt column name throws from the DataRow indexer.
        /// </summary>
        private static void AddRow(string table, params (string column, object value)[] values)
        {
            DataRow row = T(table).NewRow();
            foreach (var (column, value) in values)
                row[column] = value;
            // The row is added only after all values are set, so the table's constraints are
            // checked once, on the complete row.
            T(table).Rows.Add(row);
        }

        /// <summary>
        /// Builds a new list on each call, so a test that sets ORGCODE or adds a firm to it changes
        /// nothing for the next caller. The empty Dept matches the GetOrgCode("12345678", "")
        /// lookups.
        /// </summary>
        private static BakFirms SampleFirm() => new BakFirms { new BakFirm { EDRPOU = "12345678", Dept = "", Name = "ТОВ \"Приклад\"" } };

        /// <summary>
        /// The extension chooses the archive kind: .ZBK for the firm archives, .ZBF for the full
        /// archive in RestoreAll_FullArchive.
        /// </summary>
        private static string CreateBackup(BakFirms firms, string ext = ".ZBK")
        {
            string file = Path.Combine(TestEnv.TempDir("bak"), "copy" + ext);
            // The path goes in by ref, so the name returned is whatever Create leaves in it.
            new Backup.Backup().Create(ref file, firms, TestEnv.Server.GetProgressParam());
            return file;
        }

        private static void Restore(string file, RestoreMode mode)
        {
            // Always restores for SampleFirm's firm, passing null, a callback that ignores its
            // argument and false for the remaining inputs; the out value is discarded.
            new Backup.Backup().Restore(file, SampleFirm(), mode, null, t => { }, false, out bool zrp);
        }

        /// <summary>
        /// Reads the box's private _lblText control by reflection; if that field is renamed,
        /// GetField returns null and the GetValue call throws a NullReferenceException.
        /// </summary>
        private static string Text(MsgBox box) => ((Control)typeof(MsgBox).GetField("_lblText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box)).Text;

        private static string Damaged(string file)
        {
            // The copy sits next to the source with the same extension. Keeping only the first
            // half of the bytes (integer division, so 1001 bytes keep 500) cuts off the zip
            // central directory, which the zip format stores at the end of the file.
            string copy = Path.Combine(Path.GetDirectoryName(file), "damaged" + Path.GetExtension(file));
            byte[] data = File.ReadAllBytes(file);
            File.WriteAllBytes(copy, data.Take(data.Length / 2).ToArray());
            return copy;
        }

        /// <summary>The firm's rows as they hang together: the phone under its address, the experience under its person, the
        /// query, the parent card with value, report code and tax-invoice row, the child card with journal row and signature.</summary>
        private static void AssertFirmDocs(long org)
        {
            Assert.Equal(2, Rows("ORGADR", "ORG", org).Count());
            // The address is found by the start of its ADDR text rather than by CODE 6, because a
            // firm restore may give it a new key.
            DataRow odesa = Rows("ORGADR", "ORG", org).Single(r => ((string)r["ADDR"]).StartsWith("Одеса"));
            // The phone is looked up under the found address's current CODE, so this holds only
            // when ORGADRTEL.ORGADR was remapped together with the address.
            Assert.Equal("048 700 00 00", Rows("ORGADRTEL", "ORGADR", odesa["CODE"]).Single()["TELNUM"]);
            DataRow bondar = Rows("PHYSPERSONS", "IDORG", org).Single(r => (string)r["NAME"] == "Бондар");
            Assert.Equal("ЗП", Rows("PHYSPERSONSEXP", "PERSCODE", bondar["CODE"]).Single()["PFUEXPCODE"]);
            Assert.Equal("12/3", Rows("GOVQRY", "IDORG", org).Single()["QRYNUM"]);
            // Single throws on zero or several matches, so the firm must own exactly one card
            // without IDPARENT and one with it; an extra card, such as card 12 of the overwrite
            // test, would fail here.
            DataRow parent = Rows("CARD", "ORGCODE", org).Single(r => r.IsNull("IDPARENT"));
            DataRow child = Rows("CARD", "ORGCODE", org).Single(r => !r.IsNull("IDPARENT"));
            Assert.Equal("Декларація", parent["DOCNAME"]);
            Assert.Equal(parent["CODE"], child["IDPARENT"]);
            // Report codes are checked over the whole table, not per firm: exactly NUM 01 and 02
            // must exist, so a restore must not leave added copies.
            Assert.Equal(new[] { "01", "02" }, TestEnv.Server.Rows("REPCODE").Select(r => (string)r["NUM"]).OrderBy(n => n));
            Assert.Equal("02", Rows("REPCODE", "CODE", parent["IDREPCODE"]).Single()["NUM"]);
            // The tax-invoice row must name the child's current CODE, whatever new number the
            // restore gave it.
            Assert.Equal(child["CODE"], Rows("FJ1201501_TAB1", "CARDCODE", parent["CODE"]).Single()["NAKLCODE"]);
            Assert.Equal("1500", Rows("CARDVALUE", "CARDCODE", parent["CODE"]).Single()["VALUE"]);
            // The arrays are compared element by element, so the journal's binary DATAFILE must
            // come back byte for byte.
            Assert.Equal(new byte[] { 1, 2, 3 }, Rows("CARDJOURNALOPER", "CARDCODE", child["CODE"]).Single()["DATAFILE"]);
            Assert.Equal("sign.p7s", Rows("DOCSIGN", "CARDCODE", child["CODE"]).Single()["FILENAME"]);
        }

        [Fact]
        public void RoundTrip_FirmDeletedAndRestored_DocumentsBackWithLinks()
        {
            TestEnv.Run(() =>
            {
                AddFirmDocs();
                BakFirms both = SampleFirm();
                // The archive holds a second firm too, but Restore passes only SampleFirm, and the
                // final assertion checks that the second firm's ORG row was not duplicated.
                both.Add(new BakFirm { EDRPOU = "87654321", Dept = "" });
                string file = CreateBackup(both);

                // Deletes firm 1's card values, journal rows, signatures, cards, addresses and ORG
                // row, while the REPCODE, ORGADRTEL, PHYSPERSONS, GOVQRY and FJ1201501_TAB1 rows
                // stay. ToList collects the rows first, so deleting does not change the tables
                // while they are being walked.
                foreach (DataRow r in Rows("CARD", "ORGCODE", 1L).SelectMany(c => new[] { "CARDVALUE", "CARDJOURNALOPER", "DOCSIGN" }.SelectMany(t => Rows(t, "CARDCODE", c["CODE"])))
                    .Concat(Rows("CARD", "ORGCODE", 1L)).Concat(Rows("ORGADR", "ORG", 1L)).Concat(Rows("ORG", "CODE", 1L)).ToList())
                    r.Delete();
                Restore(file, RestoreMode.Selective);

                // The test treats 0 from GetOrgCode as no firm, so a nonzero code means the
                // restore recreated the ORG row.
                long org = TestEnv.Server.GetOrgCode("12345678", "");
                Assert.NotEqual(0, org);
                AssertFirmDocs(org);
                DataRow card = Rows("CARD", "ORGCODE", org).Single(r => r.IsNull("IDPARENT"));
                // The card is not back under CODE 10: the restore assigns new keys instead of
                // reusing the archive's.
                Assert.NotEqual(10L, card["CODE"]);
                // MODUSER was 1 in the source card but must be empty after the restore.
                Assert.True(card.IsNull("MODUSER"));
                // Firm 2's card and the second firm's ORG row are untouched, even though the
                // second firm is in the archive.
                Assert.Single(Rows("CARD", "ORGCODE", 2L));
                Assert.Single(Rows("ORG", "EDRPOU", "87654321"));
            });
        }

        [Theory]
        [InlineData(RestoreMode.Selective)]
        [InlineData(RestoreMode.Full)]
        public void Restore_OverExistingFirm_ReplacesItsRowsUnderNewKeys(RestoreMode mode)
        {
            TestEnv.Run(() =>
            {
                AddFirmDocs();
                string file = CreateBackup(SampleFirm());
                // The edit of card 10 and the new card 12 both come after the archive was written,
                // so neither should survive the restore.
                Rows("CARD", "CODE", 10L).Single()["DOCNAME"] = "Змінено";
                AddRow("CARD", ("CODE", 12L), ("ORGCODE", 1L), ("DOCNAME", "Після копії"));

                // Runs once for each RestoreMode given in the InlineData rows.
                Restore(file, mode);

                long org = TestEnv.Server.GetOrgCode("12345678", "");
                // The firm comes back under a new ORG code and nothing remains under code 1, so
                // card 12 was removed with the old firm rather than moved; had it moved,
                // AssertFirmDocs would find two cards without IDPARENT and fail.
                Assert.NotEqual(1L, org);
                Assert.Empty(Rows("CARD", "ORGCODE", 1L));
                AssertFirmDocs(org);
                Assert.Single(Rows("CARD", "ORGCODE", 2L));
            });
        }

        [Fact]
        public void RestoreAll_FullArchive_ReplacesTablesContents()
        {
            TestEnv.Run(() =>
            {
                AddFirmDocs();
                AddRow("HBDEPART", ("CODE", 4L), ("IDORG", 1L), ("NAME", "Бухгалтерія"));
                AddRow("ZRPVO", ("CODE", 3L), ("IDORG", 1L), ("NAME", "Оклад"));
                // This row links PHYSPERSONS 8 and ZRPVO 3, so the full archive carries related
                // rows of several more tables.
                AddRow("ZRPCALCVO", ("CODE", 60L), ("IDPERS", 8L), ("IDVO", 3L), ("SUMMA", 8000.0));
                // FullBackup with an empty list; CheckLoadFirms then fills the list with every
                // firm in the store, as CheckLoadFirms_FillsOnlyAnEmptyList shows.
                BakFirms all = new BakFirms { FullBackup = true };
                Backup.Backup.CheckLoadFirms(all);
                string file = CreateBackup(all, ".ZBF");
                // After the archive is written, firm 1's cards and department are deleted, SUMMA
                // goes from 8000 to 9500 and a new ORG row 9 appears; the restore must undo all
                // three.
                foreach (DataRow r in Rows("CARD", "ORGCODE", 1L).Concat(Rows("HBDEPART", "IDORG", 1L)).ToList())
                    r.Delete();
                Rows("ZRPCALCVO", "CODE", 60L).Single()["SUMMA"] = 9500.0;
                AddRow("ORG", ("CODE", 9L), ("EDRPOU", "11111111"));

                var prm = new Backup.Backup.ThRestoreParams { FileName = file };
                // For a full archive RestoreAll returns Header.TYPE_VERSION; the firm-archive test
                // gets 2 instead.
                Assert.Equal(Header.TYPE_VERSION, new Backup.Backup().RestoreAll(prm));

                Assert.Null(prm.Error);
                // ORG 9 is gone, so the tables' contents are replaced, not merged with what the
                // store held.
                Assert.Null(TestEnv.Server.Row("ORG", "EDRPOU", "11111111"));
                AssertFirmDocs(1);
                // Unlike a firm restore, the full restore puts card 10 back under its original
                // CODE.
                Assert.Equal(10L, Rows("CARD", "ORGCODE", 1L).Single(r => r.IsNull("IDPARENT"))["CODE"]);
                Assert.Equal("Бухгалтерія", Rows("HBDEPART", "IDORG", 1L).Single()["NAME"]);
                Assert.Equal(8000.0, Rows("ZRPCALCVO", "IDVO", 3L).Single()["SUMMA"]);
            });
        }

        [Fact]
        public void Restore_ArchiveOfNewerVersion_IsRefused()
        {
            TestEnv.Run(() =>
            {
                // The raw version setting is changed before the archive is written; Restore then
                // throws a plain Exception with the exact message asserted.
                TestEnv.Server.SetSetting("VersionRaw", 2000105);
                string file = CreateBackup(SampleFirm());

                Exception e = Assert.Throws<Exception>(() => Restore(file, RestoreMode.Selective));

                Assert.Equal("Резервну копію версії 20.00.105 неможливо відновити в цій версії програми.", e.Message);
                // The refused restore leaves the firm's ORG row in place, still exactly once.
                Assert.Single(Rows("ORG", "EDRPOU", "12345678"));
            });
        }

        [Fact]
        public void RestoreAll_FirmArchive_LeavesTheStoreAlone()
        {
            TestEnv.Run(() =>
            {
                AddFirmDocs();
                string file = CreateBackup(SampleFirm());
                // Card 20 is deleted after the archive was made, and it stays deleted, which shows
                // RestoreAll wrote nothing from a firm archive.
                Rows("CARD", "CODE", 20L).Single().Delete();

                // A firm archive makes RestoreAll return 2 rather than Header.TYPE_VERSION.
                Assert.Equal(2, new Backup.Backup().RestoreAll(new Backup.Backup.ThRestoreParams { FileName = file }));

                Assert.Empty(Rows("CARD", "ORGCODE", 2L));
                AssertFirmDocs(1);
            });
        }

        [Fact]
        public void CreateInThread_WritesArchiveUnderStandardName()
        {
            TestEnv.Run(() =>
            {
                // The archive folder comes from the saved BackupConfig; passing a null file lets
                // CreateInThread choose the name.
                new BackupConfig { BackupDir = TestEnv.TempDir("arc") }.Save();
                BakFirms firms = SampleFirm();
                // The firm entry carries the current firm's code, as both CreateInThread and
                // Prepare are given it in these tests.
                firms[0].ORGCODE = Globals.CurrentFirm;
                string file = null, message = null;
                int waits = TestEnv.Window.WaitShownCount;
                // Registered before the call: the next MsgBox has its text captured and is closed
                // with OK, and that text must carry the success wording.
                TestEnv.Answer<MsgBox>(f => { message = Text(f); f.DialogResult = DialogResult.OK; });

                new Backup.Backup().CreateInThread(firms, ref file, false, false);

                // The chosen file lies in the configured folder, read back through a fresh
                // BackupConfig, and its name ends in "_", the firm's EDRPOU and .ZBK.
                Assert.Equal(new BackupConfig().BackupDir, Path.GetDirectoryName(file));
                Assert.EndsWith("_12345678.ZBK", file);
                Assert.True(new FileInfo(file).Length > 0);
                // The wait screen was shown at least once during the threaded create.
                Assert.True(TestEnv.Window.WaitShownCount > waits);
                Assert.Contains("успішно", message);
            });
        }

        [Fact]
        public void CreateInThread_CancelledByUser_LeavesNoFile()
        {
            TestEnv.Run(() =>
            {
                string file = Path.Combine(TestEnv.TempDir("arc"), "cancel.ZBK");
                object store = TestEnv.Server.Store;
                // The server waits for the store, so the backup still runs when the user clicks Cancel in the window.
                Monitor.Enter(store);
                try
                {
                    // The main window's private cancel control, reached by reflection.
                    Control cancel = (Control)typeof(Host.MainWindow).GetField("_cancel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TestEnv.Window);
                    // A Forms timer ticks on the thread that pumps this window's messages, 50 ms
                    // after start, while CreateInThread is still waiting on the backup; stopping
                    // it first makes the click happen only once.
                    var click = new System.Windows.Forms.Timer { Interval = 50 };
                    // Calls the protected OnClick, which raises Click as a user's click would.
                    click.Tick += (s, e) => { click.Stop(); typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cancel, new object[] { EventArgs.Empty }); };
                    click.Start();
                    string question = null, result = null;
                    // The first box is the confirmation: its text is kept, a second timer is armed
                    // and the box is answered OK to go on with cancelling.
                    TestEnv.Answer<MsgBox>(f =>
                    {
                        question = Text(f);
                        var release = new System.Windows.Forms.Timer { Interval = 300 };
                        // Order matters here: the handler for the result box is registered before
                        // the store lock is released, since the backup can report as soon as it
                        // resumes. Monitor.Exit succeeds only on the thread that entered the lock,
                        // so this tick has to run on the test body's thread.
                        release.Tick += (s, e) =>
                        {
                            release.Stop();
                            TestEnv.Answer<MsgBox>(g => { result = Text(g); g.DialogResult = DialogResult.OK; });
                            Monitor.Exit(store);
                        };
                        release.Start();
                        f.DialogResult = DialogResult.OK;
                    });

                    new Backup.Backup().CreateInThread(SampleFirm(), ref file, false, false);

                    Assert.Contains("скасувати", question);
                    Assert.Contains("Перервано користувачем", result);
                    // A cancelled backup leaves no archive file behind.
                    Assert.False(File.Exists(file));
                }
                finally
                {
                    // Releases the lock if the release timer never ran, for example when an
                    // exception came first, so the store is not left locked for later tests;
                    // IsEntered checks only the current thread's hold.
                    if (Monitor.IsEntered(store))
                        Monitor.Exit(store);
                }
            });
        }

        [Fact]
        public void Create_Headless_HeaderListsTheFirms()
        {
            TestEnv.Run(() =>
            {
                string file = CreateBackup(SampleFirm());

                long pos = Backup.Backup.GetBakInfo(file, out Header hdr, out BakFirms firms);

                // The position returned by GetBakInfo must lie strictly inside the file: above 0
                // and below its length.
                Assert.True(pos > 0 && pos < new FileInfo(file).Length);
                Assert.True(hdr.CanRestore);
                Assert.False(firms.FullBackup);
                Assert.Equal("12345678", firms.Single().EDRPOU);
            });
        }

        [Fact]
        public void Prepare_KeepsConfiguredNumberOfTheFirmsArchivesOfSameKind()
        {
            TestEnv.Run(() =>
            {
                string dir = TestEnv.TempDir("arc");
                // StoreOnlyOfFiles 2 is the configured count, and BackupDir is the folder the
                // archives below are placed in.
                new BackupConfig { BackupDir = dir, StoreOnlyOfFiles = 2 }.Save();
                string made = CreateBackup(SampleFirm());
                string[] zbk = Enumerable.Range(1, 3).Select(i => Path.Combine(dir, i + ".ZBK")).ToArray();
                string zbf = Path.Combine(dir, "old.ZBF");
                foreach (string f in zbk.Concat(new[] { zbf }))
                {
                    File.Copy(made, f);
                    // Ages come from each file's index: 1.ZBK, 2.ZBK and 3.ZBK are 2, 3 and 4 days
                    // old, and old.ZBF, whose IndexOf is -1, is 1 day old.
                    File.SetLastWriteTime(f, DateTime.Now.AddDays(-Array.IndexOf(zbk, f) - 2));
                }

                string other = Path.Combine(dir, "other.ZBK");
                // A real archive of another firm, made 10 days old so that it is the oldest .ZBK
                // in the folder.
                File.Copy(CreateBackup(new BakFirms { new BakFirm { EDRPOU = "87654321", Dept = "" } }), other);
                File.SetLastWriteTime(other, DateTime.Now.AddDays(-10));
                BakFirms current = SampleFirm();
                current[0].ORGCODE = Globals.CurrentFirm;

                new Backup.Backup().Prepare(current, false);

                // Of the three same-firm .ZBK copies only the newest, 1.ZBK, is left, while the
                // .ZBF and the other firm's older archive both stay, so pruning goes by firm and
                // extension, not by age alone.
                Assert.Equal(new[] { true, false, false }, zbk.Select(File.Exists));
                Assert.True(File.Exists(zbf));
                Assert.True(File.Exists(other));
            });
        }

        [Fact]
        public void CheckFreeSpace_AnswersFromTheDisk()
        {
            TestEnv.Run(() =>
            {
                string file = CreateBackup(SampleFirm());

                // CheckFreeSpace gives true for the archive's folder, and CheckFreeSpaceForRestore
                // returns null for a readable archive. For a truncated one it returns the zip
                // library's error text instead of throwing.
                Assert.True(Backup.Backup.CheckFreeSpace(Path.GetDirectoryName(file), true));
                Assert.Null(Backup.Backup.CheckFreeSpaceForRestore(file));
                Assert.Equal("Cannot find central directory", Backup.Backup.CheckFreeSpaceForRestore(Damaged(file)));
            });
        }

        [Fact]
        public void CheckLoadFirms_FillsOnlyAnEmptyList()
        {
            TestEnv.Run(() =>
            {
                BakFirms empty = new BakFirms(), one = SampleFirm();

                // An empty list is filled with every firm of the store; a list that already holds
                // a firm is left with just that one.
                Backup.Backup.CheckLoadFirms(empty);
                Backup.Backup.CheckLoadFirms(one);

                Assert.Equal(new[] { "12345678", "87654321" }, empty.Select(f => f.EDRPOU));
                Assert.Single(one);
            });
        }

        [Fact]
        public void CheckConnectedOrg_ReportsFirmsHeldByOtherUsersInNetworkMode()
        {
            TestEnv.Run(() =>
            {
                // A BLOCKUSER row marking firm 12345678, with an empty Dept, as held on another
                // computer.
                AddRow("BLOCKUSER", ("BLOCKUSERID", Guid.NewGuid()), ("USERNAME", "buh"), ("COMPUTER", "PC2"), ("EDRPOU", "12345678"), ("DEPT", ""));
                // Without a remote_server entry the lock row is ignored: the check passes and
                // returns an empty list.
                Assert.True(Backup.Backup.CheckConnectedOrg(SampleFirm(), out string list));
                Assert.Equal("", list);

                ((IDictionary<string, object>)DMF.Config.DMFEnvironment.CurrEnvironment)["remote_server"] = "appserver";

                // Once remote_server is set in the environment, the held firm fails the check and
                // the list names its EDRPOU, computer and user. Another EDRPOU, or the same EDRPOU
                // with Dept "01", still passes, so the match uses both values.
                Assert.False(Backup.Backup.CheckConnectedOrg(SampleFirm(), out list));
                Assert.Equal("ЄДРПОУ:'12345678' Комп’ютер:'PC2' Користувач:'buh'", list);
                Assert.True(Backup.Backup.CheckConnectedOrg(new BakFirms { new BakFirm { EDRPOU = "87654321", Dept = "" } }, out list));
                Assert.True(Backup.Backup.CheckConnectedOrg(new BakFirms { new BakFirm { EDRPOU = "12345678", Dept = "01" } }, out list));
            });
        }

        [Fact]
        public void PayBackup_RestoresPayrollOfExistingFirm()
        {
            TestEnv.Run(() =>
            {
                AddRow("PHYSPERSONS", ("CODE", 7L), ("IDORG", 1L), ("NAME", "Петренко"));
                AddRow("ZRPVO", ("CODE", 3L), ("IDORG", 1L), ("NAME", "Оклад"));
                // The ZRPBOARD row is filled by hand because it has one column per day, D01 to
                // D31, each set here to ZRPVO code 3.
                DataRow board = T("ZRPBOARD").NewRow();
                board["CODE"] = 60L;
                board["IDPERS"] = 7L;
                // A month of 30 days: D31 stays empty.
                for (int d = 1; d <= 30; d++)
                    board[$"D{d:D2}"] = 3L;
                T("ZRPBOARD").Rows.Add(board);
                AddRow("ZRPCALCVO", ("CODE", 50L), ("IDPERS", 7L), ("IDVO", 3L), ("SUMMA", 8000.0));
                string file = CreateBackup(SampleFirm());
                // Empties the four tables so that the restore alone puts their rows back.
                foreach (string t in new[] { "ZRPCALCVO", "ZRPBOARD", "ZRPVO", "PHYSPERSONS" })
                    T(t).Rows.Clear();
                // Firm 2 now owns ZRPVO code 3, the code the archived item had, so the restore has
                // to give firm 1's item a new code.
                AddRow("ZRPVO", ("CODE", 3L), ("IDORG", 2L), ("NAME", "Інша фірма"));

                new PayBackup().Restore(file, null, t => { }, SampleFirm());

                DataRow pers = Rows("PHYSPERSONS", "IDORG", 1L).Single();
                DataRow vo = Rows("ZRPVO", "IDORG", 1L).Single();
                // The restored item got a new code, and both the day column D15 and the
                // calculation row's IDVO refer to it, so codes stored in day columns are remapped
                // too.
                Assert.NotEqual(3L, vo["CODE"]);
                Assert.Equal(vo["CODE"], Rows("ZRPBOARD", "IDPERS", pers["CODE"]).Single()["D15"]);
                Assert.Equal(8000.0, Rows("ZRPCALCVO", "IDVO", vo["CODE"]).Single()["SUMMA"]);
            });
        }

        [Fact]
        public void TestZipArchive_GoodAndDamagedArchive()
        {
            // Needs no server, so it runs outside TestEnv.Run.
            string dir = TestEnv.TempDir("zip");
            string good = Path.Combine(dir, "good.zip");
            // A two-entry zip of 1000 and 234 zero bytes, written with SharpZipLib.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(good)))
            {
                zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("a.txt"));
                zip.Write(new byte[1000], 0, 1000);
                zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("b.txt"));
                zip.Write(new byte[234], 0, 234);
            }
            TestZipArchive ok = new TestZipArchive(good), bad = new TestZipArchive(Damaged(good));

            Assert.True(ok.TestArchive());
            // GetUnpackSize matches the total of the entries' uncompressed sizes, 1000 + 234 =
            // 1234; the truncated copy gives -1 and leaves its errors in TestResList.
            Assert.Equal(1234, ok.GetUnpackSize());
            Assert.False(bad.TestArchive());
            Assert.Equal(-1, bad.GetUnpackSize());
            Assert.NotEmpty(bad.TestResList);
        }

        [Fact]
        public void BackupConfig_ChangedSettingsSavedAndReadAgain()
        {
            TestEnv.Run(() =>
            {
                string dir = TestEnv.TempDir("arc");
                BackupConfig cfg = new BackupConfig { BackupDir = dir, CountStore = 4, ShowOnExit = false, CreateOnFirmExitExtend = CreateOnExitEx.DoNotCreate };
                cfg.Save();

                // A fresh BackupConfig must come back with all four saved values.
                BackupConfig read = new BackupConfig();
                string file = File.ReadAllText(Path.Combine(Globals.GetSettingsLocalPath(), "BackupConfig.config"));

                // The (byte)4 makes the expected tuple's element type match CountStore's, which
                // the tuple comparison needs.
                Assert.Equal((dir, (byte)4, false, CreateOnExitEx.DoNotCreate), (read.BackupDir, read.CountStore, read.ShowOnExit, read.CreateOnFirmExitExtend));
                // In the saved file the key is written in lower case, as countstore.
                Assert.Contains("key=\"countstore\" value=\"4\"", file);
            });
        }
    }
}
