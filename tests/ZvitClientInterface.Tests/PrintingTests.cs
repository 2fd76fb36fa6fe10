using System;
using System.Diagnostics;
using System.Drawing.Printing;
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
        private static T Field<T>(object obj, string name) =>
            (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(obj);

        private static WinApi.PRINTPAGERANGE R(int from, int to) => new WinApi.PRINTPAGERANGE { nFromPage = from, nToPage = to };

        /// <summary>The pages a PrintingPage walks through with Next until it turns invalid.</summary>
        private static int[] Walk(RtfDocPrint.PrintingPage page)
        {
            var pages = new System.Collections.Generic.List<int>();
            for (page.Next(); !page.Invalid; page.Next())
                pages.Add(page.CurPage);
            return pages.ToArray();
        }

        [Fact]
        public void PrintingPage_SortsReversesCapsAndFiltersOddEven()
        {
            var ranges = new[] { R(7, 5), R(1, 2), R(9, 20) };
            Assert.Equal(new[] { 1, 2, 5, 6, 7, 9, 10 }, Walk(new RtfDocPrint.PrintingPage(ranges, PrintingPages.All) { MaxPage = 10 }));
            Assert.Equal(new[] { 2, 6, 10 }, Walk(new RtfDocPrint.PrintingPage(ranges, PrintingPages.Even) { MaxPage = 10 }));
            Assert.Equal(new[] { 1, 5, 7, 9 }, Walk(new RtfDocPrint.PrintingPage(ranges, PrintingPages.Odd) { MaxPage = 10 }));
            Assert.Equal(new[] { 1 }, Walk(new RtfDocPrint.PrintingPage(new[] { R(0, 0) }, PrintingPages.All)));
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
                    TestEnv.Answer<FormPrintVar>(form =>
                    {
                        Field<UltraCheckEditor>(form, "uchOrig").Checked = false;
                        TestEnv.Answer<MsgBox>(m => { warned = true; m.DialogResult = DialogResult.OK; });
                        Field<Button>(form, "bOK").PerformClick();
                        Assert.True(warned);
                        Assert.True(form.Visible);
                        Field<UltraCheckEditor>(form, "uchCopy").Checked = true;
                        Field<Button>(form, "bOK").PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, f.ShowDialog());
                    Assert.Equal(PrintNaklDocType.Copy, f.DocNaklType);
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
                    Assert.NotNull(f.BackgroundImage);
                    TestEnv.Answer<FormFreeReissueBanner>(form => Field<UltraButton>(form, "ultraButton1").PerformClick());
                    Assert.Equal(DialogResult.OK, f.ShowDialog());
                }
                using (var f = new FormFreeReissueBanner())
                {
                    TestEnv.Answer<FormFreeReissueBanner>(form =>
                    {
                        var click = typeof(Form).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                        click.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 10, 0) });
                        Assert.True(form.Visible);
                        click.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, form.ClientSize.Width - 10, 10, 0) });
                    });
                    Assert.Equal(DialogResult.Cancel, f.ShowDialog());
                }
            });
        }
    }
}
