/*
 * Tests restoring a firm from a ZVB backup file and importing documents from one into the
 * in-memory server store. ZvbWriter builds the file record by record from the same record classes
 * the reader parses, and Save packs it into the two compressed chunks the reader expects. Firm and
 * Card emit the minimal records a firm and a document need, and AddForms seeds the FORM table so
 * card form codes can be resolved. Each test then queries the store tables to check what
 * ZvbRestore wrote or refused to write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;
using ZvitClientInterface.BakZvb;
using ZvitInterface;
using ZvitInterface.Zvb;
using static ZvitClientInterface.Backup.Backup;
using static ZvitInterface.Zvb.eStgTypes;

namespace ZvitClientInterface.Tests
{
    public class ZvbTests
    {
        /// <summary>
        /// Writes a ZVB file: records (UInt16 type, UInt32 size, body: a record class's fields as FromData reads them,
        /// then raw tails), packed as two raw Deflate chunks, the first with a UInt16 size, the second with 0 and a UInt32 size.
        /// </summary>
        private class ZvbWriter
        {
            /// <summary>
            /// Record types whose text is encoded in code page 866; all other records use 1251.
            /// </summary>
            private static readonly eStgTypes[] Dos = { tFirm, tFirm1, tFirm2, tFirmAdr, tFirmAdr2, tFirmAdrTel, tFirmOsn, tFirmOsn1, tKRT, tKRT1, tKRT2, tFlcRec, tPersExp };
            private readonly MemoryStream _data = new MemoryStream();

            /// <summary>
            /// Builds a record body one of three ways: a byte array as is, a string as encoded
            /// bytes with no length prefix, or an object's public fields in declaration order.
            /// </summary>
            public ZvbWriter R(eStgTypes type, object rec, params byte[][] tails)
            {
                Encoding enc = Encoding.GetEncoding(Dos.Contains(type) ? 866 : 1251);
                var body = new MemoryStream();
                var w = new BinaryWriter(body);
                if (rec is byte[] raw)
                    w.Write(raw);
                else if (rec is string text)
                    w.Write(enc.GetBytes(text));
                else
                    foreach (FieldInfo f in rec.GetType().GetFields().OrderBy(f => f.MetadataToken))
                    {
                        object v = f.GetValue(rec);
                        // Strings and byte arrays get an Int32 length prefix; a null string is
                        // written as length 0 with no bytes.
                        if (f.FieldType == typeof(string) || f.FieldType == typeof(byte[]))
                        {
                            byte[] b = v as byte[] ?? enc.GetBytes((string)v ?? "");
                            w.Write(b.Length);
                            w.Write(b);
                        }
                        else if (v is byte x) w.Write(x);
                        else if (v is short s) w.Write(s);
                        else if (v is ushort us) w.Write(us);
                        else if (v is int i) w.Write(i);
                        else if (v is uint ui) w.Write(ui);
                        else if (v is long l) w.Write(l);
                        else w.Write((double)v);
                    }
                // Tails are raw bytes after the fields and count toward the record size.
                foreach (byte[] tail in tails)
                    w.Write(tail);
                var o = new BinaryWriter(_data);
                // Header is the UInt16 type and UInt32 body size; for tFirmBnkMain with the raw
                // byte 1 the size is 1.
                o.Write((ushort)type);
                o.Write((uint)body.Length);
                o.Write(body.ToArray());
                return this;
            }

            public string Save()
            {
                string file = Path.Combine(TestEnv.TempDir("zvb"), "firm.zvb");
                byte[] data = _data.ToArray();
                using (var w = new BinaryWriter(File.Create(file)))
                {
                    // The data is split at the midpoint, 101 bytes giving a first half of 50 and a
                    // second of 51; the first packed half must stay under 65536 bytes because its
                    // length is written as a UInt16.
                    byte[] first = Pack(data.Take(data.Length / 2)), second = Pack(data.Skip(data.Length / 2));
                    w.Write((ushort)first.Length);
                    w.Write(first);
                    // A zero UInt16 length marks that the next chunk's length follows as a UInt32.
                    w.Write((ushort)0);
                    w.Write((uint)second.Length);
                    w.Write(second);
                }
                return file;
            }

            /// <summary>
            /// Produces raw Deflate with no zlib header; disposing the DeflateStream flushes the
            /// last block, and MemoryStream.ToArray still works after the stream is closed.
            /// </summary>
            private static byte[] Pack(IEnumerable<byte> data)
            {
                var ms = new MemoryStream();
                using (var z = new DeflateStream(ms, CompressionMode.Compress))
                    z.Write(data.ToArray(), 0, data.Count());
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes a day count 8707 above the OLE Automation day number, so an OLE day of 0 becomes
        /// 8707; ReadStayDate is checked to undo this shift, and the result must fit a UInt16.
        /// </summary>
        private static ushort Stay(int y, int m, int d) => (ushort)(new DateTime(y, m, d).ToOADate() + 8707);

        /// <summary>
        /// Code page 1251 bytes for raw tails and card values.
        /// </summary>
        private static byte[] Cp(string s) => Encoding.GetEncoding(1251).GetBytes(s);

        /// <summary>An extra-fields blob: NUL-terminated key, length byte, value (the DOS code page 1125: 866 but for the Ukrainian letters).</summary>
        private static byte[] Blob(params string[] kv)
        {
            var ms = new MemoryStream();
            for (int i = 0; i < kv.Length; i += 2)
            {
                // Each Ukrainian letter is swapped for the 866 character at the same code point,
                // so encoding with 866 gives the 1125 bytes; 'і', at index 5, becomes 'ў'.
                byte[] k = Encoding.ASCII.GetBytes(kv[i]), v = Encoding.GetEncoding(866).GetBytes(kv[i + 1].Select(c => "ҐґЄєІіЇї".IndexOf(c) is int u && u >= 0 ? "ЄєЇїЎў°∙"[u] : c).ToArray());
                ms.Write(k, 0, k.Length);
                ms.WriteByte(0);
                // The value length is one byte, so a value must encode to at most 255 bytes.
                ms.WriteByte((byte)v.Length);
                ms.Write(v, 0, v.Length);
            }
            return ms.ToArray();
        }

        /// <summary>'^' and the blob of SMTP_Server smtp.firm.ua, SMTP_Port 465, EMail info@firm.ua packed as a .lzma stream.</summary>
        private static readonly byte[] Lzma = new[] { (byte)'^' }.Concat(Enumerable.Range(0, 74).Select(i => Convert.ToByte(
            "5d00008000ffffffffffffffff00299346ce9120a1df0f253a187352cc35b8123b795557140247328fd795c453fd1af412d762e5adf7a769c96434984e05e907536021f3ffff7d6b8000"
            .Substring(2 * i, 2), 16))).ToArray();

        /// <summary>
        /// Takes column names and values alternately; an odd count throws IndexOutOfRangeException
        /// on the missing value.
        /// </summary>
        private static void Add(string table, params object[] values)
        {
            DataRow row = TestEnv.Server.Store.Tables[table].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            TestEnv.Server.Store.Tables[table].Rows.Add(row);
        }

        private static IEnumerable<DataRow> Rows(string table, string column, object value) => TestEnv.Server.Rows(table, column, value);

        /// <summary>
        /// PlTyp decides where an import lands: 1 keeps the file's firm, while 3 sends documents to
        /// the current firm in the budget test; StatSm is restored divided by 1 000 000, so
        /// 250000000 becomes 250.0.
        /// </summary>
        private static ZvbWriter Firm(string edrpou, byte plTyp) => new ZvbWriter()
            .R(tFirm, new RpgPackFirm { EDRPOU = edrpou, ShNm = "Прогрес", UEDRPOU = "62.01", GosReg = "Печерська РДА", StatSm = 250000000, PlTyp = plTyp })
            .R(tFirm1, new RpgPackFirm1())
            .R(tFirm2, new RpgPackFirm2 { LeadPOS = "Директор" });

        /// <summary>A card of the form (with a classifier's report code when rep is set) and its values (line, table, text).</summary>
        private static ZvbWriter Card(ZvbWriter w, string form, int docId, int parent, bool rep, params (int line, int tab, string val)[] values)
        {
            // CrtTim counts minutes, so 605 restores with CrtDat as 10:05; the record's SendStt of
            // 3 is not what ends up in the card row, which is asserted as 10.
            w.R(tKRT, new RpgPackFirmKrt { DatPer = Stay(2025, 3, 1), PerRcd = 10, CrtDat = Stay(2025, 4, 10), CrtTim = 605, Dat = Stay(2025, 4, 10) })
                .R(tKRT1, new RpgPackFirmKrt1 { CdFrm = form })
                .R(tKRT2, new RpgPackFirmKrt2 { DocID = docId, SendStt = 3, IDParent = parent })
                .R(tKRTCARDNAME, "Документ " + docId);
            if (rep)
                w.R(tKRTREPCODENUM, "01").R(tKRTREPCODENAME, "Київ").R(tKRTREPCLASSIFNAME, "koatuu ");
            foreach (var v in values)
                w.R(tKRTRK, new RpgPackFirmKrtRk { Line = v.line, Tab = v.tab }).R(tKRTRKVAL, Cp(v.val));
            return w;
        }

        private static void AddForms()
        {
            // Only these two form codes resolve; a card of any other code has an unknown form.
            Add("FORM", "CODE", 500L, "CHARCODE", "J0100115", "NAME", "Декларація", "CLS", (short)1);
            Add("FORM", "CODE", 501L, "CHARCODE", "QSREQ001", "NAME", "Запит");
        }

        [Fact]
        public void Restore_CreatesFirmWithItsRecordsAndDocuments()
        {
            TestEnv.Run(() =>
            {
                AddForms();
                Add("HBKved", "CODE", 7L, "NUM", "62.01", "NAME", "Програмування");
                Add("HBCountry", "CODE", 1L, "NUM", "804", "NAME", "Україна");
                Add("CLASSIF", "CODE", 3L, "NAME", "KOATUU");
                byte[] cert = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "gov-future.cer"));
                // ENTQTY, EMAIL and KVED come from the tFirmDop blob, the KVED code being looked
                // up in HBKved by '62.01'.
                ZvbWriter w = Firm("33334444", 1)
                    .R(tFirmAdr, new RpgPackFirmAdr { Cd = 1, NmStr = "Україна", NmObl = "Одеська", NmUl = "Хрещатик", NmDom1 = "1" })
                    .R(tFirmAdr2, new RpgPackFirmAdr2 { TipUl = "" })
                    .R(tFirmAdrTel, new RpgPackFirmAdrTel { NumTel = "0441234567", PrFax = 1 })
                    .R(tFirmOsn, new RpgPackFirmOsn { Name = "Засновник", StatSm = 5000000 }).R(tFirmOsn1, new RpgPackFirmOsn1 { Val = 980 })
                    .R(tFirmBnk, new RpgPackFirmBnk { Bank = 300001, Sch = "UA01" }).R(tFirmBnk1, new RpgPackFirmBnk1 { CdVal = 980 }).R(tFirmBnkMain, new byte[] { 1 })
                    .R(tFirmDop, Blob("sOrgF_KolP", "12", "sOrgF_Email", "info@firm.ua", "sOrgF_KvedCd", "62.01"))
                    .R(tFlcRec, new RpgFlcRec { INN = "1234567890", FIO = "Петренко Петро", CdNal = "2650", Flg = 0x09, DatBir = Stay(1990, 5, 1) })
                    .R(tPersExp, new ZvPersExp { PFUEXPCODE = "ЗГ", NUM_NAK = "15" })
                    .R(tHBPartnerGrp, new ZvHBPartnerGrp { Num = "1", Name = "Постачальники" })
                    .R(tHBPartner, new ZvHBPartner { Num = "10", Name = "ТОВ Партнер", Flg = 1 })
                    .R(tHBPartnerAdr, new ZvHBPartnerAdr { Country = "Україна", Jur = 1, CommentsSize = 6 }, Cp("склад"), new byte[] { 0 })
                    .R(tHBPartnerAdrTel, new ZvHBPartnerAdrTel { TelNum = "555", CityCode = "044" })
                    .R(tHBPartnerBnk, new ZvHBPartnerBnk { Main = 1, Bank = 300001, AccNum = "UA02" })
                    .R(tHBPartnerHistory, new ZvHBPartnerHistory { HistoryDate = 45000, HistoryTextSize = 4, CommentsSize = 0 }, Cp("нова"));
                // Card 71 carries three values and report codes; card 72, of the request form,
                // names 71 as its parent.
                Card(w, "J0100115", 71, 0, true, (1, 3, "1500"), (2, 3, "200"), (1, 4, "7"));
                Card(w, "QSREQ001", 72, 71, false, (1, 1, "так"))
                    .R(tJrnlData2, new ZvCardJournal2 { res = BitConverter.GetBytes(71) })
                    .R(tJrnlOpr, new ZvCardJournalOper { FileName = "J0100115_1", OperType = 1, Notes = "Підписано директором", KvtNum = "0", DataFileSize = 3 }, new byte[] { 1, 2, 3 })
                    .R(tJrnlOpr, new ZvCardJournalOper { FileName = "J0100115_1", OperType = 3, KvtNum = "2", KvtStt = 1 })
                    .R(tDOCSIGN, new ZvDocSign { DocID = 71, FILENAME = "j0100115_1.xml", STATE = 1, SIGNFILESize = 2 }, new byte[] { 9, 9 })
                    .R(tUKRCERTD, cert)
                    .R(tCERTREQ, new ZvCertReq { SERIAL = "AB12", NAME = "Петренко", ORGEDRPOU = "33334444", STATUS = 1 })
                    .R(tArcTableName, "MailServers").R(tArcTableData, Lzma)
                    .R(tArcTableName, "HBVO").R(tArcTableData, Blob("NUM", "1", "LASTNAME", "Іванов"))
                    .R(tArcTableName, "EXPDOCCOUNTER").R(tArcTableData, Blob("FORM", "500", "CDOCCNT", "4"))
                    .R(tFSPP_Src, new ZvFSpp_Src { REPYEAR = 2025, TAB1_A2 = "А2" });

                // Restore writes everything to the store; DstFirmCode is the code of the new ORG
                // row.
                var restore = new ZvbRestore(w.Save());
                restore.Restore(new ThRestoreParams());

                long org = restore.DstFirmCode;
                DataRow firm = Rows("ORG", "CODE", org).Single();
                Assert.Equal("33334444", restore.RestoredFirmEdrpou);
                Assert.Equal(1, Convert.ToInt32(firm["JUR"]));
                // Both the firm's and the founder's StatSm are divided by 1 000 000, and ENTQTY 12
                // comes from the blob's sOrgF_KolP.
                Assert.Equal(new object[] { "Прогрес", 250.0, 12L, 7L, "Директор" }, new[] { firm["NAME"], firm["STATFUND"], firm["ENTQTY"], firm["KVED"], firm["LEADPOS"] });
                DataRow adr = Rows("ORGADR", "ORG", org).Single();
                // The country is resolved through HBCountry to code 1 and the street is stored as
                // an HBStreet row referenced by code.
                Assert.Equal(new object[] { 1L, "info@firm.ua", "Хрещатик" }, new[] { adr["COUNTRY"], adr["EMAIL"], Rows("HBStreet", "CODE", adr["STREET"]).Single()["NAME"] });
                // A region name found in no directory is reported in ErrorSprList rather than
                // stopping the restore.
                Assert.Contains("Одеська", restore.ErrorSprList.ToString());
                Assert.Equal("0441234567", Rows("ORGADRTEL", "ORGADR", adr["CODE"]).Single()["TELNUM"]);
                Assert.Equal(5.0, Rows("ORGFND", "ORG", org).Single()["STATSUM"]);
                Assert.Equal("UA01", Rows("ORGBNK", "ORG", org).Single()["ACCNUM"]);
                DataRow person = Rows("PHYSPERSONS", "IDORG", org).Single();
                Assert.Equal(new object[] { "Петренко Петро", "2650", (short)1, new DateTime(1990, 5, 1) }, new[] { person["NAME"], person["TAXINSPNUM"], person["SPFU"], person["BIRTHDATE"] });
                Assert.Equal("15", Rows("PHYSPERSONSEXP", "PERSCODE", person["CODE"]).Single()["NUM_NAK"]);
                DataRow partner = Rows("HBPARTNER", "IDPARTNERGRP", Rows("HBPARTNERGRP", "IDORG", org).Single()["CODE"]).Single();
                DataRow padr = Rows("HBPARTNERADR", "IDPARTNER", partner["CODE"]).Single();
                Assert.Equal(new object[] { (short)1, "склад", "044", "UA02", "нова" }, new[] { partner["NREZ"], padr["COMMENTS"],
                    Rows("HBPARTNERADRTEL", "PARTNERADR", padr["CODE"]).Single()["CITYCODE"], Rows("HBPARTNERBNK", "IDPARTNER", partner["CODE"]).Single()["ACCNUM"],
                    Rows("HBPARTNERHISTORY", "IDPARTNER", partner["CODE"]).Single()["HISTORYTEXT"] });

                // The form 500 card is found by its FORM code, then its child by IDPARENT.
                DataRow card = Rows("CARD", "ORGCODE", org).Single(c => (long)c["FORM"] == 500);
                DataRow child = Rows("CARD", "IDPARENT", card["CODE"]).Single();
                Assert.Equal(new object[] { new DateTime(2025, 4, 10, 10, 5, 0), 10, "01" }, new[] { card["CRTDATE"], card["SENDSTT"], Rows("REPCODE", "CODE", card["IDREPCODE"]).Single()["NUM"] });
                // Field names are built from line and table; values keep the order they had in the
                // file.
                Assert.Equal(new[] { "R01G3=1500", "R02G3=200", "R01G4=7" }, Rows("CARDVALUE", "CARDCODE", card["CODE"]).Select(v => v["FIELD"] + "=" + v["VALUE"]));
                Assert.Equal("так", Rows("CARDVALUE", "CARDCODE", child["CODE"]).Single()["VALUE"]);
                // The child card, of the request form, also gets a GOVQRY row.
                Assert.Single(Rows("GOVQRY", "CARDCODE", child["CODE"]));
                // The two journal records restore as three operations, stored as short.
                Assert.Equal(new object[] { 1, 7, 10 }, Rows("CARDJOURNALOPER", "CARDCODE", card["CODE"]).Select(j => (object)(int)(short)j["OPERTYPE"]));
                DataRow sign = Rows("DOCSIGN", "CARDCODE", card["CODE"]).Single();
                // The signature file name is upper-cased and its STATE is stored as 7, not the
                // record's 1.
                Assert.Equal(new object[] { "J0100115_1.XML", 7 }, new[] { sign["FILENAME"], sign["STATE"] });
                // The certificate record becomes a CERTIF row found by the certificate's serial
                // number, under EDRPOU 11111111.
                Assert.Equal("11111111", Rows("CERTIF", "SN", new System.Security.Cryptography.X509Certificates.X509Certificate2(cert).SerialNumber).Single()["EDRPOU"]);
                Assert.Single(Rows("CERTREQ", "SERIAL", "AB12"));
                // Archived tables are restored for the new firm by IDORG: mail servers from the
                // compressed stream, HBVO and EXPDOCCOUNTER from blobs, with CDOCCNT stored as
                // short 4.
                Assert.Equal(new object[] { "smtp.firm.ua", "Іванов", (short)4, "А2" }, new[] { Rows("MAILSERVERS", "IDORG", org).Single()["SMTP_SERVER"],
                    Rows("HBVO", "IDORG", org).Single()["LASTNAME"], Rows("EXPDOCCOUNTER", "IDORG", org).Single()["CDOCCNT"], Rows("FSPP_SRC", "IDORG", org).Single()["TAB1_A2"] });
            });
        }

        [Fact]
        public void Restore_TakesAFileWithoutItsOptionalRecords()
        {
            TestEnv.Run(() =>
            {
                AddForms();
                // A firm with neither tFirm2 nor tFirmAdr2, and no cards.
                ZvbWriter w = new ZvbWriter().R(tFirm, new RpgPackFirm { EDRPOU = "33335555", ShNm = "Дубок", PlTyp = 1 }).R(tFirm1, new RpgPackFirm1())
                    .R(tFirmAdr, new RpgPackFirmAdr { Cd = 1, NmUl = "Садова", NmDom1 = "2" });
                var restore = new ZvbRestore(w.Save());
                restore.Restore(new ThRestoreParams());
                Assert.Equal("Дубок", Rows("ORG", "CODE", restore.DstFirmCode).Single()["NAME"]);
                // The address is still restored without its tFirmAdr2 record.
                Assert.Single(Rows("ORGADR", "ORG", restore.DstFirmCode));

                // A card with a journal operation but no signature record.
                w = Card(Firm("33336666", 1), "J0100115", 81, 0, false, (1, 1, "1"))
                    .R(tJrnlData2, new ZvCardJournal2 { res = BitConverter.GetBytes(81) })
                    .R(tJrnlOpr, new ZvCardJournalOper { FileName = "J0100115_2", OperType = 1, KvtNum = "0" });
                restore = new ZvbRestore(w.Save());
                restore.Restore(new ThRestoreParams());
                DataRow card = Rows("CARD", "ORGCODE", restore.DstFirmCode).Single();
                Assert.Single(Rows("CARDJOURNALOPER", "CARDCODE", card["CODE"]));
                // A DOCSIGN row exists for the card even though the file holds no tDOCSIGN record.
                Assert.Single(Rows("DOCSIGN", "CARDCODE", card["CODE"]));
            });
        }

        [Fact]
        public void Restore_RefusesFirmThatExists()
        {
            TestEnv.Run(() =>
            {
                AddForms();
                // EDRPOU 12345678 already belongs to a firm in the store.
                string file = Card(Firm("12345678", 1), "J0100115", 1, 0, false, (1, 1, "1")).Save();
                Exception e = Assert.ThrowsAny<Exception>(() => new ZvbRestore(file).Restore());
                Assert.Equal("Підприємство з кодом ЄДРПОУ 12345678 () вже існує. Відновлення неможливе.", e.Message);
                // Refusal happens before anything is written: ORG keeps its two rows and no card
                // is added.
                Assert.Equal(2, TestEnv.Server.Store.Tables["ORG"].Rows.Count);
                Assert.Empty(TestEnv.Server.Rows("CARD"));
            });
        }

        [Fact]
        public void Restore_RefusesDamagedFile()
        {
            TestEnv.Run(() =>
            {
                // An unknown record type, 999, makes the reader report the file as damaged.
                string file = new ZvbWriter().R((eStgTypes)999, new byte[0]).Save();
                Assert.Equal("Файл резервної копії пошкоджено.", Assert.ThrowsAny<Exception>(() => new ZvbRestore(file).Restore()).Message);
            });
        }

        [Fact]
        public void ImportZvbFile_AddsDocumentsToTheFirmFound()
        {
            TestEnv.Run(() =>
            {
                AddForms();
                DataTable rows = ZvbRestore.ImportZvbFile(Card(Firm("87654321", 1), "J0100115", 1, 0, false, (1, 1, "1")).Save());
                // The file's firm is matched by EDRPOU to existing ORG code 2, and the returned
                // table carries that IDORG.
                Assert.Equal(2L, rows.Rows.Cast<DataRow>().Single()["IDORG"]);
                Assert.Equal("1", Rows("CARDVALUE", "CARDCODE", Rows("CARD", "ORGCODE", 2L).Single()["CODE"]).Single()["VALUE"]);
                // Import adds no ORG row.
                Assert.Equal(2, TestEnv.Server.Store.Tables["ORG"].Rows.Count);
            });
        }

        [Fact]
        public void ImportZvbFile_ValuesOfACardWithAnUnknownFormAreNotStored()
        {
            TestEnv.Run(() =>
            {
                AddForms();
                ZvbWriter w = Card(Firm("87654321", 1), "J0100115", 1, 0, false, (1, 1, "1"));
                // The nested Card calls append to the same writer, so the file holds cards 1, 2
                // with the unknown form X0000001, and 3.
                Card(Card(w, "X0000001", 2, 0, false, (1, 1, "x1")), "J0100115", 3, 0, false, (1, 1, "3"));
                ZvbRestore.ImportZvbFile(w.Save());
                // Values of the known-form cards are stored in file order while the unknown form's
                // value is dropped.
                Assert.Equal(new[] { "1", "3" }, Rows("CARD", "ORGCODE", 2L).SelectMany(c => Rows("CARDVALUE", "CARDCODE", c["CODE"])).Select(v => v["VALUE"]));
                Assert.Empty(Rows("CARDVALUE", "VALUE", "x1"));
            });
        }

        [Fact]
        public void ImportZvbFile_BudgetFileGoesToTheCurrentFirm()
        {
            TestEnv.Run(() =>
            {
                AddForms();
                // A file with PlTyp 3 imported with Move goes to ORG code 1, the current firm,
                // instead of the firm its EDRPOU matches.
                DataTable rows = ZvbRestore.ImportZvbFile(Card(Firm("87654321", 3), "J0100115", 1, 0, false, (1, 1, "1")).Save(), DocMoveType.Move);
                Assert.Equal(1L, rows.Rows.Cast<DataRow>().Single()["IDORG"]);
            });
        }

        [Fact]
        public void ReadStayDate_ShiftsTheDayCount()
        {
            // The UInt16 written by Stay is read back and the shift undone, giving the same date.
            var rd = new BinaryReader(new MemoryStream(BitConverter.GetBytes(Stay(2025, 3, 1))));
            Assert.Equal(new DateTime(2025, 3, 1), ZvbRestore.ReadStayDate(rd));
        }
    }
}
