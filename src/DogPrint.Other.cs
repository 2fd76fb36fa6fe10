using System.Collections.Generic;
using ZvitInterface;

namespace ZvitClientInterface
{
    public partial class DogPrint
    {
        /// <summary>
        /// The journal statuses whose texts make up each kind of additional information.
        /// RecIACKStatus closes the receipts: PrintKVT stops at it.
        /// </summary>
        private static readonly Dictionary<PrintDocAddInfo, DocSendStt[]> _AddInfoStatuses = new Dictionary<PrintDocAddInfo, DocSendStt[]>
        {
            { PrintDocAddInfo.Receipts, new[] { DocSendStt.GOVFirstKvt, DocSendStt.GOVSecondKvt, DocSendStt.GOVThirdKvt, DocSendStt.InErpQeue, DocSendStt.RecIACKStatus } },
            { PrintDocAddInfo.GovMessages, new[] { DocSendStt.GOVMsg, DocSendStt.GOVAnswer } }
        };

        /// <summary>
        /// Prints the texts of the document's journal entries of the given kind, read from the
        /// live journal or, for an archived document, from the archive.
        /// </summary>
        public void PrintOtherDocInfo(bool needPrintDlg, long cardcode, PrintDocAddInfo printAddInfo, bool fromArchive)
        {
            PrintKVT(_AddInfoStatuses[printAddInfo], needPrintDlg, cardcode, fromArchive);
        }
    }
}
