// Stand-in for the application server's payroll (ZRP) backup service: it hands out a firm's payroll records in
// the archive's record layout, clears a firm's payroll tables and stores restored records with new keys.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PayInterface.Backup;
using ZvitInterface.Backup;

namespace Server
{
    public partial class AppServer : IPayBackupMgr
    {
        private readonly Dictionary<Guid, (Dictionary<string, Table> tables, Dictionary<string, IEnumerator<DataRow>> cursors)> _downloads =
            new Dictionary<Guid, (Dictionary<string, Table>, Dictionary<string, IEnumerator<DataRow>>)>();
        private readonly Dictionary<Guid, BlobStream> _blobs = new Dictionary<Guid, BlobStream>();

        private void SchemaPayBackup()
        {
            AddSchema("HBDEPART", new[] { ("DEPCODE", typeof(long)) });
            foreach (string t in new[] { "PHYSPERSONS", "ZRPVO", "ZRPHBSPSOST" })
                AddSchema(t, new[] { ("CODE", typeof(long)), ("IDORG", typeof(long)), ("NAME", typeof(string)) });
            AddSchema("ZRPREPCFG", new[] { ("CODE", typeof(long)), ("IDORG", typeof(long)), ("IDVO", typeof(long)) });
            AddSchema("ZRPBOARD", new[] { ("CODE", typeof(long)), ("IDPERS", typeof(long)) }.Concat(Enumerable.Range(1, 31).Select(d => ($"D{d:D2}", typeof(long)))));
            AddSchema("ZRPCALCVO", new[] { ("CODE", typeof(long)), ("IDPERS", typeof(long)), ("IDVO", typeof(long)), ("SUMMA", typeof(double)) });
            AddSchema("ZRPLICHISTORY", new[] { ("CODE", typeof(long)), ("IDORG", typeof(long)) });
        }

        public string GetTableSchemaXML(string name, string sname, out TableSchema schema)
        {
            schema = new TableSchema { Table = Store.Tables[name].Clone() };
            return TableSchemaXml(name, sname);
        }

        public Guid BeginDownload(Dictionary<string, TableSchema> schemas, Dictionary<string, Table> tables)
        {
            Guid session = Guid.NewGuid();
            _downloads[session] = (tables, new Dictionary<string, IEnumerator<DataRow>>());
            return session;
        }

        /// <summary>The firm's next record of the table, false after the last.</summary>
        public bool GetNextTableRecord(Guid session, string sname, long firm, out byte[] data)
        {
            var (tables, cursors) = _downloads[session];
            if (!cursors.TryGetValue(sname, out IEnumerator<DataRow> cursor))
            {
                Table t = tables[sname];
                cursors[sname] = cursor = Rows(t.Name).Where(r => OfFirm(t, r, s => tables.TryGetValue(s, out Table p) ? p : null, firm)).ToList().AsEnumerable().GetEnumerator();
            }
            data = cursor.MoveNext() ? Record(cursor.Current) : null;
            return data != null;
        }

        public void EndDownload(Guid session, bool commit) => _downloads.Remove(session);

        /// <summary>The store has no triggers.</summary>
        public void ChangeTrigger(string trigger, bool active) { }

        public void TruncTableByRefTables(Table table, Dictionary<string, Table> tables, long firm) =>
            TruncTableByRefTables(table, tables.Values.ToList(), firm);

        public Guid BeginUpload() => Guid.NewGuid();

        public Guid CreateBlobStream(string column, int length)
        {
            Guid id = Guid.NewGuid();
            _blobs[id] = new BlobStream(column, length);
            return id;
        }

        public void BlobStreamWriteChunk(Guid stream, byte[] buffer, int count) => _blobs[stream].WriteChunk(buffer, count);

        /// <summary>Stores the rows; each generated key is added to the table's old-to-new map.</summary>
        public Tuple<DataTable, Dictionary<string, Dictionary<long, long>>> UploadManyRecords(Guid session, DataTable rows, string key, string gen,
            bool onlyNew, List<string> onlyNewKeys, ref Dictionary<string, Dictionary<long, long>> tabKeys, OnProgressHandler progress)
        {
            DataTable result = rows.Clone();
            foreach (DataRow r in rows.Rows)
            {
                long old = key != null ? Convert.ToInt64(r[key]) : 0;
                DataRow stored = UploadRow(r, key, gen, onlyNew, onlyNewKeys);
                if (key != null && gen != null)
                {
                    if (!tabKeys.ContainsKey(rows.TableName))
                        tabKeys[rows.TableName] = new Dictionary<long, long>();
                    tabKeys[rows.TableName][old] = Convert.ToInt64(stored[key]);
                }
                Fill(result, new[] { stored });
            }
            return Tuple.Create(result, tabKeys);
        }

        public DataTable UploadRecord(Guid session, DataTable row, List<Guid> blobStreams, string key, string gen, bool onlyNew, List<string> onlyNewKeys)
        {
            DataRow stored = UploadRow(row.Rows[0], key, gen, onlyNew, onlyNewKeys);
            foreach (Guid id in blobStreams)
            {
                stored[_blobs[id].Column] = _blobs[id].ToArray();
                _blobs.Remove(id);
            }
            return Fill(row.Clone(), new[] { stored });
        }

        public void UpdateFieldKey(string table, string field, long oldKey, long newKey)
        {
            foreach (DataRow r in Rows(table, field, oldKey).ToList())
                r[field] = newKey;
        }

        /// <summary>The store keeps no payroll defaults of a firm to fill in after a restore.</summary>
        public void InsertLostData(long firm) { }
    }
}
