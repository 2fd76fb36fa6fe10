/*
 * Shows an extended print dialog for a PrintDocument and copies the user's choices back into that
 * document's printer settings. The constructor fills a native PRINTDLGEX block from the document's
 * current settings. The Allow* setters switch option flags in that block. ShowDialog passes the
 * block to an external dialog wrapper, reads the chosen page ranges from unmanaged memory, and
 * then applies the device handles, copies, range kind, duplex and collation to the document.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using static DMF.Common.WinApi;

namespace ZvitClientInterface.Printing
{
  public class PrintDlgEx
  {
    /// <summary>
    /// The dwResultAction value that counts as the user choosing to print; any other value makes
    /// ShowDialog return false.
    /// </summary>
    private const int PD_RESULT_PRINT = 1;

    private PrintDocument _Doc;
    /// <summary>
    /// Built once in the constructor and changed by the Allow* setters; ShowDialog hands the dialog
    /// a pinned pointer to it, so the dialog's results land back in this field.
    /// </summary>
    private PRINTDLGEX _PrintStruct;
    private bool _AllowCurrentPage;
    private bool _AllowSomePages;
    private bool _AllowSelection;
    private PrintingPages _PrintingPagesKind;
    private PRINTPAGERANGE[] _PageRanges;

    public PrintDlgEx(PrintDocument pDoc, IntPtr wndHandle)
    {
      _Doc = pDoc;
      //Убираем из диапазона печатаемых страниц вынужденное указание галки ALLPAGES - разбираемся при Печати сами где
      _Doc.PrinterSettings.FromPage = 0;
      _Doc.PrinterSettings.ToPage = 0;

      _PrintStruct = new PRINTDLGEX();
      _PrintStruct.lStructSize = Marshal.SizeOf(typeof(PRINTDLGEX));
      _PrintStruct.Flags = PrintFlags.ENABLEPRINTTEMPLATE;
      if (_Doc.PrinterSettings.Collate)
        _PrintStruct.Flags |= PrintFlags.COLLATE;
      // Set through the property so that NOSELECTION is added to Flags; the selection option
      // starts out disabled.
      AllowSelection = false;
      _PrintStruct.nCopies = _Doc.PrinterSettings.Copies;

      _PrintStruct.nMinPage = _Doc.PrinterSettings.MinimumPage;
      _PrintStruct.nMaxPage = _Doc.PrinterSettings.MaximumPage;
      // If the settings cannot produce device handles, both stay zero rather than letting the
      // constructor throw.
      try
      {
        _PrintStruct.hDevNames = _Doc.PrinterSettings.GetHdevnames();
        _PrintStruct.hDevMode = _Doc.PrinterSettings.GetHdevmode(_Doc.DefaultPageSettings);
      }
      catch
      {
        _PrintStruct.hDevNames = IntPtr.Zero;
        _PrintStruct.hDevMode = IntPtr.Zero;
      }
      _PrintStruct.hwndOwner = wndHandle;
      _PrintStruct.lpPrintTemplateName = IntPtr.Zero;
    }

    public bool AllowCurrentPage
    {
      get { return _AllowCurrentPage; }
      set
      {
        _AllowCurrentPage = value;
        if (AllowCurrentPage) _PrintStruct.Flags &= ~PrintFlags.NOCURRENTPAGE;
        else _PrintStruct.Flags |= PrintFlags.NOCURRENTPAGE;
      }
    }

    public bool AllowSomePages
    {
      get { return _AllowSomePages; }
      set
      {
        _AllowSomePages = value;
        if (_AllowSomePages) _PrintStruct.Flags &= ~PrintFlags.NOPAGENUMS;
        else _PrintStruct.Flags |= PrintFlags.NOPAGENUMS;
      }
    }

    public bool AllowSelection
    {
      get { return _AllowSelection; }
      set
      {
        _AllowSelection = value;
        if (value) _PrintStruct.Flags &= ~PrintFlags.NOSELECTION;
        else _PrintStruct.Flags |= PrintFlags.NOSELECTION;
      }
    }

    public PrintingPages PrintingPagesKind
    {
      get { return _PrintingPagesKind; }
    }

    public PRINTPAGERANGE[] PageRanges
    {
      get { return _PageRanges; }
    }

    public bool ShowDialog()
    {
      try
      {
        _PrintingPagesKind = PrintingPages.All;
        _PageRanges = null;

        // The dialog may return at most 32 ranges; nMaxPageRanges tells it the capacity of the
        // buffer allocated below.
        const int cMaxPageRanges = 32;
        PRINTPAGERANGE lPageRange = new PRINTPAGERANGE();
        int lSizeOfPageRange = Marshal.SizeOf(typeof(PRINTPAGERANGE));
        IntPtr lPageRanges = Marshal.AllocHGlobal(lSizeOfPageRange * cMaxPageRanges);
        _PrintStruct.nMaxPageRanges = cMaxPageRanges;
        _PrintStruct.nPageRanges = 1;

        // These are the values the constructor zeroed, unless a caller changed them since.
        lPageRange.nFromPage = _Doc.PrinterSettings.FromPage;
        lPageRange.nToPage = _Doc.PrinterSettings.ToPage;

        _PrintStruct.lpPageRanges = lPageRanges;  // то, что будет отображено на странице

        Marshal.StructureToPtr(lPageRange, lPageRanges, false);  // записываем в указатель на память

        miveno.Printing.ZPrintDlgExt lPrint = new miveno.Printing.ZPrintDlgExt();

        int iret = 0;
        int printType = 0;

        unsafe
        {
          // Pinning keeps the pointer valid for the whole native call, even if the object would
          // otherwise move.
          fixed (PRINTDLGEX* pd = &_PrintStruct)
          {
            iret = lPrint.ShowPrintDlg((IntPtr)pd, &printType);  // выводим окно
          }
        }

        _PrintingPagesKind = (PrintingPages)printType;

        if (_PrintStruct.dwResultAction != PD_RESULT_PRINT)
        {
          Marshal.FreeHGlobal(lPageRanges);
          return false; // пользователь закрыл окно
        }

        // If iret is nonzero while the action is print, this block is skipped and the method frees
        // the buffer and returns false.
        if ((iret == 0) && ((_PrintStruct.dwResultAction == PD_RESULT_PRINT)))
        {
          // A zero count still gets a one-element array, so that index 0 can always be filled from
          // the buffer.
          if (_PrintStruct.nPageRanges > 0)
            _PageRanges = new PRINTPAGERANGE[_PrintStruct.nPageRanges];
          else
            _PageRanges = new PRINTPAGERANGE[1];
          _PageRanges[0] = (PRINTPAGERANGE)Marshal.PtrToStructure(lPageRanges, typeof(PRINTPAGERANGE));
          // When both ends of the first range are nonzero and CURRENTPAGE is set together with any
          // other bit (which makes Flags larger than CURRENTPAGE alone), current-page is replaced
          // by selection.
          if ((_PageRanges[0].nFromPage != 0 && _PageRanges[0].nToPage != 0) && ((_PrintStruct.Flags & PrintFlags.CURRENTPAGE) != 0) && (_PrintStruct.Flags > PrintFlags.CURRENTPAGE))
          {
            _PrintStruct.Flags &= ~PrintFlags.CURRENTPAGE;
            _PrintStruct.Flags |= PrintFlags.SELECTION;
          }
          UpdatePrinterSettings(_PrintStruct.hDevMode, _PrintStruct.hDevNames, (Int16)_PrintStruct.nCopies, _PrintStruct.Flags, _Doc.PrinterSettings, _Doc.DefaultPageSettings);
          bool PrintToFile = ((_PrintStruct.Flags & PrintFlags.PRINTTOFILE) != 0);
          _Doc.PrinterSettings.PrintToFile = PrintToFile;
          IntPtr lTemp = lPageRanges;
          // Ranges are packed one after another. For example, with nPageRanges = 3, index 1 is
          // read at base + size and index 2 at base + 2·size.
          for (int i = 1; i < _PrintStruct.nPageRanges; i++)
          {
            lTemp = (IntPtr)(lTemp.ToInt64() + Marshal.SizeOf(typeof(PRINTPAGERANGE)));
            _PageRanges[i] = (PRINTPAGERANGE)Marshal.PtrToStructure(lTemp, typeof(PRINTPAGERANGE));
          }
          _Doc.PrinterSettings.FromPage = _PageRanges[0].nFromPage;
          _Doc.PrinterSettings.ToPage = _PageRanges[0].nToPage;
          _Doc.PrinterSettings.Collate = (_PrintStruct.Flags & PrintFlags.COLLATE) == PrintFlags.COLLATE;
        }

        Marshal.FreeHGlobal(lPageRanges);
        return ((iret == 0) && (_PrintStruct.dwResultAction == PD_RESULT_PRINT));
      }
      catch
      {
      }
      return false;
    }

    private void UpdatePrinterSettings(IntPtr hDevMode, IntPtr hDevNames, Int16 copies, PrintFlags flags, PrinterSettings settings, PageSettings pageSettings)
    {
      try
      {
        // настройки для текущего принтера
        settings.SetHdevmode(hDevMode);
        settings.SetHdevnames(hDevNames);
        if (pageSettings != null)
          pageSettings.SetHdevmode(hDevMode);
        // получаем обратно от принтера количество копий и записываем
        // но только если они не были введены здесь же, в диалоге
        if (settings.Copies == 1)
          settings.Copies = copies;
        // The PrintRange enum values match the dialog's range flag bits, so the cast works; the
        // mask drops every other flag.
        settings.PrintRange = (PrintRange)(flags) & (PrintRange.CurrentPage | PrintRange.Selection | PrintRange.SomePages | PrintRange.AllPages);

        if (hDevMode != IntPtr.Zero)
        {
          IntPtr pDevMode = GlobalLock(hDevMode);

          try
          {
            DEVMODE mode = (DEVMODE)Marshal.PtrToStructure(pDevMode, typeof(DEVMODE));
            // Only values that Duplex defines are copied. For example, dmDuplex 2 maps to
            // Duplex.Vertical, and an undefined value leaves settings.Duplex as it was.
            if (Enum.IsDefined(typeof(System.Drawing.Printing.Duplex), (int)mode.dmDuplex))
            {
              settings.Duplex = (System.Drawing.Printing.Duplex)(int)mode.dmDuplex;
            }
          }
          finally
          {
            // Unlocking in finally balances GlobalLock even when PtrToStructure throws.
            GlobalUnlock(hDevMode);
          }
        }
      }
      catch
      {
      }
    }
  }
}
