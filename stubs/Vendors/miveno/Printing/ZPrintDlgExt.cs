// Stands in for the print dialog helper (miveno.Printing.ZPrintDlgExt, a native wrapper of comdlg32 PrintDlgEx with an odd/even pages choice): a plain WinForms print dialog that fills the caller's PRINTDLGEX.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace miveno.Printing
{
    public class ZPrintDlgExt
    {
        private const uint PD_SELECTION = 0x1, PD_PAGENUMS = 0x2, PD_COLLATE = 0x10, PD_PRINTTOFILE = 0x20,
            PD_CURRENTPAGE = 0x00400000, PD_NOCURRENTPAGE = 0x00800000, PD_NOPAGENUMS = 0x8;

        /// <summary>The Win32 PRINTDLGEX layout (same field order as the caller's struct).</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PRINTDLGEX
        {
            public int lStructSize;
            public IntPtr hwndOwner, hDevMode, hDevNames, hDC;
            public uint Flags;
            public int Flags2, ExclusionFlags, nPageRanges, nMaxPageRanges;
            public IntPtr lpPageRanges;
            public int nMinPage, nMaxPage, nCopies;
            public IntPtr hInstance, lpPrintTemplateName, lpCallback;
            public int nPropertyPages;
            public IntPtr lphPropertyPages;
            public int nStartPage, dwResultAction;
        }

        /// <summary>
        /// Shows the dialog with the struct's copies, collation, page ranges and the allowed choices,
        /// and writes the answer back as PrintDlgEx does: dwResultAction 1 (print) or 0 (cancel), the
        /// flags of the chosen range, copies, the page ranges, the chosen printer as DEVNAMES, and
        /// the odd/even choice (0 all, 1 even, 2 odd) in printType. Returns 0 (S_OK).
        /// </summary>
        public unsafe int ShowPrintDlg(IntPtr pd, int* printType)
        {
            PRINTDLGEX s = Marshal.PtrToStructure<PRINTDLGEX>(pd);
            using (ZPrintDlgForm form = new ZPrintDlgForm())
            {
                form.Copies.Value = Math.Max(1, s.nCopies);
                form.Collate.Checked = (s.Flags & PD_COLLATE) != 0;
                form.CurrentPage.Enabled = (s.Flags & PD_NOCURRENTPAGE) == 0;
                form.SomePages.Enabled = form.Pages.Enabled = (s.Flags & PD_NOPAGENUMS) == 0;
                // Only the first page range is shown, and nMinPage and nMaxPage are never checked,
                // where PrintDlgEx shows all ranges and rejects pages outside those bounds.
                PRINTPAGERANGE first = Marshal.PtrToStructure<PRINTPAGERANGE>(s.lpPageRanges);
                if (first.nFromPage > 0)
                    form.Pages.Text = first.nFromPage + "-" + first.nToPage;
                *printType = 0;
                // dwResultAction is only ever 0 or 1 here: the form has no Apply button, so
                // PrintDlgEx's apply result never occurs.
                s.dwResultAction = 0;
                if (form.ShowDialog(Control.FromHandle(s.hwndOwner)) == DialogResult.OK)
                {
                    s.dwResultAction = 1;
                    // PD_SELECTION is cleared but never set, because the form offers no Selection
                    // choice, which PrintDlgEx shows unless it is told not to.
                    s.Flags &= ~(PD_SELECTION | PD_PAGENUMS | PD_CURRENTPAGE | PD_COLLATE | PD_PRINTTOFILE);
                    if (form.CurrentPage.Checked)
                        s.Flags |= PD_CURRENTPAGE;
                    if (form.SomePages.Checked)
                        s.Flags |= PD_PAGENUMS;
                    if (form.Collate.Checked)
                        s.Flags |= PD_COLLATE;
                    if (form.PrintToFile.Checked)
                        s.Flags |= PD_PRINTTOFILE;
                    s.nCopies = (int)form.Copies.Value;
                    List<PRINTPAGERANGE> ranges = form.SomePages.Checked ? ParseRanges(form.Pages.Text) : new List<PRINTPAGERANGE>();
                    s.nPageRanges = Math.Min(ranges.Count, s.nMaxPageRanges);
                    for (int i = 0; i < s.nPageRanges; i++)
                        Marshal.StructureToPtr(ranges[i], s.lpPageRanges + i * Marshal.SizeOf<PRINTPAGERANGE>(), false);
                    // Only hDevNames is replaced; hDevMode and hDC stay as they came, whereas
                    // PrintDlgEx returns a new DEVMODE and, with PD_RETURNDC, a device context.
                    s.hDevNames = DevNames((string)form.Printer.SelectedItem);
                    *printType = form.PagesKind.SelectedIndex;
                }
            }
            Marshal.StructureToPtr(s, pd, false);
            return 0;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PRINTPAGERANGE
        {
            public int nFromPage, nToPage;
        }

        /// <summary>"1-3, 5" gives 1..3 and 5..5; parts that are not numbers are skipped.</summary>
        private static List<PRINTPAGERANGE> ParseRanges(string text)
        {
            List<PRINTPAGERANGE> ranges = new List<PRINTPAGERANGE>();
            foreach (string part in text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] ends = part.Split('-');
                if (int.TryParse(ends[0], out int from) && int.TryParse(ends[ends.Length - 1], out int to))
                    ranges.Add(new PRINTPAGERANGE { nFromPage = from, nToPage = to });
            }
            return ranges;
        }

        /// <summary>DEVNAMES in global memory: offsets (in characters) of driver, device and port.</summary>
        private static IntPtr DevNames(string printer)
        {
            string strings = "winspool\0" + printer + "\0\0";
            byte[] chars = Encoding.Unicode.GetBytes(strings);
            IntPtr h = Marshal.AllocHGlobal(8 + chars.Length);
            Marshal.WriteInt16(h, 0, 4);
            Marshal.WriteInt16(h, 2, (short)(4 + "winspool\0".Length));
            Marshal.WriteInt16(h, 4, (short)(4 + strings.Length - 1));
            Marshal.WriteInt16(h, 6, 0);
            Marshal.Copy(chars, 0, h + 8, chars.Length);
            return h;
        }
    }

    /// <summary>The print dialog: printer, copies and collation, which pages, odd or even pages.</summary>
    public class ZPrintDlgForm : Form
    {
        public readonly ComboBox Printer = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 12, Top = 12, Width = 300 };
        public readonly NumericUpDown Copies = new NumericUpDown { Minimum = 1, Maximum = 999, Left = 100, Top = 44, Width = 60 };
        public readonly CheckBox Collate = new CheckBox { Text = "Розібрати за копіями", Left = 180, Top = 44, Width = 160 };
        public readonly RadioButton AllPages = new RadioButton { Text = "Усі", Left = 12, Top = 76, Width = 60, Checked = true };
        public readonly RadioButton CurrentPage = new RadioButton { Text = "Поточна сторінка", Left = 80, Top = 76, Width = 140 };
        public readonly RadioButton SomePages = new RadioButton { Text = "Сторінки:", Left = 12, Top = 104, Width = 90 };
        public readonly TextBox Pages = new TextBox { Left = 104, Top = 104, Width = 208 };
        public readonly ComboBox PagesKind = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 12, Top = 136, Width = 300 };
        public readonly CheckBox PrintToFile = new CheckBox { Text = "Друк у файл", Left = 12, Top = 166, Width = 200 };
        public readonly Button BtnPrint = new Button { Text = "Друк", DialogResult = DialogResult.OK, Left = 156, Top = 200, Width = 75 };
        public readonly Button BtnCancel = new Button { Text = "Скасувати", DialogResult = DialogResult.Cancel, Left = 237, Top = 200, Width = 75 };

        public ZPrintDlgForm()
        {
            Text = "Друк";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(326, 236);
            foreach (string name in PrinterSettings.InstalledPrinters)
                Printer.Items.Add(name);
            Printer.SelectedItem = new PrinterSettings().PrinterName;
            PagesKind.Items.AddRange(new object[] { "Усі сторінки діапазону", "Парні сторінки", "Непарні сторінки" });
            PagesKind.SelectedIndex = 0;
            Pages.TextChanged += (s, e) => SomePages.Checked = true;
            Controls.AddRange(new Control[] { Printer, new Label { Text = "Копій:", Left = 12, Top = 46, Width = 80 }, Copies, Collate,
                AllPages, CurrentPage, SomePages, Pages, PagesKind, PrintToFile, BtnPrint, BtnCancel });
            AcceptButton = BtnPrint;
            CancelButton = BtnCancel;
        }
    }
}
