using System;
using System.Collections.Generic;
using System.Data;
using ZvitInterface.Backup;

namespace PayInterface.Backup
{
    /// <summary>The server side of the payroll (ZRP) part of a backup: download, clearing and upload.</summary>
    public interface IPayBackupMgr
    {
        // Download: records come as the bytes of the "data_zrp" record layout.
        string GetTableSchemaXML(string name, string sname, out TableSchema schema);
        Guid BeginDownload(Dictionary<string, TableSchema> schemas, Dictionary<string, Table> tables);
        bool GetNextTableRecord(Guid session, string sname, long firm, out byte[] data);
        void EndDownload(Guid session, bool commit);

        // Clearing a firm's payroll data.
        long GetOrgCode(string edrpou, string dept);
        void ChangeTrigger(string trigger, bool active);
        void TruncTableByFirm(string table, string field, long firm);
        void TruncTableByRefTables(Table table, Dictionary<string, Table> tables, long firm);

        // Upload with old-to-new key maps per table.
        Guid BeginUpload();
        Guid CreateBlobStream(string column, int length);
        void BlobStreamWriteChunk(Guid stream, byte[] buffer, int count);
        Tuple<DataTable, Dictionary<string, Dictionary<long, long>>> UploadManyRecords(Guid session, DataTable rows, string key, string gen,
            bool onlyNew, List<string> onlyNewKeys, ref Dictionary<string, Dictionary<long, long>> tabKeys, OnProgressHandler progress);
        DataTable UploadRecord(Guid session, DataTable row, List<Guid> blobStreams, string key, string gen, bool onlyNew, List<string> onlyNewKeys);
        void UpdateFieldKey(string table, string field, long oldKey, long newKey);
        void InsertLostData(long firm);
        void EndUpload(Guid session);
    }
}
