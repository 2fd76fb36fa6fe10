/*
 * Tests printing, the print dialog, HTML-to-PDF conversion and the banner forms. Each test drives
 * the real forms through TestEnv: it queues a handler for a form, then opens the dialog, and the
 * handler clicks it from inside. Printed output goes to the CUPS PDF printer, and the test waits
 * for the new PDF in the output folder. The PDF is then read back with the poppler tools:
 * pdftotext gives the text, pdfinfo the page sizes and pdftoppm small page images. DogPrint keeps
 * its settings in static fields, so the tests that print set them to null first, and the batch
 * test resets them in a finally block.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DMF.Common;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Microsoft.Web.WebView2.WinForms;
using Xunit;
using ZvitClientInterface.Banner;
using ZvitClientInterface.Printing;
using ZvitInterface;

namespace ZvitClientInterface.Tests
{
    /// <summary>Printing (to the CUPS PDF printer), the print dialog, HTML to PDF and the banners.</summary>
    public class PrintingTests
    {
        /// <summary>
        /// Looks up an instance field by name, public or not, on the object's runtime type and
        /// casts its value to T. A misspelt name makes GetField return null, so the test fails with
        /// an exception rather than reading a wrong control.
        /// </summary>
        private static T Field<T>(object obj, string name) =>
            (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(obj);

        /// <summary>
        /// A page range from a first page to a last page, written in the order given; a reversed
        /// pair such as R(7, 5) is kept as it is.
        /// </summary>
        private static WinApi.PRINTPAGERANGE R(int from, int to) => new WinApi.PRINTPAGERANGE { nFromPage = from, nToPage = to };

        /// <summary>The pages a PrintingPage walks through with Next until it turns invalid.</summary>
        private static int[] Walk(RtfDocPrint.PrintingPage page)
        {
            // Next is called before the first Invalid check, so a new PrintingPage stands before
            // its first page and the first call moves onto it.
            var pages = new System.Collections.Generic.List<int>();
            for (page.Next(); !page.Invalid; page.Next())
                pages.Add(page.CurPage);
            return pages.ToArray();
        }

        [Fact]
        public void PrintingPage_SortsReversesCapsAndFiltersOddEven()
        {
            // The ranges are unsorted, one is reversed (7..5) and one runs past the last page
            // (9..20).
            var ranges = new[] { R(7, 5), R(1, 2), R(9, 20) };
            // Trace with MaxPage 10: the ranges are sorted by their start, 7..5 becomes 5..7, and
            // 9..20 is cut to 9..10, which gives 1, 2, 5, 6, 7, 9, 10.
            Assert.Equal(new[] { 1, 2, 5, 6, 7, 9, 10 }, Walk(new RtfDocPrint.PrintingPage(ranges, PrintingPages.All) { MaxPage = 10 }));
            // The Even and Odd kinds filter the same walk by page number and do not count
            // positions: Even keeps 2, 6, 10 and Odd keeps 1, 5, 7, 9.
            Assert.Equal(new[] { 2, 6, 10 }, Walk(new RtfDocPrint.PrintingPage(ranges, PrintingPages.Even) { MaxPage = 10 }));
            Assert.Equal(new[] { 1, 5, 7, 9 }, Walk(new RtfDocPrint.PrintingPage(ranges, PrintingPages.Odd) { MaxPage = 10 }));
            // A 0..0 range with no MaxPage set still gives page 1.
            Assert.Equal(new[] { 1 }, Walk(new RtfDocPrint.PrintingPage(new[] { R(0, 0) }, PrintingPages.All)));
            // The single-page constructor walks exactly that page once.
            Assert.Equal(new[] { 4 }, Walk(new RtfDocPrint.PrintingPage(4)));
        }

        [Fact]
        public void FormPrintVar_GivesOriginalCopyOrBoth_AndRefusesNeither()
        {
            TestEnv.Run(() =>
            {
                using (var f = new FormPrintVar())
                {
                    bool warned = false;
                    // The handler runs while ShowDialog is open. It clears Original while Copy is
                    // still unchecked, so neither kind is chosen.
                    TestEnv.Answer<FormPrintVar>(form =>
                    {
                        Field<UltraCheckEditor>(form, "uchOrig").Checked = false;
                        TestEnv.Answer<MsgBox>(m => { warned = true; m.DialogResult = DialogResult.OK; });
                        // With neither kind chosen, OK shows a MsgBox instead of closing the form.
                        // The MsgBox handler is queued just before the click, so it answers that
                        // warning.
                        Field<Button>(form, "bOK").PerformClick();
                        Assert.True(warned);
                        // The form's DialogResult stays None, which means the dialog is still open
                        // after the refused OK.
                        Assert.Equal(DialogResult.None, form.DialogResult);
                        Field<UltraCheckEditor>(form, "uchCopy").Checked = true;
                        Field<Button>(form, "bOK").PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, f.ShowDialog());
                    Assert.Equal(PrintNaklDocType.Copy, f.DocNaklType);
                    // DocNaklType is read from the check boxes each time, so checking Original
                    // after the form has closed changes it to the flag combination.
                    Field<UltraCheckEditor>(f, "uchOrig").Checked = true;
                    Assert.Equal(PrintNaklDocType.Original | PrintNaklDocType.Copy, f.DocNaklType);
                }
            });
        }

        [Fact]
        public void FormFreeReissueBanner_ImageButtonGivesOk_CornerGivesCancel()
        {
            TestEnv.Run(() =>
            {
                using (var f = new FormFreeReissueBanner())
                {
                    // The banner picture is set by the constructor, before the form is shown.
                    Assert.NotNull(f.BackgroundImage);
                    TestEnv.Answer<FormFreeReissueBanner>(form => Field<UltraButton>(form, "ultraButton1").PerformClick());
                    Assert.Equal(DialogResult.OK, f.ShowDialog());
                }
                using (var f = new FormFreeReissueBanner())
                {
                    TestEnv.Answer<FormFreeReissueBanner>(form =>
                    {
                        // OnMouseClick is protected on Form, so it is called through reflection to
                        // simulate a click without a real mouse.
                        var click = typeof(Form).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                        // A click at x = 100, near the top edge but away from the right corner,
                        // does nothing.
                        click.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 10, 0) });
                        Assert.Equal(DialogResult.None, form.DialogResult);
                        // A click 10 pixels in from the right edge and 10 down, which is the
                        // top-right corner, closes the banner with Cancel.
                        click.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, form.ClientSize.Width - 10, 10, 0) });
                    });
                    Assert.Equal(DialogResult.Cancel, f.ShowDialog());
                }
            });
        }
            /// <summary>Answers the next banner: its browser must show the page; then the link is followed.</summary>
        private static void FollowLink(string page, string link, Action shown)
        {
            // Checks that the banner's browser was pointed at the page file before the test
            // navigates. The shown callback lets a caller note that the banner really opened.
            TestEnv.Answer<FormWebBanner>(f =>
            {
                var web = Field<WebView2>(f, "webBrowser");
                Assert.Equal(new Uri(page), web.Source);
                shown();
                // Navigating to a custom-scheme link is how the banner page reports its choice;
                // FormWebBanner turns the link into its DialogResult.
                web.CoreWebView2.Navigate(link);
            });
        }

        [Fact]
        public void FormWebBanner_ShowsThePage_AndItsLinksGiveTheirResults()
        {
            TestEnv.Run(() =>
            {
                string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help", "banner10p.html");
                // Collects the custom-scheme hrefs from the page file in document order, so the
                // test fails if the page gains, loses or reorders a link.
                var links = Regex.Matches(File.ReadAllText(page), "href=\"(medoc://[^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value);
                Assert.Equal(new[] { "medoc://close", "medoc://gen", "medoc://nextime" }, links);
                FollowLink(page, "medoc://nextime", () => { });
                // Both the nextime link and the close link give Retry, and only gen gives OK. The
                // width and height overload opens the same page.
                Assert.Equal(DialogResult.Retry, FormWebBanner.Run(page, 510, 330));
                FollowLink(page, "medoc://close", () => { });
                Assert.Equal(DialogResult.Retry, FormWebBanner.Run(page));
                FollowLink(page, "medoc://gen", () => { });
                Assert.Equal(DialogResult.OK, FormWebBanner.Run(page));
                // A page that does not exist gives Abort. No handler is queued for it, so no
                // banner form is expected to open.
                Assert.Equal(DialogResult.Abort, FormWebBanner.Run("nosuchpage.html"));
                // The code names the page with a Windows path (help\banner10p.html): Mono finds it with MONO_IOMAP=all.
                bool shown = false;
                FollowLink(page, "medoc://gen", () => shown = true);
                // The shown flag proves that RunBanner10p opened the same help page through the
                // browser.
                FormWebBanner.RunBanner10p();
                Assert.True(shown);
            });
        }
            /// <summary>The text of a PDF (poppler's pdftotext) and its page boxes in points.</summary>
        private static string PdfText(string file, string crop = "")
        {
            // The -layout option keeps the columns and line breaks of the page, and the final "-"
            // sends the text to standard output. The crop argument, when given, adds pdftotext's
            // -x/-y/-W/-H box in points.
            var psi = new ProcessStartInfo("pdftotext", "-layout " + crop + " \"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
                return p.StandardOutput.ReadToEnd();
        }

        private static string[] PdfPageSizes(string file)
        {
            // pdfinfo prints one "Page N size: W x H" line for each page in the range 1..999.
            var psi = new ProcessStartInfo("pdfinfo", "-f 1 -l 999 \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // Each size is parsed with the invariant culture, because pdfinfo writes decimal
            // points, and is rounded to whole points. For example, 841.89 x 595.276 becomes
            // "842x595".
            using (var p = Process.Start(psi))
                return Regex.Matches(p.StandardOutput.ReadToEnd(), @"Page +\d+ size: +([\d.]+) x ([\d.]+)").Cast<Match>()
                    .Select(m => Math.Round(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)) + "x" + Math.Round(double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture))).ToArray();
        }

        [Fact]
        public void WebView2PdfConverter_GivesA4LandscapePdfOfTheHtml()
        {
            var converter = new WebView2PdfConverter();
            string dir = TestEnv.TempDir("html2pdf");
            // The byte[] and string overloads are both checked, each with Cyrillic text, so the
            // encoding of the HTML has to survive the conversion.
            byte[] fromBytes = converter.ConvertHtmlToPdfAsync(Encoding.UTF8.GetBytes("<html><body><h1>Звіт за квартал</h1></body></html>")).Result;
            byte[] fromText = converter.ConvertHtmlToPdfAsync("<html><body><p>Податкова декларація</p></body></html>").Result;
            File.WriteAllBytes(Path.Combine(dir, "a.pdf"), fromBytes);
            File.WriteAllBytes(Path.Combine(dir, "b.pdf"), fromText);
            Assert.Contains("Звіт за квартал", PdfText(Path.Combine(dir, "a.pdf")));
            Assert.Contains("Податкова декларація", PdfText(Path.Combine(dir, "b.pdf")));
            // 842 x 595 points is A4 landscape, width before height; the short HTML fits on one
            // page.
            Assert.Equal(new[] { "842x595" }, PdfPageSizes(Path.Combine(dir, "b.pdf")));
        }
            [Fact]
        public void PrintDlgEx_ChoiceLandsInRangesPagesKindAndSettings_CancelGivesNothing()
        {
            TestEnv.Run(() =>
            {
                var doc = new PrintDocument();
                doc.PrinterSettings.MaximumPage = 10;
                // MaximumPage 10 bounds the page numbers the dialog accepts. AllowCurrentPage
                // false has to disable the current-page choice on the form.
                var dlg = new PrintDlgEx(doc, Client.Globals.MainWindow.Win32Window.Handle) { AllowCurrentPage = false, AllowSomePages = true };
                TestEnv.Answer<miveno.Printing.ZPrintDlgForm>(f =>
                {
                    Assert.False(f.CurrentPage.Enabled);
                    Assert.Equal("PDF", f.Printer.SelectedItem);
                    f.Collate.Checked = true;
                    // A page list in the text box is comma-separated single pages and dash ranges,
                    // kept in the order typed.
                    f.Pages.Text = "7, 2-4";
                    f.PagesKind.SelectedIndex = (int)PrintingPages.Odd;
                    f.BtnPrint.PerformClick();
                });
                Assert.True(dlg.ShowDialog());
                // The ranges come back in the typed order and are not sorted: 7 becomes 7..7 and
                // 2-4 becomes 2..4.
                Assert.Equal(new[] { R(7, 7), R(2, 4) }, dlg.PageRanges);
                Assert.Equal(PrintingPages.Odd, dlg.PrintingPagesKind);
                // FromPage and ToPage on the PrinterSettings are taken from the first range only,
                // so both are 7 here.
                Assert.Equal(7, doc.PrinterSettings.FromPage);
                Assert.Equal(7, doc.PrinterSettings.ToPage);
                Assert.True(doc.PrinterSettings.Collate);
                TestEnv.Answer<miveno.Printing.ZPrintDlgForm>(f => f.BtnCancel.PerformClick());
                // Cancel returns false and clears PageRanges, even though the earlier OK had set
                // them.
                Assert.False(dlg.ShowDialog());
                Assert.Null(dlg.PageRanges);
            });
        }
            /// <summary>
        /// Runs the print and returns the PDF the CUPS PDF printer left for it (cups-pdf.conf: Out ${HOME}/PDF).
        /// </summary>
        private static string PrintedPdf(Action print)
        {
            // The folder has to match the CUPS PDF printer's Out setting. It is created so that
            // the file listing below works on a fresh home folder.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            Directory.CreateDirectory(dir);
            // The snapshot taken before printing lets the poll below pick out only the file this
            // print produced.
            var before = Directory.GetFiles(dir);
            print();
            string pdf = null;
            // The poll waits up to 60 seconds for a new file that also reports at least one page.
            // A PDF still being written has no readable pages yet, so it is not taken early.
            Assert.True(TestEnv.PumpUntil(() => (pdf = Directory.GetFiles(dir, "*.pdf").Except(before).FirstOrDefault()) != null
                && PdfPageSizes(pdf).Length > 0, 60000), "no PDF from the printer");
            return pdf;
        }

        /// <summary>Each page of the PDF as a tiny grey picture, to tell pages apart.</summary>
        private static string[] PdfPages(string pdf)
        {
            string dir = TestEnv.TempDir("pages");
            // Renders each page at 10 dpi in grey to files named with the "p" prefix. The process
            // is waited for, so all pages exist before the listing.
            Process.Start(new ProcessStartInfo("pdftoppm", "-r 10 -gray \"" + pdf + "\" \"" + Path.Combine(dir, "p") + "\"") { UseShellExecute = false }).WaitForExit();
            // Sorting the files by name keeps the page order. Base64 strings make equal page
            // images compare equal with Assert.Equal and Distinct.
            return Directory.GetFiles(dir).OrderBy(f => f).Select(f => Convert.ToBase64String(File.ReadAllBytes(f))).ToArray();
        }

        /// <summary>An open document whose template lays out into three pages, each line numbered.</summary>
        private static ZDocumentImplData ThreePageDocument()
        {
            var doc = new DMF.Document.RTFDocument();
            // #DOCNAME# is a template field that the document fills in when it is laid out.
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}\f0 #DOCNAME#\par ");
            for (int i = 1; i < 180; i++)
                rtf.Append(string.Concat(("Рядок " + i + (i % 60 == 0 ? ": #EDRPOU#" : "")).Select(c => c < 128 ? c.ToString() : @"\u" + (int)c + "?")) + @"\par ");
            doc.RTFReport.RTFShema = rtf.Append("}").ToString();
            doc.Values["EDRPOU"] = "12345678";
            // The document is built fresh on every call, so each print starts from a new,
            // unprinted document.
            return new ZDocumentImplData(7001, "Декларація", null, doc);
        }

        [Fact]
        public void DogPrint_DocumentPagesReachThePrinter_BatchReusesTheLastSettings()
        {
            TestEnv.Run(() =>
            {
                // With no saved settings, the first print shows the print dialog, which the queued
                // handler answers with Print.
                DogPrint._PrinterSettings = null;
                TestEnv.Answer<miveno.Printing.ZPrintDlgForm>(f => f.BtnPrint.PerformClick());
                string pdf = PrintedPdf(() => new DogPrint(ThreePageDocument(), 0, true).Print());
                var pages = PdfPages(pdf);
                Assert.Equal(3, pages.Length);
                // Three distinct page images show that the numbered lines really spread over three
                // different pages.
                Assert.Equal(3, pages.Distinct().Count());

                DogPrint._PrinterSettings.Copies = 2;
                DogPrint._PrinterSettings.Collate = true;
                DogPrint._PrinterSettings.PrintRange = PrintRange.SomePages;
                // The reversed range 3..2 selects pages 2 and 3. The batch runs below queue no
                // dialog handler, so they must reuse these saved settings without asking.
                DogPrint._Ranges = new[] { R(3, 2) };
                DogPrint._GroupPrint = true;
                try
                {
                    // With collated copies, whole copies repeat: 2, 3, 2, 3.
                    var batch = PdfPages(PrintedPdf(() => new DogPrint(ThreePageDocument(), 3).Print()));
                    Assert.Equal(new[] { pages[1], pages[2], pages[1], pages[2] }, batch);
                    DogPrint._PrinterSettings.Collate = false;
                    batch = PdfPages(PrintedPdf(() => new DogPrint(ThreePageDocument(), 3).Print()));
                    // With uncollated copies, each page is repeated before the next one: 2, 2, 3,
                    // 3.
                    Assert.Equal(new[] { pages[1], pages[1], pages[2], pages[2] }, batch);
                    // Collated duplex copies of three pages: a blank back page before the next copy.
                    DogPrint._PrinterSettings.Collate = true;
                    DogPrint._PrinterSettings.Duplex = Duplex.Vertical;
                    DogPrint._Ranges = new[] { R(1, 3) };
                    batch = PdfPages(PrintedPdf(() => new DogPrint(ThreePageDocument(), 3).Print()));
                    // Three pages printed duplex leave the first copy on a front side. The blank
                    // at position 3 makes the second copy start on a new sheet, so the output is
                    // seven pages.
                    Assert.Equal(pages.Concat(pages), batch.Where((page, i) => i != 3));
                    // The inserted page matches none of the document's pages, so it is the blank
                    // sheet side and not a repeated page.
                    Assert.DoesNotContain(batch[3], pages);
                }
                finally
                {
                    // The static print state is reset even when an assert fails, so later tests
                    // ask for their settings again.
                    DogPrint._GroupPrint = false;
                    DogPrint._PrinterSettings = null;
                }
            });
        }
            [Fact]
        public void DogPrint_TextPagesReachThePrinter_WithCopies()
        {
            TestEnv.Run(() =>
            {
                // Clearing the saved settings keeps this test from inheriting settings left by
                // another test.
                DogPrint._PrinterSettings = null;
                var lines = Enumerable.Range(1, 90).Select(i => "Рядок протоколу " + i).ToList();
                var text = new RichTextBox { Text = string.Join("\n", lines) };
                // The PrinterSettings are passed in directly, so no dialog is shown and no handler
                // is queued for this print.
                string pdf = PrintedPdf(() => new DogPrint(text, new PrinterSettings { Copies = 2 }).Print());
                // Two copies of 90 lines give four pages, which is two pages for each copy.
                Assert.Equal(4, PdfPageSizes(pdf).Length);
                // Each line stands whole above the A4 page's one-inch foot margin (770 pt): the line
                // that only partly fits at the foot of page 1 starts page 2.
                Assert.Equal(lines.Concat(lines), PdfText(pdf, "-x 0 -y 0 -W 595 -H 770").Split('\n', '\f').Where(l => l != ""));

                TestEnv.Answer<miveno.Printing.ZPrintDlgForm>(f => f.BtnPrint.PerformClick());
                // PrintProtocol with true shows the print dialog, which the handler queued just
                // before answers.
                string printed = PdfText(PrintedPdf(() => new DogPrint().PrintProtocol("Протокол перевірки помилок не знайдено", true)));
                Assert.Contains("Протокол перевірки помилок не знайдено", printed);
            });
        }
            [Fact]
        public void PrintOtherDocInfo_PrintsTheReceiptsFromTheJournal_UpToTheAcceptedStatus()
        {
            TestEnv.Run(() =>
            {
                DogPrint._PrinterSettings = null;
                string dir = TestEnv.TempDir("kvt");
                // Adds one journal row for a document card. It writes the row's text to a protocol
                // file and stores an OPBLOCK XML, whose PROTOPATH attribute points at that file,
                // as UTF-8 bytes in the row.
                void Entry(long code, DocSendStt status, string text, string journal = "CARDJOURNALOPER", long card = 9001)
                {
                    string proto = Path.Combine(dir, code + ".txt");
                    File.WriteAllText(proto, text);
                    var block = new System.Xml.Linq.XElement("OPBLOCK", new System.Xml.Linq.XAttribute("PROTOPATH", proto));
                    // The status is stored as a short, and "doc.xml" fills the row's file-name
                    // column.
                    TestEnv.Server.Store.Tables[journal].Rows.Add(code, card, (short)status, "doc.xml", Encoding.UTF8.GetBytes(block.ToString()));
                }
                Entry(1, DocSendStt.GOVFirstKvt, "Квитанція №1 документ прийнято");
                Entry(2, DocSendStt.GOVMsg, "Повідомлення податкової");
                Entry(3, DocSendStt.GOVSecondKvt, "Квитанція №2 документ зареєстровано");
                Entry(4, DocSendStt.RecIACKStatus, "Стан прийнято");
                Entry(5, DocSendStt.GOVThirdKvt, "Квитанція після завершення");

                // No dialog handler is queued for this call, so this overload prints without
                // asking. The receipts before the accepted status are printed in journal order.
                string printed = PdfText(PrintedPdf(() => new DogPrint().PrintOtherDocInfo(9001, PrintDocAddInfo.Receipts)));
                Assert.Matches("(?s)Квитанція №1 документ прийнято.*Квитанція №2 документ зареєстровано.*Стан прийнято", printed);
                // The tax office message is not a receipt, so it is left out. Entry 5 follows the
                // accepted status and is left out too.
                Assert.DoesNotContain("Повідомлення податкової", printed);
                Assert.DoesNotContain("після завершення", printed);

                TestEnv.Answer<miveno.Printing.ZPrintDlgForm>(f => f.BtnPrint.PerformClick());
                // With true as the first argument, a dialog handler is queued for this call.
                // GovMessages selects only the message rows and no receipts.
                printed = PdfText(PrintedPdf(() => new DogPrint().PrintOtherDocInfo(true, 9001, PrintDocAddInfo.GovMessages)));
                Assert.Contains("Повідомлення податкової", printed);
                Assert.DoesNotContain("Квитанція", printed);

                // An archived document's receipts come from the archive that holds it.
                TestEnv.Server.Store.Tables["ARCHCARD"].Rows.Add(9002L, 101L, "archive/2023");
                // The archived card's journal row goes into ARCHJOURNALOPER, and ARCHCARD links
                // card 9002 to archive 101.
                Entry(6, DocSendStt.GOVFirstKvt, "Квитанція №1 архівного документа", "ARCHJOURNALOPER", 9002);
                // The final true makes the lookup go through the archive tables. This call queues
                // no dialog handler.
                printed = PdfText(PrintedPdf(() => new DogPrint().PrintOtherDocInfo(false, 9002, PrintDocAddInfo.Receipts, true)));
                Assert.Contains("Квитанція №1 архівного документа", printed);
            });
        }
    }
}
