// Stand-in for the application server's service that loads data of older versions (restores, .ZVB files).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZvitInterface;
using ZvitInterface.Zvb;

namespace Server
{
    public partial class AppServer : IUpgFromPrev
    {
        // After a firm restore (Backup.Restore). The store keeps no classifier and no list of reports in process,
        // so these have nothing to bring up to date.
        public void UpdateClassifIDParent(List<DocClassifItem> items) { }
        public void DeleteRDINPROC() { }
        public void UpdateRDINPROC(long orgCode) { }

        // The ZVB restore (ZvbRestore): the tables its records go to, with the columns it fills. A column is
        // "NAME" (text) or "NAME:t" with t = l long, h short, f double, d date, b bytes.
        private void SchemaZvb()
        {
            Cols("ORG", "SHORTLAT REGTAXNUM INDTAXNUM CODENDS TAXINSPNUM GOVREGNUM FINANC INSURFNDNUM LEADINDTAX LEADFIO LEADTELW LEADTELH " +
                "LEADTELADD CHIEFACCINDTAX CHIEFACCFIO CHIEFACCTELW CHIEFACCTELH CHIEFACCTELADD KVK DKUD OKONX LEADPOS CHIEFACCPOS KOATYY WATER " +
                "UNEMPNUM INSURNUM ISSUES INSURFNDACCNUM GOVPART PFUNUM PFUDEPT DRAGMET TCDNUM DCZNUM FSSNUM PROF_RISK KVED:l GOVREG:l ORGLEGAL:l " +
                "PROPERTY:l ACTIVITY:l ADMIN:l ENTQTY:l JUR:h CATPLATNUM:l PFURESP:l OSONUM:l PFUPILG:h ORG_TYPE_PFU:l STATFUND:f GETTAXDATE:d " +
                "REGTAXDATE:d GOVREGDATE:d DRAGMETDATE:d");
            Cols("ORGADR", "JUR:h COUNTRY:l REGION:l AREA:l LOCALITY:l DISTRICT:l STREET:l STREETCAT:l ZIP BUILDNUM BUILDLETTER CORPSNUM APARTNUM " +
                "ADDADDR TRUNK EMAIL WWW");
            Cols("ORGADRTEL", "CODE:l ORGADR:l TELNUM FAX:h");
            Cols("ORGFND", "CODE:l ORG:l NAME EDRPOU TYPE:l STATSUM:f CURR:l");
            Cols("ORGBNK", "CODE:l ORG:l BANK:l ACCNUM ACCTYPE:l CURRENCY:l MAIN:h");
            Cols("CARD", "IDORG:l EDRPOU IMPDATE:d CHKDATE:d NUM FORMVER:l UM:l CTRLSUM:f PRINTED:h CARDYEAR:l DELETED:h DOCID:l MOVETYPE:l FLAGS:l");
            Cols("PHYSPERSONS", "CODE:l IDORG:l NUM NAME SEX:h DOCCODE:l SERDOC NUMDOC VYDDOC DATEDOC:d NUMTEL ADDR BIRTHDATE:d TAXINSPNUM WOFEE:h " +
                "SHARED:h WORKBOOK:h SPFU:h SPD:h NOTUSED:h UKR_GROMAD:h DATEADD:d DATEEND:d POST:l GRAPHIC:l ACCEXPENSES:l RISEMINZP:l CATPENS:l " +
                "RANK:l CDVO:l INVALID:l TITLE:l");
            Cols("PHYSPERSONSEXP", "CODE:l PERSCODE:l PFUEXPCODE DATEBEG:d DATEEND:d DT_NAK:d NUM_NAK");
            Cols("CERTIFBLOB", "CODE:l CERTDATA:b");
            Cols("CARDJOURNALOPER", "FILETYPE:h OPERDATE:d USERNAME NOTES KVTNUM:h STATUS:h RCVTYPE:h");
            Cols("CERTREQ", "CODE:l NUM EMAIL STATUS:h DTFILL:d");
            Cols("HBPARTNERGRP", "CODE:l IDORG:l NUM NAME");
            Cols("HBPARTNER", "CODE:l IDPARTNERGRP:l NUM NAME SHORTNAME INDTAXNUM CODENDS CALCCONTROL:h NREZ:h DRAGMET");
            Cols("HBPARTNERADR", "CODE:l IDPARTNER:l COUNTRY REGION ZIP ADDADDRESS WWW EMAIL JUR:h COMMENTS");
            Cols("HBPARTNERADRTEL", "CODE:l PARTNERADR:l TELNUM FAX:h CITYCODE");
            Cols("HBPARTNERBNK", "CODE:l IDPARTNER:l MAIN:h BANK:l ACCNUM ACCTYPE:l CURR:l");
            Cols("HBPARTNERHISTORY", "CODE:l IDPARTNER:l HISTORYDATE:d HISTORYTEXT COMMENTS");
            Cols("FSPP_SRC", "CODE:l IDORG:l REPYEAR:l PN:l TAB1_SPRTYPE:l TAB1_A2 TAB1_A3 TAB1_A4 TAB1_A5 TAB1_A6:d TAB1_A7:d TAB1_A8");
            Cols("EXPDOCCOUNTER", "CODE:l FORM:l PERDATE:d PERTYPE:h IDORG:l CDOCTYPE:l CDOCCNT:h");
            Cols("HBVO", "CODE:l IDORG:l NUM LASTNAME FIRSTNAME MIDDLENAME POSTNAME TELNUM EMAIL NAME");
            // The reference books the firm's codes are looked up in (by NUM or NAME).
            foreach (string book in "HBCountry HBRegion HBArea HBLocality HBDistrict HBStreet HBStreetCat HBKved HBGovReg HBOrgLegal HBCurrency HBDocs HBISSUES".Split(' '))
                Cols(book, "CODE:l NUM NAME");
        }

