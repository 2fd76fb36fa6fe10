/*
 * Tests the carrier (token) selection dialogs and the loading of authority certificates, all
 * inside TestEnv.Run against the in-memory server store. Carriers fills UniCryptWrapper's static
 * token and key lists and the CERTIF and CERTREQ tables, so each dialog test calls it before
 * building a form. Modal dialogs are driven by registering a TestEnv.Answer callback before
 * ShowDialog; the callback acts while the dialog's loop runs. Private controls are reached by name
 * through Field, so these tests depend on the forms' field names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZvitClientInterface;
using ZvitClientInterface.Client;
using ZvitInterface.UniCrypt;

namespace ZvitClientInterface.Tests
{
    public class TokensTests
    {
        /// <summary>
        /// Reads a private instance field by reflection; GetField returns null for an unknown name,
        /// so a renamed control makes GetValue throw a NullReferenceException rather than fail an
        /// assertion.
        /// </summary>
        private static T Field<T>(object obj, string name) =>
            (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);

        /// <summary>
        /// Builds a row from column/value pairs and appends it to the store table; columns not
        /// given keep their defaults, and an unknown column name throws from the DataRow indexer.
        /// </summary>
        private static DataRow Add(string table, params (string column, object value)[] values)
        {
            DataRow row = TestEnv.Server.Store.Tables[table].NewRow();
            foreach (var (column, value) in values)
                row[column] = value;
            TestEnv.Server.Store.Tables[table].Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Certificate files are read from the Data folder beside the test assembly; a missing file
        /// throws FileNotFoundException.
        /// </summary>
        private static byte[] Cert(string name) => File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));

        /// <summary>
        /// A USB carrier with three keys (one in the firm's registry under its id with trailing zeros,
        /// one with only a certificate request of another firm, one unknown) and a stationary carrier
        /// with a locked PIN.
        /// </summary>
        private static void Carriers()
        {
            // Both lists are static, so they are cleared to keep carriers and keys from an earlier
            // test out of this one.
            UniCryptWrapper.Tokens.Clear();
            UniCryptWrapper.Keys.Clear();
            var usb = new UADonglesTokenInfo { ProviderName = "p11", SlotId = 1, TokenManufacturerID = "Автор", TokenLabel = "SecureToken", TokenSerialNumber = "T1" };
            UniCryptWrapper.Tokens.Add(usb);
            // The stationary flag is what SelectNamedKeysAndExcludeStationary drops, and the
            // locked PIN flag shows up as the bracketed prefix in this carrier's grid text.
            UniCryptWrapper.Tokens.Add(new UADonglesTokenInfo { ProviderName = "p11", SlotId = 2, TokenLabel = "Диск", TokenSerialNumber = "D2",
                IsStationary = true, NamedKeys = true, TokenFlags = _CKFT.CKF_USER_PIN_LOCKED });
            // Keys are looked up by UADongleId.FromInfo of the carrier, so the dialogs must derive
            // the same id from the token; BB02 matches only the CERTREQ row and CC03 matches
            // nothing, so it is listed by its bare id.
            UniCryptWrapper.Keys[UADongleId.FromInfo(usb)] = new[] { "AA0100", "BB02", "CC03" }.Select(k => new UADonglesKeyInfo { keyId = k }).ToArray();
            // FORSIGN 1 is what yields the 'Ключ підпису' suffix, and this EDRPOU is the one the
            // key tree treats as the current firm.
            Add("CERTIF", ("CODE", 1L), ("SERIAL", "AA01"), ("EDRPOU", "12345678"), ("DRFO", "1234567890"), ("ISNAME", "Петренко Петро"),
                ("SIGNLEVEL", 0), ("FORSIGN", 1), ("FORCRYPT", 0));
            // REQTYPE 3 appears as the role in parentheses in the grid text; the other firm's
            // ORGEDRPOU puts this key under the other-organisations node.
            Add("CERTREQ", ("SERIAL", "BB02"), ("NAME", "Іваненко Іван"), ("ORGEDRPOU", "87654321"), ("REQTYPE", (short)3));
        }

        [Fact]
        public void SelectToken_ListsCarriersWithOwners_GivesChosen_ExcludesStationary()
        {
            TestEnv.Run(() =>
            {
                Carriers();
                using (var f = new FormSelectToken(FormSelectToken.Mode.SelectNamedKeys))
                {
                    var grid = Field<UltraGrid>(f, "lwTokens");
                    // The Text cell of a carrier row holds several lines: the carrier line, a
                    // caption, then one indented line per key, each without a certificate marked
                    // with the bracketed suffix.
                    Assert.Equal(string.Join(Environment.NewLine, "Автор SecureToken T1", "Захищений носій з секретними ключами:",
                        "     Петренко Петро (Директор) Ключ підпису", "     Іваненко Іван (Бухгалтер) (відсутній сертифікат)",
                        "     Секретний ключ CC03 (відсутній сертифікат)"), grid.Rows[0].Cells["Text"].Value);
                    Assert.Equal("Диск D2" + Environment.NewLine + "[PIN-код користувача заблоковано] Захищений носій з іменованими ключами",
                        grid.Rows[1].Cells["Text"].Value);
                    // ShowDialog blocks, so the interaction is registered in advance and runs once
                    // the form is up.
                    TestEnv.Answer<FormSelectToken>(d =>
                    {
                        // Each carrier's row is as tall as its lines; a click in the second row chooses it.
                        var rows = TestEnv.Drawn(grid).OfType<RowUIElement>().Select(e => e.Rect).ToList();
                        // The first carrier has five lines of text, so its row must be at least
                        // five font heights tall, and the second row must start below it.
                        Assert.True(rows[0].Height >= 5 * grid.Font.Height && rows[1].Top >= rows[0].Bottom, rows[0] + " " + rows[1]);
                        // OnMouseDown is invoked by reflection at a point 20 pixels in and 3 above
                        // the second row's bottom, so the hit falls inside that row rather than on
                        // its border.
                        typeof(UltraGrid).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, rows[1].X + 20, rows[1].Bottom - 3, 0) });
                        TestEnv.ClickCentre(Field<Button>(d, "btnOk"));
                    });
                    Assert.Equal(DialogResult.OK, f.ShowDialog());
                    // Selected is nullable; its serial D2 confirms the click on the second row
                    // chose the stationary carrier.
                    Assert.Equal("D2", f.Selected.Value.TokenSerialNumber);
                }
                // Only T1 remains when stationary carriers are excluded; with a single row it is
                // already the selection without the dialog being shown.
                using (var f = new FormSelectToken(FormSelectToken.Mode.SelectNamedKeysAndExcludeStationary))
                {
                    Assert.Equal(1, Field<UltraGrid>(f, "lwTokens").Rows.Count);
                    Assert.Equal("T1", f.Selected.Value.TokenSerialNumber);
                }
            });
        }

        [Fact]
        public void ShowTokens_ViewKeysOpensKeyListReadOnly()
        {
            TestEnv.Run(() =>
            {
                Carriers();
                // The token list holds a struct (Selected is a Nullable of it), so the changed
                // copy must be written back for the flag to reach the form.
                var named = UniCryptWrapper.Tokens[0];
                named.NamedKeys = true;
                UniCryptWrapper.Tokens[0] = named;
                List<string> roots = null;
                // Registered before the outer dialog opens, this answers the key list that the
                // showKeys tool opens from inside it; the root texts are captured here and
                // asserted after both dialogs close.
                TestEnv.Answer<FormSelectTokenKey>(k =>
                {
                    var tree = Field<UltraTree>(k, "twKeys");
                    // The tree gets its nodes only after the form starts showing, so messages are
                    // pumped until they appear.
                    TestEnv.PumpUntil(() => tree.Nodes.Count > 0);
                    roots = tree.Nodes.Select(n => n.Text + ":" + n.Nodes.Count).ToList();
                    var ok = Field<Button>(k, "btnOk");
                    // Read-only view: OK is enabled and captioned as a close button, and Cancel is
                    // hidden.
                    Assert.True(ok.Enabled && ok.Text == "Закрити" && !Field<Button>(k, "btnCancel").Visible);
                    ok.PerformClick();
                });
                using (var f = new FormSelectToken(FormSelectToken.Mode.ShowNamedKeys))
                {
                    TestEnv.Answer<FormSelectToken>(d =>
                    {
                        var tb = Field<UltraToolbarsManager>(d, "tbManager");
                        Assert.True(tb.Tools["showKeys"].SharedProps.Enabled);
                        // OnToolClick is invoked by reflection because the tool has no public
                        // click method; it opens FormSelectTokenKey modally, answered by the
                        // callback above.
                        typeof(UltraToolbarsManager).GetMethod("OnToolClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tb, new object[] { tb.Tools["showKeys"] });
                        Field<Button>(d, "btnOk").PerformClick();
                    });
                    f.ShowDialog();
                }
                // In the view mode the two keys without a current-firm certificate share one root
                // whose caption carries their count, unlike the three roots of the selection mode.
                Assert.Equal(new[] { "Поточна організація:1", "Інші ключі (2):2" }, roots);
            });
        }

        [Fact]
        public void SelectTokenKey_OkOnlyUnderCurrentFirm_GivesChosenKeys()
        {
            TestEnv.Run(() =>
            {
                Carriers();
                // The caller's carrier info is stale (no slot): the form finds the carrier again by serial and provider.
                using (var k = new FormSelectTokenKey(new UADonglesTokenInfo { ProviderName = "p11", TokenSerialNumber = "T1" }, true))
                {
                    TestEnv.Answer<FormSelectTokenKey>(d =>
                    {
                        var tree = Field<UltraTree>(d, "twKeys");
                        var ok = Field<Button>(d, "btnOk");
                        TestEnv.PumpUntil(() => tree.Nodes.Count > 0);
                        // In selection mode the roots separate the current firm, other firms and
                        // keys with no registry data.
                        Assert.Equal(new[] { "Поточна організація", "Інші організації", "Невідомі ключі" }, tree.Nodes.Select(n => n.Text));
                        Assert.Equal("Заявка: 87654321 Іваненко Іван (-) ", tree.Nodes.ElementAt(1).Nodes.Single().Text);
                        // OK starts enabled, turns off while the other firm's request key is
                        // active, and turns on again for the current firm's key.
                        Assert.True(ok.Enabled);
                        tree.ActiveNode = tree.Nodes.ElementAt(1).Nodes.Single();
                        Assert.False(ok.Enabled);
                        // Clearing the selection drops the other-firm node, so only the
                        // current-firm key counts when OK is recomputed.
                        tree.SelectedNodes.Clear();
                        tree.ActiveNode = tree.Nodes.First().Nodes.Single();
                        Assert.True(ok.Enabled);
                        ok.PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, k.ShowDialog());
                    var key = k.GetSelectedKeys().Single();
                    // The chosen key keeps its raw id with trailing zeros, and its title starts
                    // with the DRFO of the matching certificate row.
                    Assert.Equal(("AA0100", "1234567890 Петренко Петро (Директор) Ключ підпису"), (key.KeyId, key.Title));
                }
            });
        }

        [Fact]
        public void LoadGovCertIfNeeded_UpdatesOwnRowAndAddsNew_ReportsLoaded()
        {
            TestEnv.Run(() =>
            {
                // The one registry row of the authority 11111111, to be replaced by its certificate starting later.
                Add("CERTIF", ("CODE", 7L), ("SERIAL", "OLD"), ("EDRPOU", "11111111"), ("DRFO", "11111111"), ("ISGOV", 1));
                // The two queued certificates carry different ISUPDATE flags; both are processed
                // in one call.
                Add("GOVCERT", ("TYPE", "DPS"), ("ISUPDATE", (short)0), ("DATA", Convert.ToBase64String(Cert("gov-future.cer"))));
                Add("GOVCERT", ("TYPE", "DPS-CRYPT"), ("ISUPDATE", (short)1), ("DATA", Convert.ToBase64String(Cert("gov-crypt.cer"))));
                GovCertLoadHelper.LoadGovCertIfNeeded();
                // Loaded certificates are removed from the GOVCERT queue.
                Assert.Empty(TestEnv.Server.Rows("GOVCERT"));
                var updated = TestEnv.Server.Row("CERTIF", "CODE", 7L);
                // The future certificate replaced the old serial of row 7 and set signing use with
                // SIGNLEVEL 2; DTFROM is compared in UTC so the local zone does not change the
                // result.
                Assert.Equal(("54FB91AA85B24475218C0F9F022FC0A24286ABDC", 1, 0, 2, new DateTime(2040, 1, 1)),
                    ((string)updated["SERIAL"], (int)updated["FORSIGN"], (int)updated["FORCRYPT"], (int)updated["SIGNLEVEL"], ((DateTime)updated["DTFROM"]).ToUniversalTime()));
                // The encryption certificate had no row of its EDRPOU, so a new authority row is
                // created with a generated name and FORCRYPT 1.
                var added = TestEnv.Server.Row("CERTIF", "EDRPOU", "22222222");
                Assert.Equal(("AD30191C5F5DB1FECAC01DEEC9999D0D2D7E3E17", "22222222", 1, 0, 1, "Податковий орган 2"),
                    ((string)added["SERIAL"], (string)added["DRFO"], (int)added["ISGOV"], (int)added["FORSIGN"], (int)added["FORCRYPT"], (string)added["ISNAME"]));
            });
        }

        [Fact]
        public void LoadCert_NewCertsOnlyReplaceTheOneRowAndOnlyBeforeTheyEnd()
        {
            TestEnv.Run(() =>
            {
                // Both rows share the serial OLD; after the load only the row that a certificate
                // matches by EDRPOU may change.
                Add("CERTIF", ("CODE", 7L), ("SERIAL", "OLD"), ("EDRPOU", "22222222"), ("DRFO", "22222222"));
                Add("CERTIF", ("CODE", 8L), ("SERIAL", "OLD"), ("EDRPOU", "33333333"), ("DRFO", "33333333"));
                // Valid until 2035: loaded over its one row; ended in 2020: not loaded; no row of 11111111 to replace; not a certificate.
                var certs = new Dictionary<string, byte[]> { { "a", Cert("gov-crypt.cer") }, { "d", Cert("gov-expired.cer") }, { "b", Cert("gov-future.cer") }, { "c", new byte[] { 1, 2, 3 } } };
                // LoadCert returns the keys of the certificates it loaded; unlike
                // LoadGovCertIfNeeded it adds no row for an authority that has none.
                Assert.Equal(new[] { "a" }, GovCertLoadHelper.LoadCert(certs, true, true));
                // Row 7 took the new serial while row 8, with no certificate for its EDRPOU, kept
                // OLD.
                Assert.Equal(new object[] { "AD30191C5F5DB1FECAC01DEEC9999D0D2D7E3E17", "OLD" }, TestEnv.Server.Rows("CERTIF").Select(r => r["SERIAL"]));
            });
        }
    }
}
