// Stand-in for the application server's service that loads data of older versions (restores, .ZVB files).
using System;
using System.Collections.Generic;
using System.Data;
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

        // The ZVB restore's members (ZvbRestore): written with that job.
        public void Init(string login, string password) => throw new NotImplementedException();
        public void Term() => throw new NotImplementedException();
        public Guid BeginUpdate() => throw new NotImplementedException();
        public void EndUpdate(Guid session) => throw new NotImplementedException();
        public DataTable BuildTable(Guid session, string tableName) => throw new NotImplementedException();
        public DataTable UploadTable(Guid session, ref DataTable table, string keyCol, string genName) => throw new NotImplementedException();
        public DataTable UploadTableAndCommit(Guid session, ref DataTable table, string keyCol, string genName) => throw new NotImplementedException();
        public void UpdateTable(Guid session, DataTable table, string keyCol) => throw new NotImplementedException();
        public void LoadCardValBlob(Guid session, long cardCode, int formCode, DateTime perDate, long orgCode, List<CardBlobItem> items) => throw new NotImplementedException();
        public void FillFormTypeMonthPers(long orgCode) => throw new NotImplementedException();
        public void ConvertNotCalssIfCard(long orgCode) => throw new NotImplementedException();
        public void UpdateCardIDParent(Guid session, Dictionary<long, long> parents) => throw new NotImplementedException();
        public void ConvertDocToCertReq(Guid session, long orgCode, DataTable certReq) => throw new NotImplementedException();
        public void FillFormPrtByPart(Guid session, long orgCode) => throw new NotImplementedException();
    }
}
