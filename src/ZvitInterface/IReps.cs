/*
 * Declares the report service: lookups between form code, character code and card code, packet and
 * attachment navigation, card journals, opening and closing documents, XML and RTF export, the
 * signing registry and budget exports to DBF. Results come back as untyped DataTables or as typed
 * tables from RepDS and DocJournalDS, so callers read rows by column name. The heavier export and
 * signing calls return several results at once through out parameters instead of a single return
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZvitData;
using ZvitData.Services.Storage;

namespace ZvitInterface
{
    /// <summary>Reports (document cards), their journals, export and signing registry.</summary>
    public interface IReps
    {
        /// <summary>
        /// Unlike the other form lookups, this one takes the form code as an int, not a long.
        /// </summary>
        DataTable GetFormByCODE(int formCode);

        long GetFormCodeByCHARCODE(string charCode);

        long GetFormCodeByCardCode(long cardCode);

        string GetCHARCODEByCardCode(long cardCode);

        RepDS.CARDFULLDataTable GetCardByCardId(long cardCode, bool withData);

        DataTable GetCardInfoByCardCode(long cardCode);

        DataTable GetCardCodesByIdParent(long cardCode);

        bool CheckParentIsPacketDoc(long cardCode);

        /// <summary>The packet (parent) document of an attachment, or the card itself.</summary>
        long GetPacketParentDoc(long cardCode);

        DataTable GetAllPacketsByPeriod(long formCode, DateTime perDate, EPeriodType perType, long orgCode, DocMoveType moveType, long cardCode);

        /// <summary>
        /// Takes the period type as a plain int, whereas GetAllPacketsByPeriod takes an
        /// EPeriodType.
        /// </summary>
        PacketFormInfo GetPacketDPAFormList(long formCode, DateTime perDate, int perType, bool consoled, bool corp, SubSystems subSystem);

        /// <summary>System fields (user, dates, firm) of a new row, as one row.</summary>
        DataTable FillSysFields(long orgCode);

        DataTable GetCLASSIFTable();

        DataTable GetRepCode(int classifCode);

        bool CheckCLSCard(long formCode);

        void SaveDocSTT(long cardCode, int state);

        DocJournalDS.CARDJOURNALOPERDataTable GetMinCardJournal(long cardCode);

        DocJournalDS.CARDJOURNALOPERDataTable GetCardJournalWithoutDataLite(long cardCode);

        byte[] GetCardJournalData(long journalCode);

        int MarkDocOpReaded(UreadDocType docType, long cardCode, long user, DocSendStt sendStt);

        /// <summary>
        /// The only result is body, given through out; fileName is an input.
        /// </summary>
        void GetDocumentSigningData(long cardCode, string fileName, out byte[] body);

        RepDS.DOCSIGNDataTable SetDocumentToSigningReestr(long cardCode, byte[] body, string fileName);

        /// <summary>
        /// This overload also takes a ready signature and an original file name along with the
        /// body.
        /// </summary>
        RepDS.DOCSIGNDataTable SetDocumentToSigningReestr(long cardCode, byte[] body, string fileName, byte[] signature, string origFileName);

        /// <summary>
        /// Returns everything through out parameters: the export buffers, the registry rows, a
        /// validation-error flag with its exceptions, and the server streams; overrideFile and
        /// lazySigningDataLoad are inputs only.
        /// </summary>
        void SetDocumentToSigningReestrEx(long cardCode, string fileName, bool overrideFile, out List<ExpItemInfo> buffers,
            out RepDS.DOCSIGNDataTable res, out bool validationErrors, out List<ExportZDocXMLValidationException> validationExceptions,
            bool lazySigningDataLoad, out XMLServerExportStreams serverStreams);

        void CloseServerStream(ServerTransferStream stream);

        ZDocExpItem ExportContextualizedRTF(long cardCode);

        /// <summary>
        /// useServerStream is optional, so a caller that leaves it out passes false.
        /// </summary>
        List<ZDocExpItem> ExportToXmlEx(long cardCode, bool uniXml, WRITE_YOUR_ID kind, bool useServerStream = false);

        ZDocumentImplData OpenDocument(long cardCode, bool readOnly);

        void SaveExchangeDocId(string exchangeDocId, long cardCode);

        void CloseDocument(long cardCode);

        List<PeriodInfo> GetPeriodList(bool withFuture);

        DataTable GetDocsZKosht(long orgCode, DateTime perDate, int perType, List<string> charCodes);

        DataTable GetDKUFormForExport(long orgCode, DateTime perDate, int perType, List<string> charCodes, bool byCardCode);

        DataTable GetBudgetFormForExport(long orgCode, DateTime perDate, int perType, List<string> charCodes, bool byCardCode);

        /// <summary>Exports budget forms of a quarter or year to DBF files on the server; returns their paths.</summary>
        List<string> BudgetQuartedYearToBDF(long orgCode, bool isYear, bool consoled, bool corp, List<BudgetForm> forms, DateTime perDate, int perType,
            string codRozMer, string udk, string ray, string rvdk, string kpkv, bool byCardCode);

        /// <summary>Exports budget forms to DBF files on the server; returns their paths.</summary>
        List<string> BudgetToBDF(string edrpou, long orgCode, bool consoled, bool corp, List<BudgetForm> forms, DateTime perDate, int perType,
            string codRozMer, string udk, string ray, string rvdk, string kpkv, bool byCardCode);
    }
}
