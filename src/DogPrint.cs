/*
 * Prints either a document model or plain text held in a RichTextBox, and shares the printer
 * choice and page ranges across instances through static fields. The RichTextBox constructors hook
 * BeginPrint and PrintPage, so PrintDocument.Print drives Doc_PrintPage. That handler draws
 * successive character ranges through EM_FORMATRANGE until the text and every requested copy are
 * done. The ZDocumentImplData constructor leaves those events unhooked, and Print hands that job
 * to RtfDocPrint, choosing the branch by whether _Text is null. PrintKVT and PrintProtocol put
 * journal or protocol text into a new RichTextBox and then call Print.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.InteropServices;
using ZvitInterface;
using ZvitInterface.Archive;

using DMF.Common;
using DMF.Document;
using DMF.Config;

using ICSharpCode.SharpZipLib.Zip;
using ZvitShared.Helpers;
using ZvitData;
using ZvitClientInterface.Client;

namespace ZvitClientInterface
{
    public partial class DogPrint : IDisposable
    {
        /// <summary>
        /// Mirrors the Win32 CHARRANGE layout used by EM_FORMATRANGE; these structs are copied byte
        /// for byte into unmanaged memory, so their field order must match the native ones.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CHARRANGE
        {
            public int cpMin;
            public int cpMax;
        }

        /// <summary>
        /// rc is the area to draw into and rcPage is the whole page, both in twips.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public CHARRANGE chrg;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Each constructor copies these settings into its new PrintDocument, and ShowPrintDialog
        /// replaces them after the user accepts, so one choice carries over to later prints and
        /// batch prints.
        /// </summary>
        public static PrinterSettings _PrinterSettings;
        /// <summary>
        /// страницы для печати при "пакетной печати"
        /// </summary>
        public static WinApi.PRINTPAGERANGE[] _Ranges;
        /// <summary>
        /// Print resets this to All outside a batch print; RtfDocPrint receives it together with
        /// _Ranges.
        /// </summary>
        public static Printing.PrintingPages _PagesKind;
        /// <summary>
        /// признак "пакетной печати"
        /// </summary>
        public static Boolean _GroupPrint;
        private PrintDocument _Doc;

        private RichTextBox _Text;
        /// <summary>
        /// Index of the first character not yet printed; Doc_PrintPage advances it one page at a
        /// time.
        /// </summary>
        private int _CheckPrint;
        private bool needPrintDlg;
        private RTFDocument DocImpl;
        private const string HIDDEN_DESCRIPTOR = "hidden";
        private const string ALIGNSPLIT_DESCRIPTOR = "alignsplit";
        private Dictionary<int, string> _HiddenFieldMapping = new Dictionary<int, string>();
        private Dictionary<int, string> _SplitedTxtFields = new Dictionary<int, string>();
        /// <summary>
        /// Copies still to print in the RichTextBox path, counted down once per pass through the
        /// text.
        /// </summary>
        private short _copyRemainToPrint;
        public static int _TransPrintCounter = 0;
        /// <summary>
        /// Converts PrintPageEventArgs bounds, given in hundredths of an inch, to the twips
        /// EM_FORMATRANGE expects (1440 per inch / 100); a bound of 1000 becomes 14400 twips.
        /// </summary>
        private const double anInch = 14.4;
        private const int WM_USER = 0x0400;
        private const int EM_FORMATRANGE = 0x0400 + 57;

        /// <summary>
        /// Settings left by an earlier dialog are applied first; a non-null printerSettings then
        /// overrides them and turns the dialog off, while null makes Print ask the user. _PageCnt
        /// stays 0, so Print assumes 9999 pages.
        /// </summary>
        public DogPrint(RichTextBox text, PrinterSettings printerSettings)
        {
            _Text=text;

            _Doc = new PrintDocument();
				if (_PrinterSettings != null)
				{
					try
					{
						_Doc.PrinterSettings = _PrinterSettings;
						_Doc.DefaultPageSettings = _PrinterSettings.DefaultPageSettings;
						_Doc.PrinterSettings.MaximumPage = 9999;
					}
					catch (Exception ex)
					{
						Logger.LogException("DogPrint", 
							ex);
					}
				}
            // Hooking these events is what lets _Doc.Print in Print call back into this instance;
            // without them the RichTextBox path prints nothing.
            _Doc.BeginPrint +=
                new PrintEventHandler(this.Doc_BeginPrint);
            _Doc.PrintPage +=
                new PrintPageEventHandler(this.Doc_PrintPage);

            if (printerSettings != null)
            {
                _Doc.PrinterSettings = printerSettings;
                needPrintDlg = false;
            }
            else
            {
                needPrintDlg = true;
            }
        }
        public DogPrint() : this(null, null) { }
        public DogPrint(RichTextBox text) : this(text, null) { }

        /// <summary>
        /// _Text stays null, which routes Print to RtfDocPrint; a selectedPage value enables the
        /// current-page choice in the dialog.
        /// </summary>
        public DogPrint(ZDocumentImplData implData, int pageCnt, bool needPrintDlg=false, int? selectedPage = null)
        {
            _DocImplData = implData;
            _Doc = new PrintDocument();
            _PageCnt = pageCnt;
            _SelectedPage = selectedPage;
			if (_PrinterSettings != null)
			{
				try
				{
					_Doc.PrinterSettings = _PrinterSettings;
					_Doc.DefaultPageSettings = _PrinterSettings.DefaultPageSettings;
					_Doc.PrinterSettings.MaximumPage = 9999;
				}
				catch (Exception ex)
				{
					Logger.LogException("DogPrint",
						ex);
				}
			}
            DocImpl = implData.GetDocumentInstance() as RTFDocument;
            if (implData != null && !string.IsNullOrEmpty(implData.FDocumentName))
            {
                _Doc.DocumentName = implData.FDocumentName;
            }
            else
            {
                _Doc.DocumentName = string.Empty;
            }
            this.needPrintDlg = needPrintDlg;
        }

        /// <summary>
        /// Reads, through reflection, the non-public field under which a field-like event stores
        /// its delegate. It returns the invocation list when handlers are attached, null when the
        /// field holds no delegate, and an empty array when no field has that name. GetFields does
        /// not return private fields of base classes, so an event declared in a base class falls
        /// into the last case.
        /// </summary>
        public Delegate[] GetEventSubscribers(object target, string eventName)
        {
            foreach (FieldInfo fieldInfo in target.GetType().GetFields(
                BindingFlags.Instance | 
                BindingFlags.Static | 
                BindingFlags.NonPublic | 
                BindingFlags.FlattenHierarchy))
            {
                if (fieldInfo.Name == eventName)
                {
                    Delegate eventDelegate = fieldInfo.GetValue(target) as Delegate;
                    if (eventDelegate != null)
                    {
                        return eventDelegate.GetInvocationList();
                    }
                    return null;
                }
            }
            return new Delegate[]{};
        }

        /// <summary>
        /// The dialog is owned by the main window, or by the process main window when there is
        /// none. On OK, the chosen ranges, range kind and printer settings go into the static
        /// fields for later instances; on cancel, Print does nothing.
        /// </summary>
        private bool ShowPrintDialog(int maxPage)
        {
            _Doc.PrinterSettings.MaximumPage = maxPage;
            Printing.PrintDlgEx dlg = new Printing.PrintDlgEx(_Doc,
                Globals.MainWindow != null
                    ? Globals.MainWindow.Win32Window.Handle
                    : System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            dlg.AllowCurrentPage = _SelectedPage.HasValue;
            dlg.AllowSomePages = true;
            if (dlg.ShowDialog())
            {
                _Ranges = dlg.PageRanges;
                _PagesKind = dlg.PrintingPagesKind;
                _PrinterSettings = _Doc.PrinterSettings;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Outside a batch print, the ranges are reset to page 1 with kind All; during a batch, the
        /// values left by an earlier dialog are used and no dialog is shown.
        /// </summary>
        public void Print()
        {
            if (!_GroupPrint)
            {
                _Ranges = new WinApi.PRINTPAGERANGE[1]{
                    new WinApi.PRINTPAGERANGE { nFromPage = 1, nToPage = 1}
                };
                _PagesKind = Printing.PrintingPages.All;
            }
            int maxPage = _PageCnt > 0 ? _PageCnt : 9999;
            if (!needPrintDlg || _GroupPrint || ShowPrintDialog(maxPage))
            {
                // Only the first range is adjusted: all pages of a 5-page document gives 1 to 5,
                // and in a batch a range of 2 to 10 on 4 pages is cut to 2 to 4.
                if (_Doc.PrinterSettings.PrintRange == PrintRange.AllPages)
                {
                    _Ranges[0].nFromPage = 1;
                    _Ranges[0].nToPage = maxPage;
                }
                else if (_GroupPrint && _Ranges[0].nToPage > _PageCnt)
                {
                    _Ranges[0].nToPage = _PageCnt;
                }


                // RtfDocPrint gets the PrintDocument, the ranges and the global sign and stamp
                // image flags, and it is disposed once printing returns.
                if (_Text == null)
                {
                    using (RtfDocPrint print =
                        new RtfDocPrint(_DocImplData, _PageCnt,
                            _Doc, _Ranges, _PagesKind, ZvitClientInterface.Client.Globals.PrintSignImages,
                            ZvitClientInterface.Client.Globals.PrintStampImages, _SelectedPage))
                    {
                        print.Print();
                    }
                }
                else
                {
                    // The job is sent as one copy while Doc_PrintPage repeats the text
                    // _copyRemainToPrint times; the user's count is then put back. With 3 copies
                    // of two-page text, the job holds six pages.
                    short remaindCopyCnt = _copyRemainToPrint = _Doc.PrinterSettings.Copies;
                    _Doc.PrinterSettings.Copies = 1;
                    _Doc.Print();
                    _Doc.PrinterSettings.Copies = remaindCopyCnt;
                }
            }
        }

        /// <summary>
        /// When the returned position is still short of the text length, the same copy continues.
        /// Otherwise a copy is finished, and if copies remain, the position restarts at 0. Any
        /// exception ends the job after this page and is not rethrown.
        /// </summary>
        private void Doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                _CheckPrint = Print(_CheckPrint, _Text.TextLength, e);
                if (_CheckPrint < _Text.TextLength)
                    e.HasMorePages = true;
                else
                {
                    _copyRemainToPrint--;
                    if (_copyRemainToPrint == 0)
                        e.HasMorePages = false;
                    else
                    {
                        e.HasMorePages = true;
                        _CheckPrint = 0;
                    }
                }
            }
            catch
            {
                e.HasMorePages = false;
            }
        }
        private void Doc_BeginPrint(object sender, PrintEventArgs e)
        {
            _CheckPrint = 0;
            //Checking print begins at 0
        }
        /// <summary>
        /// Returns the index of the next character to print: the last character that fitted on this
        /// page, plus one.
        /// </summary>
        private int Print(int charFrom, int charTo, PrintPageEventArgs e)
        {
            RECT rectToPrint;
            // Top and left are fixed twip values, not taken from the margins; bottom and right
            // come from the margin bounds.
            rectToPrint.Top = 849;
            rectToPrint.Bottom = (int)(e.MarginBounds.Bottom * anInch);
            rectToPrint.Left = 1137;
            rectToPrint.Right = (int)(e.MarginBounds.Right * anInch);

            RECT rectPage;
            rectPage.Top = (int)(e.PageBounds.Top * anInch);
            rectPage.Bottom = (int)(e.PageBounds.Bottom * anInch);
            rectPage.Left = (int)(e.PageBounds.Left * anInch);
            rectPage.Right = (int)(e.PageBounds.Right * anInch);

            // The Graphics object cannot be drawn through until ReleaseHdc below gives the device
            // context back.
            IntPtr hdc = e.Graphics.GetHdc();

            FORMATRANGE fmtRange;
            fmtRange.chrg.cpMax = charTo; //Indicate character from to character to 
            fmtRange.chrg.cpMin = charFrom;
            fmtRange.hdc = hdc;                    //Use the same DC for measuring and rendering
            fmtRange.hdcTarget = hdc;

            fmtRange.rc = rectToPrint;              //Indicate the area on page to print
            fmtRange.rcPage = rectPage;             //Indicate size of page

            IntPtr wparam = IntPtr.Zero;
            wparam = new IntPtr(1);

            /* Allocate the FORMATRANGE structure in memory */
            IntPtr lparam = IntPtr.Zero;
            // SendMessage takes the struct by pointer, so it is copied to unmanaged memory and
            // freed once the synchronous call returns.
            lparam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fmtRange));
            Marshal.StructureToPtr(fmtRange, lparam, false);


            int res2 = WinApi.SendMessage(_Text.Handle, EM_FORMATRANGE, wparam, lparam);

            Marshal.FreeCoTaskMem(lparam);

            e.Graphics.ReleaseHdc(hdc);
            return res2;
        }
        public void PrintOtherDocInfo(long cardcode, PrintDocAddInfo printAddInfo)
        {
            PrintOtherDocInfo(false, cardcode, printAddInfo);
        }
        public void PrintOtherDocInfo(bool needPrintDlg, long cardcode, PrintDocAddInfo printAddInfo)
        {
            PrintOtherDocInfo(needPrintDlg, cardcode, printAddInfo, false);
        }
        /// <summary>
        /// Rows come from the archive or from the live repository. Each row whose OPERTYPE is in
        /// docSttAry adds the text parsed from its log data on a new line. The result is printed
        /// through the RichTextBox path. No archive path, or no text found, prints nothing.
        /// </summary>
        private void PrintKVT(DocSendStt[] docSttAry, 
            bool needPrintDlg, long cardcode, bool fromArchive)
        {
            DocJournalDS.CARDJOURNALOPERDataTable dt = null;
            if (fromArchive)
            {
                IArchive archive = 
                    DMFEnvironment.GetObject<IArchive>();
                bool dfExists = true;
                archive.pathConn = archive.GetPathforDoc(cardcode, ref dfExists);
                if (!string.IsNullOrEmpty(archive.pathConn))
                {
                    dt = archive.GetCardJournalOper(cardcode, true);
                }            
            }
            else
            {
                dt = ObjHelper.GetReps.GetCardJournalWithoutDataLite(cardcode);
            }
            string protoText = null;
            if (dt != null)
            {
                long formCode = 0;
                if (fromArchive)
                {
                    IRDHistory rdHist = DMFEnvironment.GetObject<IRDHistory>();
                    RepDS.CARDDataTable cardTable = rdHist.GetRDCard_History(cardcode);
                    if (cardTable != null && cardTable.Rows.Count > 0)
                    {
                        formCode = cardTable[0].IsFORMNull() ? 0 : Convert.ToInt64(cardTable[0].FORM);
                    }
                }
                else
                {
                    formCode = ObjHelper.GetReps.GetFormCodeByCardCode(cardcode);
                }

                if (Globals.InteropMode == PrgInteropMode.ERPmedoc || NaklFunction.IsWaybill1(formCode) || NaklFunction.IsWaybill2(formCode)) //В ЕРПмедок и в накладных ід2, повідммлення у прогресі годівлі даних надходять у зворотньому порядку
                {
                    // Sorting a view does not reorder the table, so the sorted copy is merged back
                    // into the emptied table, and the loop meets rows from the highest code down.
                    DataView dv = dt.DefaultView;
                    dv.Sort = "code desc";
                    DataTable sortedDt = dv.ToTable();
                    dt.Clear();
                    dt.Merge(sortedDt);
                }
                foreach (DocJournalDS.CARDJOURNALOPERRow row in dt)
                {
                    if (Array.IndexOf(docSttAry, (DocSendStt)row.OPERTYPE) >= 0)
                    {
                        byte[] logData = null;
                        if (fromArchive)
                        {
                            logData = row.IsDATAFILENull() ? null : row.DATAFILE;                            
                        }
                        else
                        {
                            logData = ObjHelper.GetReps.GetCardJournalData(row.CODE);
                        }
                        if (logData != null)
                        {
                            string filename = null;
                            string protoPath = null;
                            ZvitShared.MessageParsing.DocOpParser.ParseOpBlock(logData, Globals.InteropMode == PrgInteropMode.ERPmedoc, ref filename, ref protoPath);
                            DocSendStt status = (DocSendStt)(row.IsOPERTYPENull() ? Int16.MaxValue : row.OPERTYPE);
                            string receivedInfo = DocPropsHelperCom.GetDocKVTInfo(formCode, protoPath, status);
                            // A queued row without receipt text gets a plain receipt built from
                            // the stored file name and, when present, the file name parsed from
                            // the log data.
                            if (status == DocSendStt.InErpQeue && string.IsNullOrEmpty(receivedInfo))
                            {
                                StringBuilder sbQueueInfo = new StringBuilder();
                                sbQueueInfo.AppendLine("Квитанція");
                                sbQueueInfo.AppendLine();
                                string FileName = row.IsFILENAMENull() ? string.Empty : row.FILENAME;
                                sbQueueInfo.AppendLine("Ім'я файлу:");
                                sbQueueInfo.AppendLine(FileName);
                                sbQueueInfo.AppendLine();
                                if (!String.IsNullOrEmpty(filename)) sbQueueInfo.AppendLine(filename);
                                receivedInfo = sbQueueInfo.ToString();
                            }
                            if (!String.IsNullOrEmpty(receivedInfo)) protoPath = receivedInfo;
                            if (!String.IsNullOrEmpty(protoPath))
                            {
                                if (protoText == null)
                                {
                                    protoText = protoPath;
                                }
                                else
                                {
                                    protoText += Environment.NewLine + protoPath;
                                }
                            }
                        }
                        // Once a matching RecIACKStatus row is handled, later rows are not read:
                        // with rows A, B, a RecIACKStatus row and C, C is skipped.
                        if ((DocSendStt)row.OPERTYPE == DocSendStt.RecIACKStatus) //Данные в статус приняты. На этом цикл закончен
                            break;
                    }
                }
                if (!String.IsNullOrEmpty(protoText))
                {
                    // The control is never shown; reading its Handle while rendering creates the
                    // native control.
                    RichTextBox protocol = new RichTextBox();
                    protocol.Text = protoText;
                    _Text = protocol;
                    this.needPrintDlg = needPrintDlg;
                    this.Print();
                }
            }
        }

        /// <summary>
        /// Печать протокола проверки(файл) - предназначен для печати из предварительного просмотра
        /// </summary>
        /// <param name="protoText">
        /// Содержимое протокола проверки
        /// </param>
        /// <param name="needPrintDlg">
        /// Отображать диалог печати?
        /// </param>
        public void PrintProtocol(string protoText, bool needPrintDlg)
        {
            if (!string.IsNullOrEmpty(protoText))
            {
                RichTextBox protocol = new RichTextBox();
                protocol.Text = protoText;
                _Text = protocol;
                this.needPrintDlg = needPrintDlg;
                this.Print();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Removing handlers that were never added, as with the ZDocumentImplData constructor, has
        /// no effect.
        /// </summary>
        public void Dispose()
        {
            if (_Doc != null)
            {
                _Doc.PrintPage -= Doc_PrintPage;
                _Doc.BeginPrint -= Doc_BeginPrint;
            }
        }

        #endregion

        private ZvitInterface.ZDocumentImplData _DocImplData;
        private int _PageCnt;
        private int? _SelectedPage;
    }
}
