/*
 * Drives the client's document operations end to end against the test server. It covers gathering
 * a packet for signing, taking a signed file from a card's journal, XML export, the packet choice
 * dialog, budget exports to DBF, the estimate changes list, export to the ERP library and the tab
 * filter dispatcher. Each test runs inside TestEnv.Run and seeds FORM, CARD and related rows into
 * the server's store through Add. It then queues answers for the modal forms the code will open,
 * before making the call that opens them. Private controls are reached by reflection through Field
 * and Click, and the static _inZvit flag is put back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Xunit;
using ZvitClientInterface.Client;
using ZvitClientInterface.Interop1C;
using ZvitClientInterface.KzForm;
using ZvitInterface;
using ZvitShared.Clients;

namespace ZvitClientInterface.Tests
{
    public class DocsTests
    {
        /// <summary>
        /// Covers static and instance members of any visibility, so Field can reach a form's
        /// private controls and InZvit can reach a private static field.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Looks the field up on the object's runtime type only; with these flags reflection does
        /// not return private fields declared on a base class, so the name must belong to the
        /// form's own class.
        /// </summary>
        private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);
        /// <summary>
        /// Control itself has no PerformClick, so the method is found on the field's actual button
        /// type and invoked there, which raises the same Click event a user's press would.
        /// </summary>
        private static void Click(Form f, string button) => Field<Control>(f, button).GetType().GetMethod("PerformClick").Invoke(Field<Control>(f, button), null);
        /// <summary>
        /// Reads the message box's label, the text each test compares with the message it expects.
        /// </summary>
        private static string Text(MsgBox f) => Field<Control>(f, "_lblText").Text;
        /// <summary>
        /// The first day of March in the current year; every seeded card's PERDATE and every period
        /// argument is built from it, so the data always lies in the running year.
        /// </summary>
        private static readonly DateTime Q1 = new DateTime(DateTime.Today.Year, 3, 1);

        private static void Add(string table, object values)
        {
            // Each property name of the anonymous object is used as a column name, so a misspelt
            // name fails in the DataRow indexer; columns that are not named keep their defaults.
            DataRow row = TestEnv.Server.Store.Tables[table].NewRow();
            foreach (PropertyInfo p in values.GetType().GetProperties())
                row[p.Name] = p.GetValue(values);
            // The row joins the table only after every value is set, so the table never holds a
            // half-filled row.
            row.Table.Rows.Add(row);
        }

        /// <summary>A VAT return (card 10) with its appendix (card 11, one empty field), first quarter, firm 1.</summary>
        private static void Packet()
        {
            // Form 100 is the return and form 101 its appendix; the appendix card points to card
            // 10 through IDPARENT, which is how the signing code reaches the whole packet from
            // card 11.
            Add("FORM", new { CODE = 100, CHARCODE = "J0200125", NAME = "Декларація з ПДВ" });
            Add("FORM", new { CODE = 101, CHARCODE = "J0215308", NAME = "Додаток 5" });
            Add("CARD", new { CODE = 10, FORM = 100, ORGCODE = 1, PERDATE = Q1, PERTYPE = 10, NOTES = "2650" });
            Add("CARD", new { CODE = 11, FORM = 101, ORGCODE = 1, PERDATE = Q1, PERTYPE = 10, IDPARENT = 10 });
            Add("CARDVALUE", new { CARDCODE = 10, FIELD = "R0100G3", VALUE = "1500" });
            // The empty value is what produces the "не заповнено T1RXXXXG2" validation error that
            // the first test expects.
            Add("CARDVALUE", new { CARDCODE = 11, FIELD = "T1RXXXXG2", VALUE = "" });
        }

        /// <summary>
        /// Sets the private static _inZvit of Globals; passing null puts it back to unset.
        /// </summary>
        private static void InZvit(bool? value) => typeof(Globals).GetField("_inZvit", Any).SetValue(null, value);

        [Fact]
        public void APacketsDocumentsGoToTheSigningRegistryWithTheirXml()
        {
            TestEnv.Run(() =>
            {
                Packet();
                string listed = null, errors = null;
                // The first message box lists the packet's documents; answering OK lets the
                // preparation go on.
                TestEnv.Answer<MsgBox>(f => { listed = Text(f); f.DialogResult = DialogResult.OK; });
                // Answering No on the validation error list still lets the run continue, as the
                // two prepared documents below show, while FullText keeps the error text for the
                // check.
                TestEnv.Answer<FormXMLValidationErrors>(f => { errors = f.FullText; f.DialogResult = DialogResult.No; });
                // The flag is set only around the calls in the try, and the finally clears it even
                // when an assertion fails, so other tests never see it.
                InZvit(true);
                try
                {
                    // Starting from the appendix card 11 still yields both documents, with the
                    // parent return 10 first.
                    var res = DocOperations.PrepareForSignData(11, SubSystems.Regform);
                    // Each listed line is a tab, then the form's character code padded to a fixed
                    // width, then the form name.
                    Assert.Contains("\tJ0215308    Додаток 5", listed);
                    // The error starts with the file name, built as the character code, an
                    // underscore and the card code.
                    Assert.Equal("J0215308_11.xml: не заповнено T1RXXXXG2", errors);
                    Assert.Equal(new long[] { 10, 11 }, res.Select(r => r.CARDCODE));
                    // The XML body is in code page 1251, so it is decoded with that encoding
                    // before the field value is searched for.
                    Assert.Contains("<R0100G3>1500</R0100G3>", Encoding.GetEncoding(1251).GetString(res[0].SIGNFILE));
                    // One DOCSIGN row is stored for each prepared document.
                    Assert.Equal(2, TestEnv.Server.Rows("DOCSIGN").Count());

                    bool asked = false;
                    TestEnv.Answer<MsgBox>(f => { asked = true; f.DialogResult = DialogResult.Cancel; });
                    // With a read-only document nothing is asked and null comes back.
                    Assert.Null(DocOperations.SetDocToSignReestr(10, DocState.ReadOnly, SubSystems.Regform));
                    Assert.False(asked);
                    // An editable document makes the code ask first; the queued answer cancels, so
                    // null comes back again, this time after the question.
                    Assert.Null(DocOperations.SetDocToSignReestr(10, DocState.SingleEdit, SubSystems.Regform));
                    Assert.True(asked);
                    // This overload takes an already built file and keeps its bytes unchanged as
                    // the sign file.
                    var signed = DocOperations.PrepareForSignData(11, new ZDocExpItem { FileName = "a.xml", FileBody = new byte[] { 1 } });
                    Assert.Equal(new byte[] { 1 }, signed.SIGNFILE);
                }
                finally
                {
                    InZvit(null);
                }
            });
        }

        [Fact]
        public void AnAdjustmentSentToItsRecipientIsSignedFromItsJournal()
        {
            TestEnv.Run(() =>
            {
                // The journal entry's data block is an OP element whose FILENAME attribute names
                // the signed file.
                byte[] block = Encoding.UTF8.GetBytes("<OP FILENAME=\"J1201213_signed.xml\" />");
                Add("FORM", new { CODE = 400, CHARCODE = "J1201213", NAME = "Додаток 2 до податкової накладної" });
                Add("CARD", new { CODE = 40, FORM = 400, ORGCODE = 1, PERDATE = Q1, PERTYPE = 0, ROUTE = 1 });
                Add("CARDJOURNALOPER", new { CODE = 5, CARDCODE = 40, OPERTYPE = 14, DATAFILE = block });
                // Both parts of the result come from the journal entry: FILENAME from the OP
                // attribute, and SIGNFILE as the stored block byte for byte.
                var res = DocOperations.PrepareForSignData(40, SubSystems.Regform);
                Assert.Equal("J1201213_signed.xml", res[0]["FILENAME"]);
                Assert.Equal(block, res[0].SIGNFILE);
            });
        }

        [Fact]
        public void XmlExportGivesTheDocumentsFileAndShowsAnExportError()
        {
            TestEnv.Run(() =>
            {
                Packet();
                ZDocExpItem xml = DocOperations.ExportToXml(10, false).First();
                // The file name again follows character code, underscore, card code.
                Assert.Equal("J0200125_10.xml", xml.FileName);
                // The header carries the firm's code in TIN right before the form code in C_DOC;
                // the budget export below writes the same code as EDRPOU for firm 1.
                Assert.Contains("<TIN>12345678</TIN><C_DOC>J0200125</C_DOC>", Encoding.GetEncoding(1251).GetString(xml.FileBody));

                string shown = null;
                TestEnv.Answer<MsgBox>(f => { shown = Text(f); f.DialogResult = DialogResult.OK; });
                // An unknown card gives an empty result and a message instead of an exception.
                Assert.Empty(DocOperations.ExportToXml(99));
                Assert.Equal("Документ 99 не знайдено", shown);
                TestEnv.Answer<MsgBox>(f => { shown = Text(f); f.DialogResult = DialogResult.OK; });
                // The conversion error's message is shown to the user as it stands.
                DocOperations.ProcNBU2GNAUErr(new ZDocExpXmlNBU2GNAUException("Помилка перетворення"));
                Assert.Equal("Помилка перетворення", shown);
            });
        }

        [Fact]
        public void PacketsListGivesTheChosenPacketOrParentForm()
        {
            TestEnv.Run(() =>
            {
                Packet();
                // The FORMPACK row makes form 102 a member of the packet headed by form 100.
                Add("FORMPACK", new { FORM = 102, PARENT = 100 });
                Add("FORM", new { CODE = 102, CHARCODE = "J0215408", NAME = "Додаток 6" });
                Add("CARD", new { CODE = 12, FORM = 100, ORGCODE = 1, PERDATE = Q1, PERTYPE = 10, NOTES = "2651" });
                // Form 101 has no FORMPACK row; the call still returns true but chooses neither a
                // card nor a form, so both outputs are zero.
                Assert.True(FormPacketsList.CallFormPacketsList(101, 0, 1, Q1, EPeriodType.Quarter, out long card, out long form));
                Assert.Equal(0, card + form);

                long active = 0;
                TestEnv.Answer<FormPacketsList>(f =>
                {
                    // Switching the option set to its second entry fills the grid with cards,
                    // whose CODE column identifies the active card.
                    Field<Infragistics.Win.UltraWinEditors.UltraOptionSet>(f, "uosPackType").CheckedIndex = 1;
                    UltraGrid packets = Field<UltraGrid>(f, "ugPackets");
                    // Read before OK, so the check below shows which row the dialog made active on
                    // its own.
                    active = Convert.ToInt64(packets.ActiveRow.Cells["CODE"].Value);
                    // The columns share the grid's whole width (up to its scroll bar).
                    Assert.Equal(packets.ClientSize.Width - packets.Controls.OfType<ScrollBar>().Single().Width,
                        TestEnv.Drawn(packets).OfType<HeaderUIElement>().Max(h => h.Rect.Right));
                    // A click at the button's centre goes through the real mouse path rather than
                    // PerformClick.
                    TestEnv.ClickCentre(Field<Control>(f, "btnOK"));
                });
                // dpaInsp "2651" matches card 12's NOTES rather than card 10's "2650", so card 12
                // is both the active row and the chosen card.
                Assert.True(FormPacketsList.CallFormPacketsList(102, 0, 1, Q1, EPeriodType.Quarter, out card, out form, dpaInsp: "2651"));
                Assert.Equal(12, active);
                Assert.Equal(12, card);

                bool toAll = false;
                // Reset so the check below shows only what this call writes through its ref
                // parameters.
                card = form = 0;
                // With "use to all" ticked and the default pack type, OK returns the parent form
                // 100 and no card.
                TestEnv.Answer<FormPacketsList>(f => { Field<Infragistics.Win.UltraWinEditors.UltraCheckEditor>(f, "uceUseToAll").Checked = true; Click(f, "btnOK"); });
                Assert.True(FormPacketsList.CallFormPacketsList(102, 0, 1, Q1, EPeriodType.Quarter, ref card, ref form, ref toAll, true));
                Assert.Equal((0, 100L, true), (card, form, toAll));

                string shown = null;
                // An end date on the day before the period makes form 102 out of force for it.
                TestEnv.Server.Row("FORM", "CODE", 102)["DATEEND"] = Q1.AddDays(-1);
                TestEnv.Answer<MsgBox>(f => { shown = Text(f); f.DialogResult = DialogResult.OK; });
                // The dialog is not reached: the call returns false after a message naming the
                // form and its end date.
                Assert.False(FormPacketsList.CallFormPacketsList(102, 0, 1, Q1, EPeriodType.Quarter, out card, out form));
                Assert.Equal($"J0215408   Додаток 6 втратив чинність {Q1.AddDays(-1):dd.MM.yyyy}", shown);
            });
        }

        /// <summary>Runs the action on the UI thread once the form is found.</summary>
        private static void When(Func<Form> find, Action<Form> action)
        {
            // Polls every 50 ms on the UI thread, so the check runs while a modal dialog's message
            // loop is pumping.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form f = find();
                if (f == null)
                    return;
                // Disposed before the action runs, so each call answers only one form even if the
                // action opens another.
                timer.Dispose();
                action(f);
            };
            timer.Start();
        }

        /// <summary>Answers the next folder browser with the folder.</summary>
        private static void AnswerFolder(string path) =>
            When(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == "DialogForm"), f =>
            {
                // The folder browser's window is found by its type name "DialogForm"; its owner
                // field holds the FolderBrowserDialog, whose SelectedPath is set before the window
                // closes with OK.
                Field<FolderBrowserDialog>(f, "owner").SelectedPath = path;
                f.DialogResult = DialogResult.OK;
            });

        [Fact]
        public void QuarterAndMonthBudgetFormsAreExportedToDbfFilesInANewBox()
        {
            TestEnv.Run(() =>
            {
                Add("FORM", new { CODE = 200, CHARCODE = "F7KDZ15", NAME = "7д" });
                Add("FORM", new { CODE = 201, CHARCODE = "F7MDZ09", NAME = "7д місячна" });
                // The quarter card has PERTYPE 10 and the monthly card PERTYPE 0; each is picked
                // up by its own export call below.
                Add("CARD", new { CODE = 20, FORM = 200, ORGCODE = 1, PERDATE = Q1, PERTYPE = 10 });
                Add("CARD", new { CODE = 21, FORM = 201, ORGCODE = 1, PERDATE = Q1, PERTYPE = 0 });
                Add("CARDVALUE", new { CARDCODE = 20, FIELD = "R010G3", VALUE = "250.00" });
                Add("CARDVALUE", new { CARDCODE = 21, FIELD = "R010G4", VALUE = "7" });
                string dir = TestEnv.TempDir("budget"), done = null;
                // BOX(1) already exists, so the first export creates BOX(2) and the second BOX(3);
                // the checks below read the files from those folders.
                Directory.CreateDirectory(Path.Combine(dir, "BOX(1)"));
                void Export(Action run)
                {
                    // The dialog shows one row per call; the row is ticked and the folder answer
                    // queued before OK, since the folder browser opens from that click.
                    TestEnv.Answer<FormExpBudget>(f =>
                    {
                        Field<UltraGrid>(f, "UGrid").Rows.Single().Cells["CHK"].Value = 1;
                        AnswerFolder(dir);
                        Click(f, "btnOk");
                    });
                    TestEnv.Answer<MsgBox>(f => { done = Text(f); f.DialogResult = DialogResult.OK; });
                    run();
                }
                // Reads the DBF and returns its first row; each card here has a single value, so
                // one row holds it.
                DataRow Dbf(string file) => FoxPro.DbfFile.Read(Path.Combine(dir, file), out _).Rows[0];

                Export(() => new ExpBudget().ShowExpFrm_QuartedYearForms(new DateTime(Q1.Year, 5, 15), EPeriodType.Quarter, 1, false, false, false));
                Assert.StartsWith("Вивантаження завершено", done);
                // Files are named character code, underscore, card code, with a DBF extension.
                DataRow row = Dbf("BOX(2)/F7KDZ15_20.DBF");
                // A row holds the firm's EDRPOU, the card's period date, the field code and the
                // value as text, unchanged from CARDVALUE.
                Assert.Equal(("12345678", Q1, "R010G3", "250.00"), ((string)row["EDRPOU"], (DateTime)row["PERDATE"], (string)row["FIELD"], (string)row["VALUE"]));

                // Q1 plus 14 days falls in the same month as the monthly card.
                Export(() => new ExpBudget().ShowExpFrm(Q1.AddDays(14), EPeriodType.Month, 1, false, false));
                Assert.Equal("7", Dbf("BOX(3)/F7MDZ09_21.DBF")["VALUE"]);
            });
        }

        [Fact]
        public void MonthBudgetExportNeedsTheSixDigitInstitutionCode()
        {
            TestEnv.Run(() =>
            {
                DateTime march = new DateTime(Q1.Year, 3, 1);
                Add("FORM", new { CODE = 200, CHARCODE = "F7MMZ09", NAME = "7м" });
                Add("CARD", new { CODE = 20, FORM = 200, ORGCODE = 1, PERDATE = march, PERTYPE = 0 });
                string dir = TestEnv.TempDir("budget"), shown = null;
                TestEnv.Answer<FormExpBudget>(f =>
                {
                    // The user picks February, and then March again: the period goes with the choice.
                    var period = Field<ComboBox>(f, "ucePeriod");
                    period.SelectedIndex = 1;
                    // February has no card, so the grid is empty; choosing March again refills it.
                    Assert.Empty(Field<UltraGrid>(f, "UGrid").Rows);
                    period.SelectedIndex = 2;
                    Field<UltraGrid>(f, "UGrid").Rows[0].Cells["CHK"].Value = 1;
                    // Fills the region and district codes and a code with five digits, one short
                    // of what the check wants.
                    foreach (var (box, text) in new[] { ("utxtCodeRegionDKU", "01"), ("txtCodeDistrict", "02"), ("utxtCodeDistrictDKU", "03"), ("txtCodeRoz", "12345") })
                        Field<Control>(f, box).Text = text;
                    TestEnv.Answer<MsgBox>(m => { shown = Text(m); m.DialogResult = DialogResult.OK; });
                    // The first OK is refused with the message captured above, and the dialog
                    // stays open.
                    Click(f, "btnOk");
                    // With six digits the second OK passes the check and opens the folder browser.
                    Field<Control>(f, "txtCodeRoz").Text = "123456";
                    AnswerFolder(dir);
                    Click(f, "btnOk");
                });
                var forms = new List<BudgetForm> { new BudgetForm("F7MMZ09", "7м", EPeriodType.Month) };
                List<BudgetForm> chosen = null;
                string path = null, kpol = null, udk = null, ray = null, rvdk = null, kpkv = null;
                int perType = 0;
                DateTime perDate = march;
                // Every chosen value comes back through the ref parameters.
                Assert.True(FormExpBudget.CallFormExpBudget(1, DkuFrmPeriodType.Month, forms, ref chosen, ref path, ref kpol, ref perType, ref perDate, ref udk, ref ray, ref rvdk, ref kpkv, false));
                Assert.Equal("Код розпорядника у мережі має містити 6 цифр.", shown);
                // The export folder is BOX(1) inside the chosen one, since no box exists there
                // yet, and the period stays March.
                Assert.Equal(("F7MMZ09", Path.Combine(dir, "BOX(1)"), "123456", "01", "02", "03", march), (chosen.Single().charcode, path, kpol, udk, ray, rvdk, perDate));
                Assert.True(Directory.Exists(path));
            });
        }

        [Fact]
        public void EstimateChangesExportGivesTheTickedDocumentsAndTheFilePrefix()
        {
            TestEnv.Run(() =>
            {
                DateTime march = new DateTime(Q1.Year, 3, 1);
                Add("FORM", new { CODE = 300, CHARCODE = "FDK0SH03", NAME = "Довідка про зміни до кошторису" });
                Add("FORM", new { CODE = 301, CHARCODE = "FDPLAZ03", NAME = "Довідка про зміни до плану асигнувань" });
                // Cards 30, 31 and 33 are in March; card 32 is a month earlier and stays out of
                // the list.
                Add("CARD", new { CODE = 30, FORM = 300, ORGCODE = 1, PERDATE = march, PERTYPE = 0, DOCNAME = "Зміни 1" });
                Add("CARD", new { CODE = 31, FORM = 301, ORGCODE = 1, PERDATE = march, PERTYPE = 0, DOCNAME = "Зміни 2" });
                Add("CARD", new { CODE = 32, FORM = 301, ORGCODE = 1, PERDATE = march.AddMonths(-1), PERTYPE = 0, DOCNAME = "Лютий" });
                Add("CARD", new { CODE = 33, FORM = 301, ORGCODE = 1, PERDATE = march, PERTYPE = 0, DOCNAME = "Зміни 3" });
                string shown = null;
                TestEnv.Answer<FormZKosht>(f =>
                {
                    var rows = Field<UltraGrid>(f, "UGrid").Rows;
                    foreach (UltraGridRow row in rows)
                        row.Cells["CHK"].Value = 1;
                    TestEnv.Answer<MsgBox>(m => { shown = Text(m); m.DialogResult = DialogResult.OK; });
                    // Two ticked cards of the same form are refused with the message, and the
                    // dialog stays open.
                    Click(f, "btnOk");
                    // Unticking card 33 leaves one ticked card per form.
                    rows.Cast<UltraGridRow>().Single(r => (long)r.Cells["CARDCODE"].Value == 33).Cells["CHK"].Value = 0;
                    // The second form type decides the file prefix returned through the ref
                    // parameter.
                    Field<Infragistics.Win.UltraWinEditors.UltraOptionSet>(f, "uosFormType").CheckedIndex = 1;
                    Click(f, "btnOk");
                });
                string prefix = null;
                Assert.Equal(new long[] { 30, 31 }, FormZKosht.Run(march, ref prefix));
                Assert.Equal("Zminv_", prefix);
                Assert.Equal("Експорт можливий лише для одного звіту FDK0SH03 та/або FDPLAZ03", shown);
            });
        }

        [Fact]
        public void ErpGetsTheDocumentsXmlAndItsExchangeIdIsSaved()
        {
            TestEnv.Run(() =>
            {
                Packet();
                // The library's document list is emptied so the exported document gets key 1.
                medoc.Library.Documents.Clear();
                Assert.True(ERPHelper.CheckISPROAddins());
                // Start and End bracket the export; ExportDoc takes the form code and the card
                // code and returns 0 here.
                ExportERP.Start();
                Assert.Equal(0, ExportERP.ExportDoc(100, 10));
                ExportERP.End();
                var doc = medoc.Library.Documents[1];
                Assert.Equal((7, "J0200125"), (doc.Parts, doc.PrintForm));
                Assert.Contains("<R0100G3>1500</R0100G3>", doc.Xml);
                // The library's key of the new document is written back to the card's
                // EXCHANGEDOCID as text.
                Assert.Equal("1", TestEnv.Server.Row("CARD", "CODE", 10)["EXCHANGEDOCID"]);
            });
        }

        /// <summary>
        /// A tab that fills the filter with fixed values and records the filter handed back, so the
        /// dispatcher's round trip can be checked.
        /// </summary>
        private class RegisterTab : UserControl, ISubSysFilter
        {
            public Dictionary<string, string> Applied;
            public void FillFilter(DataTable table)
            {
                // Only two of the three filter fields are filled; PERTYPE is left for the test to
                // set.
                table.Rows[0]["PERDATE"] = "01.03.2026";
                table.Rows[0]["CHARCODE"] = "J0200125";
            }
            public void ApplyFilter(Dictionary<string, string> filter) => Applied = filter;
        }

        [Fact]
        public void OneCFilterIsTakenFromAndHandedBackToTheCurrentTab()
        {
            TestEnv.Run(() =>
            {
                var tab = new RegisterTab();
                // The dispatcher works with the main window's current tab, so it is set first and
                // cleared in finally.
                TestEnv.Window.CurrentTab = tab;
                try
                {
                    var filter = FilterDispatcher.GetFilter("Regform");
                    // The field names come in a fixed order, not in the order the tab fills them.
                    Assert.Equal(new[] { "PERDATE", "PERTYPE", "CHARCODE" }, filter.FieldNames);
                    Assert.Equal("J0200125", filter.GetField("CHARCODE"));
                    filter.SetField("CHARCODE", "J0100115");
                    filter.SetField("PERTYPE", "10");
                    // Applying switches the window to the Regform subsystem and hands the tab all
                    // three fields, including the value the test changed.
                    FilterDispatcher.ApplyFilter("Regform");
                    Assert.Equal(SubSystems.Regform, TestEnv.Window.CurrentSubSystem());
                    Assert.Equal(new Dictionary<string, string> { ["PERDATE"] = "01.03.2026", ["PERTYPE"] = "10", ["CHARCODE"] = "J0100115" }, tab.Applied);
                }
                finally
                {
                    // The tab is cleared and the window returned to no subsystem, so later tests
                    // start from a plain window.
                    TestEnv.Window.CurrentTab = null;
                    TestEnv.Window.RunMenuItem(SubSystems.None);
                }
            });
        }
    }
}
