using System;
using System.Collections.Generic;
using System.Data;

namespace ZvitInterface.Backup
{
    /// <summary>
    /// The server side of backup and restore: it builds archives into temp streams, loads whole
    /// tables (full restore) and uploads records with new keys (selective restore).
    /// </summary>
    public interface IBackup
    {
        // Creating an archive: the server writes it into a temp stream that the client copies.
        Guid CreateBackupOnServer(long userId, BakFirms firms, IProgressParam progress, string tempDir);
        void SeekToBegin(Guid streamId);
        int ReadTempFileStream(Guid streamId, ref byte[] buffer, int count);
        void DeleteTempFile(Guid streamId);
        long GetDBSize();
        int GetLastMedocVer();

        // Full restore: each table's entry is copied into a temp stream and loaded there.
        Guid CreateTempFileStream();
        void WriteBufferToTempFile(Guid streamId, byte[] buffer, int count);
        long GetTempStreamPosition(Guid streamId);
        void RestoreTableStream(string tableName, DataTable schema, string gen, string key, Guid streamId);
        void ClearData(List<string> tables, out DataTable indexes, out DataTable foreignKeys, out DataTable triggers);
        void RestoreIndex(DataTable indexes, DataTable foreignKeys, DataTable triggers);
        void SetGrpForUserTmpl();

        // Selective restore of firms.
        void SetTriggersActiveState(bool active);
        void EnableForeignKey(string table, string foreignKey, bool enable);
        void ResetInvalidIDParent();
        void ClearOrgMain();
        void ClearSIGNFILE();
        void ClearCasteCerts();
        void SetStatisticsIndex();
        void TruncTableByFirm(string table, string field, long firm);
        void TruncTableByRefTables(Table table, List<Table> tables, long firm);
        void TruncREPCODE();
        Guid BeginUpload(int hdrVersion);
        DataTable UploadManyRecords(Guid session, DataTable rows, string key, string gen, bool onlyNew, List<string> onlyNewKeys, OnProgressHandler progress);
        DataTable UploadRecord(Guid session, DataTable row, List<IBlobStream> blobs, string key, string gen, bool onlyNew, List<string> onlyNewKeys);
        void UpdateOldNewKeys(Guid session, string table, string field, string keyField, Dictionary<long, long> oldNew);
        void DeleteCARDUREADInsertedByTrigger(object journalCode);
        void EndUpload(Guid session);
    }
}
