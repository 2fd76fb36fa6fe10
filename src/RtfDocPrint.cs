/*
 * Prints an RTF-based document through a PrintDocument and handles copies and page selection
 * itself. Print saves the printer's copy count and collate flag, sets copies to one so the driver
 * sends each page once, and restores both afterwards. On each PrintPage event the handler renders
 * the document on first use, takes the next page number from a nested PrintingPage cursor over the
 * user's page ranges, and draws that page's bitmap. Collated output repeats the whole range once
 * per copy and may add a blank sheet on duplex printers, while uncollated output repeats each page
 * before moving on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DMF.Common;
using static DMF.Common.WinApi;
using DMF.Document;
using DMF.DocEngine;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Shared;
using ZvitClientInterface.Client;
using ZvitClientInterface.Printing;
using ZvitInterface;
using ZvitShared.DocumentEngine;
using ZvitShared.Helpers;
using Infragistics.Documents.Excel;

namespace ZvitClientInterface
{
    public class RtfDocPrint : IDisposable
    {
        private PrintDocument _PrintDoc;
        private bool _IsValid;
        private WinApi.PRINTPAGERANGE[] _PageRanges;
        private PrintingPages _PrintingPagesKind;
        private PrintingPage _Page;
        private int _CurCopy;
        private bool _PrintBlankPage;
        private int _Copies;
        private bool _Collate;
        private int? _SelectedPage;
        private Renderer _Render;
        private int _PageCnt;
        private readonly ZDocumentImplData _DocImplData;
        private readonly bool _PrintSignImages;
        private readonly bool _PrintStatusStamps;

        public bool IsValid { get { return _IsValid; } }

        #region Printing Page
        /// <summary>
        /// A lookahead cursor over page numbers: CurPage is the page to print now, NextPage the one
        /// already fetched, and HasNext turns false once no later page exists. The single-page
        /// constructor has no ranges, so its first Next keeps that page and ends the sequence.
        /// </summary>
        public class PrintingPage
        {
            private WinApi.PRINTPAGERANGE[] _PageRanges;
            private PrintingPages _PagesKind;
            private int _CurPage = -1;
            private int _NextPage = -1;
            private int _MaxPage = -1;
            private IEnumerator<int> _Enumerator;
            private bool _HasNext;
            private int _PagesCnt;

            public int MaxPage
            {
                get { return _MaxPage; }
                set { _MaxPage = value; }
            }


            public bool HasNext { get { return _HasNext; } }
            public int NextPage { get { return _NextPage; } }
            public int CurPage { get { return _CurPage; } }
            public bool Invalid { get { return _CurPage < 0; } }
            public int PagesCnt { get { return _PagesCnt; } }

            public PrintingPage(WinApi.PRINTPAGERANGE[] ranges, PrintingPages pagesKind)
            {
                _PageRanges = ranges;
                _PagesKind = pagesKind;
                _HasNext = true;
            }

            public PrintingPage(int page)
            {
                _CurPage = page;
                _NextPage = page;
                _HasNext = true;
            }

            /// <summary>
            /// Ranges are sorted by their lower end and each is walked from low to high, whichever
            /// order its ends are in, capped at MaxPage when that is positive. Odd or Even drops
            /// the other parity. Example: ranges 5-3 and 1-2 with Odd and MaxPage 4 yield 1, then
            /// 3.
            /// </summary>
            public IEnumerable<int> ActualPageRange()
            {
                var ranges = new List<WinApi.PRINTPAGERANGE>();
                ranges.AddRange(_PageRanges);
                ranges.Sort((x, y) =>
                {
                    var xFrom = Math.Min(x.nFromPage, x.nToPage);
                    var yToFrom = Math.Min(y.nFromPage, y.nToPage);
                    return xFrom.CompareTo(yToFrom);
                });
                foreach (WinApi.PRINTPAGERANGE range in ranges)
                {
                    var maxPage = Math.Max(range.nToPage, range.nFromPage);
                    if (_MaxPage > 0)
                        maxPage = Math.Min(_MaxPage, maxPage);
                    for (int page = Math.Min(range.nToPage, range.nFromPage); page <= maxPage; page++)
                    {
                        // Pages below 1 are skipped, except that a range whose top is 0 or less
                        // yields page 1 at most once, and not at all when only even pages are
                        // wanted.
                        if (page < 1)
                            if (maxPage > 0)
                                continue;
                            else
                                page = 1;
                        if (page%2 == 0)
                            if (_PagesKind == PrintingPages.Odd)
                                continue;
                            else;
                        else
                            if (_PagesKind == PrintingPages.Even)
                                continue;
                        yield return page;
                        if (maxPage == 0)
                            break;
                    }
                }
            }

            public void Reset()
            {
                _Enumerator = ActualPageRange().GetEnumerator();
                _CurPage = -1;
                _NextPage = -1;
                _PagesCnt = 0;
                _HasNext = true;
            }

            /// <summary>
            /// The page fetched last time becomes current and one more is pulled; the first call
            /// pulls two. PagesCnt counts pages pulled from the enumerator. Example for pages 1-3:
            /// calls give current 1, 2 and 3, with HasNext false after the third, and a fourth call
            /// sets CurPage to -1, which Invalid reports.
            /// </summary>
            public void Next()
            {
                _CurPage = _HasNext ? _NextPage : -1;
                if (_PageRanges == null)
                {
                    _HasNext = false;
                    return;
                }
                if (!_HasNext)
                    return;
                if (_Enumerator == null)
                    _Enumerator = ActualPageRange().GetEnumerator();
                if (_Enumerator.MoveNext())
                {
                    _PagesCnt++;
                    if (_NextPage < 0)
                    {
                        _CurPage = Convert.ToInt32(_Enumerator.Current);
                        if (_Enumerator.MoveNext())
                        {
                            _PagesCnt++;
                            _NextPage = Convert.ToInt32(_Enumerator.Current);
                        }
                        else
                            _HasNext = false;
                    }
                    else
                        _NextPage = Convert.ToInt32(_Enumerator.Current);
                }
                else
                    _HasNext = false;
            }
        }
        #endregion Printing Page

        /// <summary>
        /// The PrintPage subscription makes every print of the passed document run through this
        /// object; pageCnt is replaced by the rendered count before the cursor uses it.
        /// </summary>
        public RtfDocPrint(ZDocumentImplData docData, int pageCnt, PrintDocument doc, WinApi.PRINTPAGERANGE[] ranges, PrintingPages pagesKind, bool printSignImages, bool printStatusStamps, int? selectedPage = null)
        {
            _DocImplData = docData;
            _PageCnt = pageCnt;
            _PrintDoc = doc;
            _PrintDoc.PrintPage += _PrintDoc_PrintPage;
            _PageRanges = ranges;
            _PrintingPagesKind = pagesKind;
            _IsValid = true;
            _SelectedPage = selectedPage;
            _PrintSignImages = printSignImages;
            _PrintStatusStamps = printStatusStamps;
        }

        public void Print()
        {
            _CurCopy = 0;
            _Page = null;
            _PrintBlankPage = false;
            _Copies = _PrintDoc.PrinterSettings.Copies;
            _Collate = _PrintDoc.PrinterSettings.Collate;
            // The handler repeats pages itself, so the driver gets one copy; the saved values are
            // restored even after a print error, which is shown rather than rethrown.
            _PrintDoc.PrinterSettings.Copies = 1;
            try
            {
                _PrintDoc.Print();
            }
            catch(Exception e)
            {
                MsgBox.Show("Сталася помилка під час друку:" + Environment.NewLine + e.Message, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            _PrintDoc.PrinterSettings.Copies = (short)_Copies;
            _PrintDoc.PrinterSettings.Collate = _Collate;
        }
        private PrintingPage GetFirstPage()
        {
            // With a current-page range the selected page is used when one is given; otherwise the
            // cursor walks the stored ranges capped at the page count.
            return _PrintDoc.PrinterSettings.PrintRange == PrintRange.CurrentPage ? _SelectedPage.HasValue ? new PrintingPage(_SelectedPage.Value) : GetPrintingPage() : GetPrintingPage();
        }
        /// <summary>
        /// Processes print events. 
        /// </summary>     
        private void _PrintDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (_Render == null)
                InitializeRender(e);
            if (_PrintBlankPage)
            {
                _PrintBlankPage = false;
                e.HasMorePages = true;
                return;
            }
            e.HasMorePages = true;
            // On the first event, collated mode starts copy 1 and leaves the first fetch to the
            // Next below. Uncollated mode fetches here and leaves _CurCopy at 0, so the increment
            // below makes this copy 1.
            if (_Page == null)
                if (_Collate)
                {
                    _CurCopy = 1;
                    _Page = GetFirstPage();
                }
                else
                {
                    _Page = GetFirstPage();
                    _Page.Next();
                }
            // The collated branch advances one page per event. Once the cursor has passed its last
            // page (Invalid), the next copy starts from a new cursor. When the last page is
            // current and an odd number of pages was pulled on a duplex printer, a blank sheet
            // follows so the next copy starts on a fresh sheet.
            if (_Collate)
            {
                _Page.Next();
                _PrintBlankPage = false;
                if (!_Page.HasNext)
                    if (_Page.Invalid)
                    {
                        _CurCopy++;
                        _Page = GetFirstPage();
                        _Page.Next();
                    }
                    else
                        if ((_Page.PagesCnt % 2 == 1) && (_PrintDoc.PrinterSettings.Duplex != Duplex.Simplex) && (_PrintDoc.PrinterSettings.Duplex != Duplex.Default))
                            _PrintBlankPage = true;
            }
            else
                if (++_CurCopy > _Copies)
                {
                    _CurCopy = 1;
                    _Page.Next();
                }
            // Example, collated, two copies of pages 1-2: events print 1, 2, then a new cursor
            // gives 1 with _CurCopy 2, and the fourth event prints 2 and ends the job.
            if (_CurCopy >= _Copies && !_Page.HasNext)
                e.HasMorePages = false;

            // Draw takes a zero-based page index; only the first rendered bitmap is used, and it
            // is disposed after drawing.
            _Render.Draw(_Page.CurPage < 0 ? 0 : _Page.CurPage - 1, 1);
            var size = _Render.Pages[_Page.CurPage - 1].PageSize;
            var srcrect = new Rectangle((int)size.MarginLeft, (int)size.MarginTop,(int)(size.PaperWidth - size.MarginLeft), (int)(size.PaperHeight - size.MarginTop));

            var gr = e.Graphics;
            var gs = gr.Save();
            try
            {
                // When the sheet's orientation differs from the page's, the output is rotated 90
                // degrees and shifted by the page's printable height. The offsets turn device
                // pixels into hundredths of an inch through the printer DPI and subtract the hard
                // margins.
                if (e.PageSettings.Landscape != ((size.PaperWidth > size.PaperHeight)))
                {
                    gr.TranslateTransform(((size.PaperHeight - size.MarginTop) / e.Graphics.DpiX) * 100, 0);
                    gr.RotateTransform(90);
                }
                gr.DrawImage(_Render.RenderedBitmaps[0], ((size.MarginLeft / e.Graphics.DpiX) * 100) - e.PageSettings.HardMarginX,
                                                (size.MarginTop / e.Graphics.DpiY) * 100 - e.PageSettings.HardMarginY, srcrect, GraphicsUnit.Pixel);
            }
            finally
            {
                gr.Restore(gs);
            }

            _Render.RenderedBitmaps[0].Dispose();
        }

        /// <summary>
        /// Builds the value provider with signature images, QR images and, only when FillSigner is
        /// on and ShowSigner is off, signer descriptions. It then loads the document's RTF schema
        /// into a print-mode, read-only Renderer at the printer's horizontal DPI and renders every
        /// page once; the rendered page count becomes the cursor's MaxPage.
        /// </summary>
        private void InitializeRender(PrintPageEventArgs e)
        {
            var docInst = _DocImplData.GetDocumentInstance() as RTFDocument;
            FormattedValuesProviderBase provider = new FormattedValuesProviderVDoc(true, _DocImplData, docInst);
            provider.PrintSignImages = _PrintSignImages;
            provider.PrintStatusStamps = _PrintStatusStamps;
            var imagesList = new RtfDocImages(Globals.Ctx, _DocImplData.FCardCode, _DocImplData, false);
            imagesList.RefreshImages();
            var imageSigns = imagesList.PrepareForDisplay();
            provider.SignerImages = imageSigns;
            if (Globals.FillSigner && !Globals.ShowSigner)
                provider.SignsDescription = imagesList.SignersInfo;
            provider.SignQRImageList = imagesList.SignQRImageList;
            provider.FillTempStorage();
            _Render = new Renderer();
            //Обов'язкові параметри для друку
            _Render.ForPrint = true;
            _Render.ReadOnly = true;
            using (System.IO.StringReader srSchema = new System.IO.StringReader(docInst.RTFReport.RTFShema))
                _Render.LoadTemplate(provider, srSchema, (int)e.Graphics.DpiX);
            _Render.Render();
            _PageCnt = _Render.PageCount;
        }

        public PrintingPage GetPrintingPage()
        {
            return new PrintingPage(_PageRanges, _PrintingPagesKind)
                {
                    MaxPage = _PageCnt
                };
        }

        #region IDisposable Members
        /// <summary>
        /// Releases only the renderer; the PrintDocument passed in is not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (_Render != null)
                _Render.Dispose();
        }
        #endregion //IDisposable Members

    }
}
