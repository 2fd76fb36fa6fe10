/*
 * Sends documents to an ERP system through medoc.Library and groups exports into library sessions.
 * Start and End bracket a logical request and may nest: the first Start clears the static state,
 * and the End that brings the count back to zero closes any open session. Within a request,
 * ExportDoc opens a new session only when the document part or print form code changes, exports
 * the XML from DocOperations, and saves any template id the library hands back. LinkERP signals a
 * matching running window before each request and each availability check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DMF.Common;
using DMF.Config;
using ZvitInterface;
using ZvitInterface.RTFDoc;
using ZvitData;
using System.Runtime.InteropServices;
using medoc;
using DMF.Document;
using System.IO;
using Infragistics.Shared.Serialization;
using Infragistics.Win.UltraWinGrid;
using System.Data;
using ZvitClientInterface.Client;

namespace ZvitClientInterface
{
    public static class ExportERP
    {
        private static int _StartCnt = 0;
        /// <summary>
        /// A -1 part together with an empty code means no session is open, so the next ExportDoc
        /// starts one.
        /// </summary>
        private static RTFDocPart _PrevPart = unchecked((RTFDocPart)(-1));
        private static string _PrevCCode = String.Empty;
        /// <summary>
        /// True while StartExport has been called without a matching EndExport.
        /// </summary>
        private static bool _NeedLibStop = false;

        private static void Reset()
        {
            _StartCnt = 0;
            _PrevPart = unchecked((RTFDocPart)(-1));
            _PrevCCode = String.Empty;
            _NeedLibStop = false;
        }

        public static Boolean Available
        {
            get
            {
                LinkERP();
                Dictionary<Guid, string> availList = ERPHelper.GetISPROConnInfo();
                if (availList.Count > 0)
                {
                    return true;
                }
                else
                {
                    return medoc.Library.ExportAvailable();
                }
            }
        }
        /// <summary>
        /// Старт логического запроса для экспорта
        /// </summary>
        public static void Start()
        {
            // Only the outermost Start clears state left by an earlier request.
            if (_StartCnt == 0)
            {
                Reset();
            }
            _StartCnt++;
            LinkERP();
        }
        /// <summary>
        /// Конец логического запроса для экспорта
        /// </summary>
        public static void End()
        {      
            _StartCnt--;
            if (_StartCnt == 0)
            {
                if (_NeedLibStop)
                {
                    medoc.Library.EndExport();
                }
                Reset();
            }
        }

        /// <summary>
        /// For the first top-level window whose class name matches, this sends an empty
        /// WM_COPYDATA, sets the shared flag to 1 and returns false to stop the enumeration.
        /// </summary>
        private static bool EnumEPRWindows(IntPtr hWnd, IntPtr lParam)
        {
            System.Text.StringBuilder className = new System.Text.StringBuilder(250);
            if (WinApi.GetClassName(hWnd, className, 250) != 0) //Если не удалось получить имя окна или окно пустое, класс будет равен пустой строке.
            {
                if (className.ToString().Trim() == "ISPROfoMEDOC")
                {
                    WinApi.COPYDATASTRUCT cds = new WinApi.COPYDATASTRUCT();
                    IntPtr ptrCds = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
                    try
                    {
                        Marshal.StructureToPtr(cds, ptrCds, false);
                        WinApi.SendMessage(hWnd, WinApi.WM_COPYDATA, IntPtr.Zero, ptrCds);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(ptrCds);
                    }
                    Marshal.WriteInt32(lParam, 1);
                    return false;
                }
            }
            return true;
        }
        private static Boolean LinkERP()
        {            
            // The callback receives only an IntPtr, so four unmanaged bytes carry the found flag
            // back; the library's availability result here is discarded.
            IntPtr lParam = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(lParam, 0);
            WinApi.EnumWindows(EnumEPRWindows, lParam);
            medoc.Library.ExportAvailable();
            int linkResult = Marshal.ReadInt32(lParam);
            Marshal.FreeHGlobal(lParam);
            return linkResult != 0;
        }

		/// <summary>
		/// Выгружает документ в XML и посылает данные по документу в ЕРП-медок через ExportDoc
		/// </summary>
		/// <param name="docTypeCode">код формы ЗВІТУ</param>
		/// <param name="cardCode">код документа</param>
		/// <returns>результат экспорта</returns>
		public static int ExportDoc( int docTypeCode, long cardCode )
		{
			IReps rep = DMFEnvironment.GetObject<IReps>();
			ZDocumentImplData docData = rep.OpenDocument( cardCode, true );
			List<ZDocExpItem> result;
            result = DocOperations.ExportToXml(cardCode, true);
            int ccodeId;
            // templId starts equal to ccodeId: an ExchangeDocID of "42" gives 42 for both, and
            // anything non-numeric gives 0. The library may change templId through ref.
            int templId = Int32.TryParse(docData.ExchangeDocID, out ccodeId) ? ccodeId : (ccodeId = 0);


            string printForm;
			ZvitInterface.RTFDoc.RTFDocPart docType;

			// Two form codes export only the main document with the template's own code; every
			// other form sends letterhead, main document and print form, using the template's card
			// code.
			if( docTypeCode == 10100 || docTypeCode == 10101 )
			{
				printForm = docData.FTmpl.FTmplData.CHARCODE;
				docType = RTFDocPart.MainDocument;
			}
            else
			{
                printForm = (docData.FTmpl as ZRTFTemplateImplData).TmplDS.RDCARD[0].CHARCODE;
				docType = RTFDocPart.LetterHead | RTFDocPart.MainDocument | RTFDocPart.PrintForm;
			}
			// Consecutive documents with the same part and print form reuse the open session; a
			// change closes it and starts a new one.
			if( _PrevPart != docType || _PrevCCode != printForm )
			{
				if( _NeedLibStop )
				{
					medoc.Library.EndExport();
				}
				_PrevPart = docType;
				_PrevCCode = printForm;
				medoc.Library.StartExport((int)_PrevPart, _PrevCCode);
				_NeedLibStop = true;
			}

            // Only the first exported item is sent, decoded as Windows-1251 text.
            string fileBody = Encoding.GetEncoding(1251).GetString(result[0].FileBody);
            int exportRes = medoc.Library.ExportDoc((int)docType, printForm, fileBody, true, ref templId);
            if (Globals.InZvit)
            {
                string folder = Path.Combine(ZvitInterface.DataFolders.AppData, "LOG");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllText(Path.Combine(folder, "isPROExportDoc.xml"), fileBody, Encoding.GetEncoding("windows-1251"));
            }
            // A changed id is stored on the document data and saved for this card.
            if (templId != ccodeId)
            {
                docData.ExchangeDocID = templId.ToString();
                rep.SaveExchangeDocId(templId.ToString(), cardCode);
            }

            rep.CloseDocument(cardCode);
			return exportRes;
		}
    }
}
