// Stands in for the ERP program's exchange library (medoc.Library): it keeps the exported documents in memory under exchange ids.
using System.Collections.Generic;
using System.Linq;

namespace medoc
{
    public static class Library
    {
        /// <summary>
        /// One document handed over by ExportDoc.
        /// </summary>
        public class Document
        {
            public int Parts;
            public string PrintForm;
            public string Xml;
        }

        /// <summary>
        /// The exported documents by exchange id, as the ERP side keeps them.
        /// </summary>
        public static readonly Dictionary<int, Document> Documents = new Dictionary<int, Document>();

        private static int _Parts = -1;
        private static string _PrintForm;

        /// <summary>
        /// This exchange is always there to take documents.
        /// </summary>
        public static bool ExportAvailable()
        {
            return true;
        }

        public static void StartExport(int parts, string printForm)
        {
            _Parts = parts;
            _PrintForm = printForm;
        }

        public static void EndExport()
        {
            _Parts = -1;
            _PrintForm = null;
        }

        /// <summary>
        /// Stores the document under its exchange id; id 0 (a document not exported before) gets
        /// a new one. A document that does not match the started export (parts and print form)
        /// is refused with 1; 0 means stored. The flag the program passes (always true) changes
        /// nothing here.
        /// </summary>
        public static int ExportDoc(int parts, string printForm, string xml, bool flag, ref int exchangeId)
        {
            if (parts != _Parts || printForm != _PrintForm)
            {
                return 1;
            }
            if (exchangeId == 0)
            {
                exchangeId = Documents.Count == 0 ? 1 : Documents.Keys.Max() + 1;
            }
            Documents[exchangeId] = new Document { Parts = parts, PrintForm = printForm, Xml = xml };
            return 0;
        }

        /// <summary>
        /// The name under which the ERP add-in reaches this program's class factory.
        /// </summary>
        public static string GetClassFactoryName()
        {
            return typeof(Library).FullName;
        }
    }
}