        private void Cols(string table, string columns) => AddSchema(table, columns.Split(' ').Select(c => c.Split(':')).Select(c => (c[0],
            c.Length == 1 ? typeof(string) : c[1] == "l" ? typeof(long) : c[1] == "h" ? typeof(short) : c[1] == "f" ? typeof(double) : c[1] == "d" ? typeof(DateTime) : typeof(byte[]))));

        // The in-process server needs no login, and its uploads go straight into the store.
        public void Init(string login, string password) { }
        public void Term() { }
        public Guid BeginUpdate() => Guid.NewGuid();
        public void EndUpdate(Guid session) { }

        public DataTable BuildTable(Guid session, string tableName) => Store.Tables[tableName].Clone();

        /// <summary>Inserts the rows into the table of the same name; keyCol (when named) gets a new key, written back into the rows.</summary>
        public DataTable UploadTable(Guid session, ref DataTable table, string keyCol, string genName)
        {
            foreach (DataRow row in table.Rows)
            {
                if (!string.IsNullOrEmpty(keyCol))
                    row[keyCol] = NewKey(table.TableName, keyCol);
                DataRow stored = Insert(table.TableName, row);
                // The store keeps a card's firm in ORGCODE.
                if (table.TableName == "CARD")
                    stored["ORGCODE"] = row["IDORG"];
            }
            table.AcceptChanges();
            return table;
        }

        public DataTable UploadTableAndCommit(Guid session, ref DataTable table, string keyCol, string genName) => UploadTable(session, ref table, keyCol, genName);

        /// <summary>Writes every column of each row onto the store row with the same key.</summary>
        public void UpdateTable(Guid session, DataTable table, string keyCol)
        {
            foreach (DataRow row in table.Rows)
            {
                DataRow stored = Row(table.TableName, keyCol, row[keyCol]);
                foreach (DataColumn c in table.Columns)
                    stored[c.ColumnName] = row.IsNull(c) ? DBNull.Value : Convert.ChangeType(row[c], stored.Table.Columns[c.ColumnName].DataType);
            }
        }

        /// <summary>A card's values: each the text (code page 1251) of the field of its line and table, e.g. R01G3 for line 1 of table 3.</summary>
        public void LoadCardValBlob(Guid session, long cardCode, int formCode, DateTime perDate, long orgCode, List<CardBlobItem> items)
        {
            foreach (CardBlobItem item in items)
            {
                DataRow row = Store.Tables["CARDVALUE"].Rows.Add();
                row["CARDCODE"] = cardCode;
                row["FIELD"] = "R" + item.Line.ToString("00") + "G" + item.Tab;
                row["VALUE"] = Encoding.GetEncoding(1251).GetString(item.ValBuffer);
            }
        }

        // The store keeps no per-form period kinds, no print parts and no classifier totals to bring up to date.
        public void FillFormTypeMonthPers(long orgCode) { }
        public void ConvertNotCalssIfCard(long orgCode) { }
        public void FillFormPrtByPart(Guid session, long orgCode) { }

        public void UpdateCardIDParent(Guid session, Dictionary<long, long> parents)
        {
            foreach (KeyValuePair<long, long> p in parents)
                Row("CARD", "CODE", p.Key)["IDPARENT"] = p.Value;
        }

        /// <summary>The certificate requests of the restored firm go into the request registry with new keys.</summary>
        public void ConvertDocToCertReq(Guid session, long orgCode, DataTable certReq)
        {
            foreach (DataRow row in certReq.Rows)
                Insert("CERTREQ", row)["CODE"] = NewKey("CERTREQ");
        }
    }
}
