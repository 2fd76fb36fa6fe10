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
        private static DataTable T(string name) => TestEnv.Server.Store.Tables[name];

        private static IEnumerable<DataRow> Rows(string table, string column, object value) => TestEnv.Server.Rows(table, column, value);

        /// <summary>The sample firm's documents: card 10 with a value, its child card 11 with a journal row, an address; and a card of firm 2.</summary>
        private static void AddFirmDocs()
        {
            AddRow("ORGADR", ("CODE", 5L), ("ORG", 1L), ("ADDR", "Київ, вул. Хрещатик, 1"));
            AddRow("CARD", ("CODE", 10L), ("ORGCODE", 1L), ("DOCNAME", "Декларація"), ("MODUSER", 1L));
            AddRow("CARDVALUE", ("CARDCODE", 10L), ("FIELD", "R01G3"), ("VALUE", "1500"));
            AddRow("CARD", ("CODE", 11L), ("ORGCODE", 1L), ("DOCNAME", "Додаток"), ("IDPARENT", 10L));
            AddRow("CARDJOURNALOPER", ("CODE", 100L), ("CARDCODE", 11L), ("OPERTYPE", (short)1), ("DATAFILE", new byte[] { 1, 2, 3 }));
            AddRow("CARD", ("CODE", 20L), ("ORGCODE", 2L), ("DOCNAME", "Інша фірма"));
        }

        private static void AddRow(string table, params (string column, object value)[] values)
        {
            DataRow row = T(table).NewRow();
            foreach (var (column, value) in values)
                row[column] = value;
            T(table).Rows.Add(row);
        }

        private static BakFirms SampleFirm() => new BakFirms { new BakFirm { EDRPOU = "12345678", Dept = "", Name = "ТОВ \"Приклад\"" } };

        private static string CreateBackup(BakFirms firms, string ext = ".ZBK")
        {
            string file = Path.Combine(TestEnv.TempDir("bak"), "copy" + ext);
            new Backup.Backup().Create(ref file, firms, TestEnv.Server.GetProgressParam());
            return file;
        }

        private static void Restore(string file, RestoreMode mode)
        {
            new Backup.Backup().Restore(file, SampleFirm(), mode, null, t => { }, false, out bool zrp);
        }

        /// <summary>The firm's rows as they hang together: address, parent card with value, child card with journal row.</summary>
        private static void AssertFirmDocs(long org)
        {
            Assert.Equal("Київ, вул. Хрещатик, 1", Rows("ORGADR", "ORG", org).Single()["ADDR"]);
            DataRow parent = Rows("CARD", "ORGCODE", org).Single(r => r.IsNull("IDPARENT"));
            DataRow child = Rows("CARD", "ORGCODE", org).Single(r => !r.IsNull("IDPARENT"));
            Assert.Equal("Декларація", parent["DOCNAME"]);
            Assert.True(parent.IsNull("MODUSER"));
            Assert.Equal(parent["CODE"], child["IDPARENT"]);
            Assert.Equal("1500", Rows("CARDVALUE", "CARDCODE", parent["CODE"]).Single()["VALUE"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, Rows("CARDJOURNALOPER", "CARDCODE", child["CODE"]).Single()["DATAFILE"]);
        }

        [Fact]
        public void RoundTrip_FirmDeletedAndRestored_DocumentsBackWithLinks()
        {
            TestEnv.Run(() =>
            {
                AddFirmDocs();
                string file = CreateBackup(SampleFirm());

                foreach (DataRow r in Rows("CARD", "ORGCODE", 1L).SelectMany(c => Rows("CARDVALUE", "CARDCODE", c["CODE"]).Concat(Rows("CARDJOURNALOPER", "CARDCODE", c["CODE"])))
                    .Concat(Rows("CARD", "ORGCODE", 1L)).Concat(Rows("ORGADR", "ORG", 1L)).Concat(Rows("ORG", "CODE", 1L)).ToList())
                    r.Delete();
                Restore(file, RestoreMode.Selective);

                long org = TestEnv.Server.GetOrgCode("12345678", "");
                Assert.NotEqual(0, org);
                AssertFirmDocs(org);
                Assert.NotEqual(10L, Rows("CARD", "ORGCODE", org).Single(r => r.IsNull("IDPARENT"))["CODE"]);
                Assert.Single(Rows("CARD", "ORGCODE", 2L));
            });
        }
    }
}
