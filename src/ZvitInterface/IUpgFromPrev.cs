using System;
using System.Collections.Generic;
using System.Data;
using ZvitInterface.Zvb;

namespace ZvitInterface
{
    /// <summary>
    /// Loads data of older program versions (restores, .ZVB files) into the database. Tables are
    /// uploaded inside an update session; uploads give new rows new keys.
    /// </summary>
    public interface IUpgFromPrev
    {
        void Init(string login, string password);

        void Term();

        Guid BeginUpdate();

        void EndUpdate(Guid session);

        /// <summary>An empty table with the columns of a database table.</summary>
        DataTable BuildTable(Guid session, string tableName);

        /// <summary>Inserts the rows; keyCol gets new keys from the generator genName. Returns the inserted rows.</summary>
        DataTable UploadTable(Guid session, ref DataTable table, string keyCol, string genName);

        DataTable UploadTableAndCommit(Guid session, ref DataTable table, string keyCol, string genName);

        /// <summary>Updates existing rows found by keyCol.</summary>
        void UpdateTable(Guid session, DataTable table, string keyCol);

        void LoadCardValBlob(Guid session, long cardCode, int formCode, DateTime perDate, long orgCode, List<CardBlobItem> items);

        void FillFormTypeMonthPers(long orgCode);

        void ConvertNotCalssIfCard(long orgCode);

        /// <summary>Sets the parent of restored cards: card code to parent card code.</summary>
        void UpdateCardIDParent(Guid session, Dictionary<long, long> parents);

        void ConvertDocToCertReq(Guid session, long orgCode, DataTable certReq);

        void FillFormPrtByPart(Guid session, long orgCode);

        void UpdateClassifIDParent(List<DocClassifItem> items);

        void DeleteRDINPROC();

        void UpdateRDINPROC(long orgCode);
    }
}
