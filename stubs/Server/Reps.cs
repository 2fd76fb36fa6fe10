// Stand-in for the application server's report service: document cards (CARD) of forms (FORM) with their field
// values (CARDVALUE), packets (FORMPACK: a form's parent forms), the signing registry (DOCSIGN), the XML export of a
// card and the budget reports' export to DBF files in a server folder.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FoxPro;
using ZvitData;
using ZvitData.Services.Storage;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IReps
    {
        private void SchemaReps()
        {
            AddSchema("FORM", new[] { ("CODE", typeof(long)), ("CHARCODE", typeof(string)), ("NAME", typeof(string)), ("DATEEND", typeof(DateTime)) });
            AddSchema("FORMPACK", new[] { ("FORM", typeof(long)), ("PARENT", typeof(long)) });
            AddSchema("CARD", new[] { ("ORGCODE", typeof(long)), ("PERDATE", typeof(DateTime)), ("PERTYPE", typeof(int)), ("DOCNAME", typeof(string)),
                ("NOTES", typeof(string)), ("STATUS", typeof(int)), ("CONSOLED", typeof(int)), ("CRTDATE", typeof(DateTime)), ("MODDATE", typeof(DateTime)),
                ("USRNAME", typeof(string)), ("IDPARENT", typeof(long)), ("FILENAME", typeof(string)), ("EXCHANGEDOCID", typeof(string)) });
            AddSchema("CARDVALUE", new[] { ("CARDCODE", typeof(long)), ("FIELD", typeof(string)), ("VALUE", typeof(string)) });
            AddSchema("DOCSIGN", new[] { ("SIGNATURE", typeof(byte[])), ("ORIGFILENAME", typeof(string)) });
            AddSchema("ORG", new[] { ("BROSPNUM", typeof(string)) });
        }

        private DataRow Card(long cardCode) => Row("CARD", "CODE", cardCode);

        private DataRow Form(long formCode) => Row("FORM", "CODE", formCode);

        private string FormCharCode(DataRow card) => (string)Form((long)card["FORM"])["CHARCODE"];

        private IEnumerable<DataRow> Children(long cardCode) => Rows("CARD", "IDPARENT", cardCode);

        private IEnumerable<DataRow> PeriodCards(long orgCode, DateTime perDate, int perType) =>
            Rows("CARD", "ORGCODE", orgCode).Where(c => (DateTime)c["PERDATE"] == perDate && (int)c["PERTYPE"] == perType);

        private static DataTable NewTable(params string[] columns)
        {
            DataTable t = new DataTable("T");
            foreach (string c in columns)
                t.Columns.Add(c, c == "CODE" || c == "FORM" || c == "CARDCODE" ? typeof(long) : c.EndsWith("DATE") ? typeof(DateTime) : c == "PERTYPE" || c == "STATUS" || c == "CONSOLED" ? typeof(int) : typeof(string));
            return t;
        }

        /// <summary>Code, form code and name (the card's name, else the form's) of the cards.</summary>
        private DataTable CardInfo(IEnumerable<DataRow> cards)
        {
            DataTable t = NewTable("CODE", "CHARCODE", "NAME");
            foreach (DataRow c in cards)
                t.Rows.Add(c["CODE"], FormCharCode(c), c.IsNull("DOCNAME") ? Form((long)c["FORM"])["NAME"] : c["DOCNAME"]);
            return t;
        }

        /// <summary>The card's XML file (windows-1251); its empty fields are validation errors.</summary>
        private ZDocExpItem ExportCard(DataRow card, string fileName, bool overrideFile)
        {
            DataRow form = Form((long)card["FORM"]);
            DateTime perDate = (DateTime)card["PERDATE"];
            List<DataRow> values = Rows("CARDVALUE", "CARDCODE", card["CODE"]).ToList();
            XElement xml = new XElement("DECLAR",
                new XElement("DECLARHEAD",
                    new XElement("TIN", Row("ORG", "CODE", card["ORGCODE"])?["EDRPOU"]),
                    new XElement("C_DOC", form["CHARCODE"]),
                    new XElement("PERIOD_MONTH", perDate.Month),
                    new XElement("PERIOD_TYPE", card["PERTYPE"]),
                    new XElement("PERIOD_YEAR", perDate.Year)),
                new XElement("DECLARBODY", values.Select(v => new XElement((string)v["FIELD"], v["VALUE"]))));
            fileName = fileName ?? (!overrideFile && !card.IsNull("FILENAME") ? (string)card["FILENAME"] : form["CHARCODE"] + "_" + card["CODE"] + ".xml");
            string[] empty = values.Where(v => string.IsNullOrEmpty(v["VALUE"] as string)).Select(v => (string)v["FIELD"]).ToArray();
            return new ZDocExpItem
            {
                FileName = fileName,
                FileBody = Encoding.GetEncoding(1251).GetBytes("<?xml version=\"1.0\" encoding=\"windows-1251\"?>" + xml.ToString(SaveOptions.DisableFormatting)),
                ValidationException = empty.Length == 0 ? null : new ExportZDocXMLValidationException(fileName + ": не заповнено " + string.Join(", ", empty))
            };
        }

        /// <summary>Puts the file into the signing registry in place of the card's earlier one.</summary>
        private RepDS.DOCSIGNDataTable AddSign(long cardCode, byte[] body, string fileName, byte[] signature = null, string origFileName = null)
        {
            foreach (DataRow old in Rows("DOCSIGN", "CARDCODE", cardCode).ToList())
                old.Delete();
            DataRow row = Store.Tables["DOCSIGN"].Rows.Add();
            row["CODE"] = NewKey("DOCSIGN");
            row["CARDCODE"] = cardCode;
            row["FILENAME"] = fileName;
            row["STATE"] = 0;
            row["SIGNFILE"] = body;
            row["SIGNATURE"] = (object)signature ?? DBNull.Value;
            row["ORIGFILENAME"] = (object)origFileName ?? DBNull.Value;
            return Fill(new RepDS.DOCSIGNDataTable(), new[] { row });
        }

        public DataTable GetFormByCODE(int formCode) => Fill(Store.Tables["FORM"].Clone(), Rows("FORM", "CODE", formCode));

        public long GetFormCodeByCHARCODE(string charCode) => Row("FORM", "CHARCODE", charCode)?["CODE"] as long? ?? 0;

        public long GetFormCodeByCardCode(long cardCode) => Card(cardCode)?["FORM"] as long? ?? 0;

        public string GetCHARCODEByCardCode(long cardCode) => FormCharCode(Card(cardCode));

        public RepDS.CARDFULLDataTable GetCardByCardId(long cardCode, bool withData) => Fill(new RepDS.CARDFULLDataTable(), Rows("CARD", "CODE", cardCode));

        public DataTable GetCardInfoByCardCode(long cardCode) => CardInfo(Rows("CARD", "CODE", cardCode));

        public DataTable GetCardCodesByIdParent(long cardCode) => CardInfo(Children(cardCode));

        public bool CheckParentIsPacketDoc(long cardCode) => Children(cardCode).Any();

        public long GetPacketParentDoc(long cardCode) => Card(cardCode)?["IDPARENT"] is long parent && parent > 0 ? parent : cardCode;

        /// <summary>The firm's packets of the period: its cards of the form's parent forms, named by the card or else by its form.</summary>
        public DataTable GetAllPacketsByPeriod(long formCode, DateTime perDate, EPeriodType perType, long orgCode, DocMoveType moveType, long cardCode)
        {
            HashSet<long> parents = new HashSet<long>(Rows("FORMPACK", "FORM", formCode).Select(r => (long)r["PARENT"]));
            DataTable t = NewTable("CODE", "FORM", "PERDATE", "PERTYPE", "STATUS", "CONSOLED", "MODDATE", "NOTES", "CHARCODE", "DOCNAME");
            foreach (DataRow c in PeriodCards(orgCode, perDate, (int)perType).Where(c => parents.Contains((long)c["FORM"])))
                t.Rows.Add(c["CODE"], c["FORM"], c["PERDATE"], c["PERTYPE"], c["STATUS"], c["CONSOLED"], c["MODDATE"], c["NOTES"], FormCharCode(c),
                    c.IsNull("DOCNAME") ? Form((long)c["FORM"])["NAME"] : c["DOCNAME"]);
            return t;
        }

        /// <summary>The form's parent (packet) forms, the first being the main one; null when the form is no longer in force.</summary>
        public PacketFormInfo GetPacketDPAFormList(long formCode, DateTime perDate, int perType, bool consoled, bool corp, SubSystems subSystem)
        {
            DataRow form = Form(formCode);
            if (form == null || form["DATEEND"] is DateTime end && end < perDate)
                return null;
            List<long> parents = Rows("FORMPACK", "FORM", formCode).Select(r => (long)r["PARENT"]).ToList();
            if (parents.Count == 0)
                return new PacketFormInfo();
            DataTable t = NewTable("CODE", "FORM", "PERDATE", "PERTYPE", "STATUS", "CONSOLED", "MODDATE", "NOTES", "CHARCODE", "DOCNAME");
            foreach (long p in parents)
                t.Rows.Add(null, p, null, null, null, null, null, null, Form(p)["CHARCODE"], Form(p)["NAME"]);
            return new PacketFormInfo { MainForm = parents[0], ParentFormsTable = t };
        }

        /// <summary>The system fields of a new row of the firm: its code, EDRPOU, branch and name, and the time now.</summary>
        public DataTable FillSysFields(long orgCode)
        {
            DataRow org = Row("ORG", "CODE", orgCode);
            DataTable t = NewTable("ORGCODE", "EDRPOU", "DEPT", "NAME", "CRTDATE", "MODDATE");
            t.Columns["ORGCODE"].DataType = typeof(long);
            t.Rows.Add(orgCode, org["EDRPOU"], org["DEPT"], org["NAME"], DateTime.Now, DateTime.Now);
            return t;
        }

        // The classifiers (CLASSIF), their report codes (REPCODE), the forms detailed by a classifier (FORM.CLS) and a
        // card's send state (CARD.SENDSTT, a DocSendStt).
        private void SchemaClassif()
        {
            AddSchema("CLASSIF", new[] { ("CODE", typeof(long)), ("NAME", typeof(string)) });
            AddSchema("REPCODE", new[] { ("CODE", typeof(long)), ("IDCLASSIF", typeof(long)), ("NUM", typeof(string)), ("NAME", typeof(string)) });
            AddSchema("FORM", new[] { ("CLS", typeof(short)) });
            AddSchema("CARD", new[] { ("SENDSTT", typeof(int)) });
        }

        public DataTable GetCLASSIFTable() => Fill(Store.Tables["CLASSIF"].Clone(), Rows("CLASSIF"));

        public DataTable GetRepCode(int classifCode) => Fill(Store.Tables["REPCODE"].Clone(), Rows("REPCODE", "IDCLASSIF", classifCode));

        public bool CheckCLSCard(long formCode) => Form(formCode)?["CLS"] is short cls && cls != 0;

        public void SaveDocSTT(long cardCode, int state) => Card(cardCode)["SENDSTT"] = state;

        public DocJournalDS.CARDJOURNALOPERDataTable GetMinCardJournal(long cardCode) =>
            Fill(new DocJournalDS.CARDJOURNALOPERDataTable(), Rows("CARDJOURNALOPER", "CARDCODE", cardCode));

        /// <summary>The card's journal in the order of its entries, without their data blocks.</summary>
        public DocJournalDS.CARDJOURNALOPERDataTable GetCardJournalWithoutDataLite(long cardCode)
        {
            DocJournalDS.CARDJOURNALOPERDataTable journal = Fill(new DocJournalDS.CARDJOURNALOPERDataTable(),
                Rows("CARDJOURNALOPER", "CARDCODE", cardCode).OrderBy(r => (long)r["CODE"]));
            foreach (DataRow row in journal.Rows)
                row["DATAFILE"] = DBNull.Value;
            journal.AcceptChanges();
            return journal;
        }

        public byte[] GetCardJournalData(long journalCode) => Row("CARDJOURNALOPER", "CODE", journalCode)?["DATAFILE"] as byte[];

        /// <summary>Marks the card's unread journal operations of the kind as read by the user; the number marked.</summary>
        public int MarkDocOpReaded(UreadDocType docType, long cardCode, long user, DocSendStt sendStt)
        {
            var unread = Rows("CARDJOURNALOPER", "CARDCODE", cardCode)
                .Where(r => !r.IsNull("OPERTYPE") && (short)r["OPERTYPE"] == (short)sendStt && !r.IsNull("UNREAD") && (short)r["UNREAD"] != 0).ToList();
            foreach (DataRow r in unread)
            {
                r["UNREAD"] = 0;
                r["READUSER"] = user;
            }
            return unread.Count;
        }

        /// <summary>The data block (with its signers) of the card's last signing entry in its journal; null when unsigned.</summary>
        public void GetDocumentSigningData(long cardCode, string fileName, out byte[] body)
        {
            DocSendStt[] signing = { DocSendStt.SignByDirector, DocSendStt.SignByBuhAndDirector, DocSendStt.SignByKeyBuhAndKeyDirector };
            body = Rows("CARDJOURNALOPER", "CARDCODE", cardCode).Where(r => !r.IsNull("OPERTYPE") && signing.Contains((DocSendStt)(short)r["OPERTYPE"]))
                .OrderBy(r => (long)r["CODE"]).LastOrDefault()?["DATAFILE"] as byte[];
        }

        public RepDS.DOCSIGNDataTable SetDocumentToSigningReestr(long cardCode, byte[] body, string fileName) => AddSign(cardCode, body, fileName);

        public RepDS.DOCSIGNDataTable SetDocumentToSigningReestr(long cardCode, byte[] body, string fileName, byte[] signature, string origFileName) =>
            AddSign(cardCode, body, fileName, signature, origFileName);

        /// <summary>Exports the card (and a packet's documents) to XML and puts the files into the signing registry.</summary>
        public void SetDocumentToSigningReestrEx(long cardCode, string fileName, bool overrideFile, out List<ExpItemInfo> buffers,
            out RepDS.DOCSIGNDataTable res, out bool validationErrors, out List<ExportZDocXMLValidationException> validationExceptions,
            bool lazySigningDataLoad, out XMLServerExportStreams serverStreams)
        {
            buffers = new List<ExpItemInfo>();
            validationExceptions = new List<ExportZDocXMLValidationException>();
            res = new RepDS.DOCSIGNDataTable();
            foreach (DataRow card in Rows("CARD", "CODE", cardCode).Concat(Children(cardCode)).ToList())
            {
                ZDocExpItem item = ExportCard(card, (long)card["CODE"] == cardCode ? fileName : null, overrideFile);
                if (item.ValidationException != null)
                    validationExceptions.Add(item.ValidationException);
                buffers.Add(new ExpItemInfo { CardCode = (long)card["CODE"], FileName = item.FileName, Data = item.FileBody });
                res.Merge(AddSign((long)card["CODE"], item.FileBody, item.FileName));
            }
            validationErrors = validationExceptions.Count > 0;
            // The files come back in the buffers: no server stream is left open.
            serverStreams = null;
        }

        public void CloseServerStream(ServerTransferStream stream) { }

        public ZDocExpItem ExportContextualizedRTF(long cardCode) => ExportCard(Card(cardCode), null, true);

        public List<ZDocExpItem> ExportToXmlEx(long cardCode, bool uniXml, WRITE_YOUR_ID kind, bool useServerStream = false)
        {
            if (Card(cardCode) == null)
                throw new ExportZDocXMlException("Документ " + cardCode + " не знайдено", null);
            return Rows("CARD", "CODE", cardCode).Concat(Children(cardCode)).Select(c => ExportCard(c, null, true)).ToList();
        }

        public ZDocumentImplData OpenDocument(long cardCode, bool readOnly)
        {
            DataRow card = Card(cardCode);
            RtfTmplDS tmpl = new RtfTmplDS();
            tmpl.RDCARD.Rows.Add(cardCode, FormCharCode(card));
            return new ZDocumentImplData(cardCode, card["DOCNAME"] as string, new ZRTFTemplateImplData(new TmplData { CHARCODE = FormCharCode(card) }, tmpl), null)
            {
                ExchangeDocID = card["EXCHANGEDOCID"] as string
            };
        }

        public void SaveExchangeDocId(string exchangeDocId, long cardCode) => Card(cardCode)["EXCHANGEDOCID"] = exchangeDocId;

        /// <summary>A document is not kept open (locked) by this stand-in.</summary>
        public void CloseDocument(long cardCode) { }

        /// <summary>The periods of the current year: months, quarters, half year, nine months and the year.</summary>
        public List<PeriodInfo> GetPeriodList(bool withFuture)
        {
            int year = DateTime.Today.Year;
            var periods = Enumerable.Range(1, 12).Select(m => new PeriodInfo(new DateTime(year, m, 1), EPeriodType.Month)).ToList();
            periods.AddRange(new[] { 3, 6, 9, 12 }.Select(m => new PeriodInfo(new DateTime(year, m, 1), EPeriodType.Quarter)));
            periods.Add(new PeriodInfo(new DateTime(year, 6, 1), EPeriodType.HalfYear));
            periods.Add(new PeriodInfo(new DateTime(year, 9, 1), EPeriodType.NineMonth));
            periods.Add(new PeriodInfo(new DateTime(year, 12, 1), EPeriodType.Year));
            return periods;
        }

        public DataTable GetDocsZKosht(long orgCode, DateTime perDate, int perType, List<string> charCodes)
        {
            DataTable t = NewTable("CHARCODE", "DOCNAME", "MODDATE", "CARDCODE");
            foreach (DataRow c in PeriodCards(orgCode, perDate, perType).Where(c => charCodes.Contains(FormCharCode(c))))
                t.Rows.Add(FormCharCode(c), c["DOCNAME"], c["MODDATE"], c["CODE"]);
            return t;
        }

        /// <summary>The forms of the list the firm has documents of in the period: one row a form, or a card.</summary>
        private DataTable BudgetForms(long orgCode, DateTime perDate, int perType, List<string> charCodes, bool byCardCode)
        {
            DataTable t = NewTable("CHARCODE", "CRTDATE", "MODDATE", "USRNAME", "CARDCODE");
            foreach (DataRow c in PeriodCards(orgCode, perDate, perType).Where(c => charCodes.Contains(FormCharCode(c))))
                if (byCardCode || !t.Rows.Cast<DataRow>().Any(r => (string)r["CHARCODE"] == FormCharCode(c)))
                    t.Rows.Add(FormCharCode(c), c["CRTDATE"], c["MODDATE"], c["USRNAME"], c["CODE"]);
            return t;
        }

        public DataTable GetDKUFormForExport(long orgCode, DateTime perDate, int perType, List<string> charCodes, bool byCardCode) =>
            BudgetForms(orgCode, perDate, perType, charCodes, byCardCode);

        public DataTable GetBudgetFormForExport(long orgCode, DateTime perDate, int perType, List<string> charCodes, bool byCardCode) =>
            BudgetForms(orgCode, perDate, perType, charCodes, byCardCode);

        public List<string> BudgetQuartedYearToBDF(long orgCode, bool isYear, bool consoled, bool corp, List<BudgetForm> forms, DateTime perDate, int perType,
            string codRozMer, string udk, string ray, string rvdk, string kpkv, bool byCardCode) =>
            BudgetToBDF((string)Row("ORG", "CODE", orgCode)["EDRPOU"], orgCode, consoled, corp, forms, perDate, perType, codRozMer, udk, ray, rvdk, kpkv, byCardCode);

        /// <summary>
        /// Writes each form's document (the chosen card, or the firm's card of the form in the period) to a DBF file,
        /// one record a field value, in a new server folder.
        /// </summary>
        public List<string> BudgetToBDF(string edrpou, long orgCode, bool consoled, bool corp, List<BudgetForm> forms, DateTime perDate, int perType,
            string codRozMer, string udk, string ray, string rvdk, string kpkv, bool byCardCode)
        {
            string folder = Path.Combine(Path.GetTempPath(), "zvit-server", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var fields = new List<DbfField>
            {
                new DbfField { Name = "EDRPOU", Type = 'C', Length = 10 }, new DbfField { Name = "KPOL", Type = 'C', Length = 6 },
                new DbfField { Name = "UDK", Type = 'C', Length = 6 }, new DbfField { Name = "RAY", Type = 'C', Length = 6 },
                new DbfField { Name = "RVDK", Type = 'C', Length = 6 }, new DbfField { Name = "KPKV", Type = 'C', Length = 7 },
                new DbfField { Name = "PERDATE", Type = 'D', Length = 8 }, new DbfField { Name = "FIELD", Type = 'C', Length = 20 },
                new DbfField { Name = "VALUE", Type = 'C', Length = 100 }
            };
            var files = new List<string>();
            foreach (BudgetForm bf in forms)
            {
                DataRow card = byCardCode ? Card(bf.cardcode) : PeriodCards(orgCode, perDate, perType).FirstOrDefault(c => FormCharCode(c) == bf.charcode);
                if (card == null)
                    continue;
                DataTable rows = NewTable("EDRPOU", "KPOL", "UDK", "RAY", "RVDK", "KPKV", "PERDATE", "FIELD", "VALUE");
                foreach (DataRow v in Rows("CARDVALUE", "CARDCODE", card["CODE"]))
                    rows.Rows.Add(edrpou, codRozMer, udk, ray, rvdk, kpkv, perDate, v["FIELD"], v["VALUE"]);
                string file = Path.Combine(folder, bf.charcode + "_" + card["CODE"] + ".DBF");
                DbfFile.Write(file, fields, rows, false);
                files.Add(file);
            }
            return files;
        }
    }
}
