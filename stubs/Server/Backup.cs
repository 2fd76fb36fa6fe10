// Stand-in for the application server's backup service: it writes firm (ZBK) and full (ZBF) archives of the store
// into temp streams, empties and reloads tables for a full restore, and stores a selective restore's records with
// new keys.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ZipWrapper;
using ZvitInterface;
using ZvitInterface.Backup;

namespace Server
{
    public partial class AppServer : IBackup
    {
        private readonly Dictionary<Guid, Stream> _tempStreams = new Dictionary<Guid, Stream>();

        private void SchemaBackup()
        {
            AddSchema("CARD", new[] { ("IDREPCODE", typeof(long)), ("MODUSER", typeof(long)), ("CRTUSER", typeof(long)), ("IMPUSER", typeof(long)) });
            AddSchema("ORGADR", new[] { ("CODE", typeof(long)), ("ORG", typeof(long)), ("ADDR", typeof(string)) });
            // The tree's tables no other service keeps, with the keys and references the restore reads.
            foreach (string t in new[] { "FJ1201501_TAB1", "FJ1201501_TAB2" })
                AddSchema(t, new[] { ("CODE", typeof(long)), ("CARDCODE", typeof(long)), ("NAKLCODE", typeof(long)) });
            AddSchema("ADDRBOOK", new[] { ("CODE", typeof(long)), ("IDORG", typeof(long)) });
            AddSchema("LOGSEVENT", new[] { ("CODE", typeof(long)), ("IDORG", typeof(long)), ("IDUSER", typeof(long)) });
        }

        /// <summary>
        /// The archive: the header with the firm list, then the zip entries "tree", "schema" and either "data" (the
        /// firms' records, each parent record just before its children, then the payroll part; whole tables
        /// (fullbak) only in a full backup) or, for a full backup, "header" first and one entry per table. The store
        /// is held for the whole run, so the archive is one consistent state; a cancel stops the writing.
        /// </summary>
        public Guid CreateBackupOnServer(long userId, BakFirms firms, IProgressParam progress, string tempDir)
        {
            Guid id = NewTempStream(tempDir ?? Path.GetTempPath());
            Stream stream = _tempStreams[id];
            lock (Store)
            {
                BinaryWriter hdr = new BinaryWriter(stream);
                new Header { Version = Convert.ToInt32(VersionRaw), PFUArm = PFUArm ? 1 : 0 }.ToStream(hdr, firms);
                hdr.Flush();
                ZipWriter zw = new ZipWriter(stream);
                BackTree tree = new BackTree(BackTree.GetCfgData());
                List<Table> tables = new List<Table>();
                TreeTables(tree, tables);
                tables = tables.Where(t => Store.Tables.Contains(t.Name)).ToList();
                progress.ProgressMax = tables.Sum(t => Store.Tables[t.Name].Rows.Count);
                progress.ProgressCur = 0;
                if (firms.FullBackup)
                {
                    zw.AddEntry(new ZipEntry("header"));
                    ZvitClientInterface.Backup.Backup.HeaderToStream(zw);
                }
                byte[] treeData = BackTree.GetCfgData();
                zw.AddEntry(new ZipEntry("tree"));
                zw.Write(BitConverter.GetBytes(treeData.Length), 0, 4);
                zw.Write(treeData, 0, treeData.Length);
                zw.AddEntry(new ZipEntry("schema"));
                foreach (Table t in tables)
                {
                    byte[] schema = Encoding.UTF8.GetBytes(TableSchemaXml(t.Name, t.SName));
                    zw.Write(BitConverter.GetBytes(schema.Length), 0, 4);
                    zw.Write(schema, 0, schema.Length);
                }
                if (firms.FullBackup)
                {
                    foreach (Table t in tables)
                    {
                        zw.AddEntry(new ZipEntry(t.SName) { Zip64 = true });
                        foreach (DataRow row in Rows(t.Name).ToList())
                        {
                            if (IsDoCancel(progress.CancelThredID)) break;
                            byte[] rec = Record(row);
                            zw.Write(rec, 0, rec.Length);
                            progress.ProgressCur++;
                        }
                    }
                }
                else
                {
                    zw.AddEntry(new ZipEntry("data") { Zip64 = true });
                    foreach (TreeNode node in tree.Nodes.Where(n => n.BackTable.Name != "ORG" && !n.BackTable.FullBak && Store.Tables.Contains(n.BackTable.Name)))
                        WriteRecords(zw, node, Rows(node.BackTable.Name), progress);
                    foreach (BakFirm firm in firms)
                        foreach (TreeNode node in tree.Nodes.Where(n => n.BackTable.Name == "ORG"))
                            WriteRecords(zw, node, Rows("ORG", "CODE", GetOrgCode(firm.EDRPOU, firm.Dept)), progress);
                    if (!IsDoCancel(progress.CancelThredID))
                        new ZvitClientInterface.Backup.PayBackup().Create(progress, firms, zw);
                }
                zw.Close();
            }
            return id;
        }

        /// <summary>Each record of the "data" entry, then the records of its children that refer to it.</summary>
        private void WriteRecords(ZipWriter zw, TreeNode node, IEnumerable<DataRow> rows, IProgressParam progress)
        {
            byte[] name = Encoding.UTF8.GetBytes(node.BackTable.SName);
            foreach (DataRow row in rows.ToList())
            {
                if (IsDoCancel(progress.CancelThredID)) return;
                byte[] rec = Record(row);
                zw.Write(new[] { (byte)name.Length }, 0, 1);
                zw.Write(name, 0, name.Length);
                zw.Write(BitConverter.GetBytes(rec.Length), 0, 4);
                zw.Write(rec, 0, rec.Length);
                progress.ProgressCur++;
                foreach (TreeNode child in node.Nodes)
                {
                    TableRef r = child.BackTable.RefsTo.FirstOrDefault(x => !x.IsCycleRef && x.SDstTable == node.BackTable.SName);
                    if (r != null && Store.Tables.Contains(child.BackTable.Name) && Store.Tables[child.BackTable.Name].Columns.Contains(r.SrcField) && !row.IsNull(r.DstField))
                        WriteRecords(zw, child, Rows(child.BackTable.Name, r.SrcField, row[r.DstField]), progress);
                }
            }
        }

        private static void TreeTables(TreeNode node, List<Table> list)
        {
            if (node.BackTable != null) list.Add(node.BackTable);
            foreach (TreeNode child in node.Nodes) TreeTables(child, list);
        }

        /// <summary>A table's definition in the archive: &lt;table name sname&gt;&lt;column name datatype/&gt;...</summary>
        private string TableSchemaXml(string name, string sname) =>
            new XElement("table", new XAttribute("name", name), new XAttribute("sname", sname),
                Store.Tables[name].Columns.Cast<DataColumn>().Select(c => new XElement("column", new XAttribute("name", c.ColumnName),
                    new XAttribute("datatype", c.DataType.FullName)))).ToString();

        /// <summary>One row as the restore reads it: per column a null flag byte, then the value.</summary>
        private static byte[] Record(DataRow row)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            foreach (DataColumn c in row.Table.Columns)
            {
                w.Write((byte)(row.IsNull(c) ? 1 : 0));
                switch (row.IsNull(c) ? null : row[c])
                {
                    case byte[] b: w.Write(b.Length); w.Write(b); break;
                    case string s: byte[] u = Encoding.UTF8.GetBytes(s); w.Write(u.Length); w.Write(u); break;
                    case DateTime d: w.Write(d.ToOADate()); break;
                    case byte v: w.Write(v); break;
                    case short v: w.Write(v); break;
                    case int v: w.Write(v); break;
                    case long v: w.Write(v); break;
                    case double v: w.Write(v); break;
                }
            }
            return ms.ToArray();
        }

        private static void ReadRecord(BinaryReader r, DataRow row)
        {
            foreach (DataColumn c in row.Table.Columns)
            {
                if (r.ReadByte() != 0) continue;
                Type t = c.DataType;
                row[c] = t == typeof(byte[]) ? r.ReadBytes(r.ReadInt32()) : t == typeof(string) ? Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()))
                    : t == typeof(DateTime) ? DateTime.FromOADate(r.ReadDouble()) : t == typeof(byte) ? r.ReadByte() : t == typeof(short) ? r.ReadInt16()
                    : t == typeof(int) ? r.ReadInt32() : t == typeof(long) ? r.ReadInt64() : (object)r.ReadDouble();
            }
        }

        private Guid NewTempStream(string dir)
        {
            Guid id = Guid.NewGuid();
            _tempStreams[id] = new FileStream(Path.Combine(dir, id.ToString("N") + ".tmp"), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            return id;
        }

        public void SeekToBegin(Guid streamId) => _tempStreams[streamId].Position = 0;

        public int ReadTempFileStream(Guid streamId, ref byte[] buffer, int count) => _tempStreams[streamId].Read(buffer, 0, count);

        public void DeleteTempFile(Guid streamId)
        {
            if (_tempStreams.TryGetValue(streamId, out Stream s))
            {
                s.Close();
                _tempStreams.Remove(streamId);
            }
        }

        /// <summary>The database size in MB, counted as 8 bytes a value.</summary>
        public long GetDBSize() => Store.Tables.Cast<DataTable>().Sum(t => (long)t.Rows.Count * t.Columns.Count * 8) / (1024 * 1024);

        public int GetLastMedocVer() => Convert.ToInt32(VersionRaw);

        public Guid CreateTempFileStream() => NewTempStream(Path.GetTempPath());

        public void WriteBufferToTempFile(Guid streamId, byte[] buffer, int count) => _tempStreams[streamId].Write(buffer, 0, count);

        public long GetTempStreamPosition(Guid streamId) => _tempStreams[streamId].Position;

        /// <summary>Loads a full archive's table entry (its rows one after another) with the keys it has; the stream is then dropped.</summary>
        public void RestoreTableStream(string tableName, DataTable schema, string gen, string key, Guid streamId)
        {
            Stream s = _tempStreams[streamId];
            s.Position = 0;
            BinaryReader r = new BinaryReader(s);
            while (s.Position < s.Length)
            {
                DataRow row = schema.NewRow();
                ReadRecord(r, row);
                Insert(schema.TableName, row);
            }
            DeleteTempFile(streamId);
        }

        /// <summary>Empties the tables (those the store has); the store has no indexes, foreign keys or triggers to hand back.</summary>
        public void ClearData(List<string> tables, out DataTable indexes, out DataTable foreignKeys, out DataTable triggers)
        {
            foreach (string t in tables.Where(Store.Tables.Contains))
                Store.Tables[t].Rows.Clear();
            indexes = foreignKeys = triggers = null;
        }

        public void RestoreIndex(DataTable indexes, DataTable foreignKeys, DataTable triggers) { }

        // Upgrades and database upkeep the store has nothing for.
        public void SetGrpForUserTmpl() { }
        public void SetTriggersActiveState(bool active) { }
        public void ClearSIGNFILE() { }
        public void ClearCasteCerts() { }
        public void SetStatisticsIndex() { }
        public void DeleteCARDUREADInsertedByTrigger(object journalCode) { }

        /// <summary>CARD.FK_IDPARENT, the one foreign key the store checks: turning it on fails while a parent is missing.</summary>
        public void EnableForeignKey(string table, string foreignKey, bool enable)
        {
            if (enable && Rows(table).Any(r => !r.IsNull("IDPARENT") && Row(table, "CODE", r["IDPARENT"]) == null))
                throw new Exception("violation of FOREIGN KEY constraint \"" + foreignKey + "\" on table \"" + table + "\"");
        }

        public void ResetInvalidIDParent()
        {
            foreach (DataRow r in Rows("CARD").Where(r => !r.IsNull("IDPARENT") && Row("CARD", "CODE", r["IDPARENT"]) == null).ToList())
                r["IDPARENT"] = DBNull.Value;
        }

        /// <summary>Firms whose main firm is gone lose the link.</summary>
        public void ClearOrgMain()
        {
            foreach (DataRow r in Rows("ORG").Where(r => !r.IsNull("ORGMAIN") && Row("ORG", "CODE", r["ORGMAIN"]) == null).ToList())
                r["ORGMAIN"] = DBNull.Value;
        }

        public void TruncTableByFirm(string table, string field, long firm)
        {
            if (Store.Tables.Contains(table))
                foreach (DataRow r in Rows(table, field, firm).ToList())
                    r.Delete();
        }

        public void TruncTableByRefTables(Table table, List<Table> tables, long firm)
        {
            if (Store.Tables.Contains(table.Name))
                foreach (DataRow r in Rows(table.Name).Where(r => OfFirm(table, r, s => tables.Find(t => t.SName == s), firm)).ToList())
                    r.Delete();
        }

        /// <summary>
        /// Whether a row belongs to the firm: the firm's ORG row, a row whose references lead to it, or (a table
        /// without references) a row whose IDORG is the firm.
        /// </summary>
        private bool OfFirm(Table t, DataRow row, Func<string, Table> table, long firm)
        {
            if (t.Name == "ORG")
                return Convert.ToInt64(row["CODE"]) == firm;
            if (t.RefsTo.Count == 0)
                return row.Table.Columns.Contains("IDORG") && !row.IsNull("IDORG") && Convert.ToInt64(row["IDORG"]) == firm;
            return t.RefsTo.Where(r => !r.IsCycleRef && row.Table.Columns.Contains(r.SrcField) && !row.IsNull(r.SrcField)).Any(r =>
                table(r.SDstTable) is Table p && Store.Tables.Contains(p.Name) && Rows(p.Name, r.DstField, row[r.SrcField]).Any(pr => OfFirm(p, pr, table, firm)));
        }

        public void TruncREPCODE()
        {
            if (Store.Tables.Contains("REPCODE"))
                Store.Tables["REPCODE"].Rows.Clear();
        }

        public Guid BeginUpload(int hdrVersion) => Guid.NewGuid();

        /// <summary>Stores a row: with a generator its key is new; an OnlyNew row whose OnlyNewKeys match a stored row is not stored again.</summary>
        private DataRow UploadRow(DataRow src, string key, string gen, bool onlyNew, List<string> onlyNewKeys)
        {
            string table = src.Table.TableName;
            DataRow old = onlyNew ? Rows(table).FirstOrDefault(r => onlyNewKeys.All(k => Equals(r[k], src[k]))) : null;
            if (old != null)
                return old;
            DataRow row = Insert(table, src);
            if (gen != null)
                row[key] = NewKey(table, key);
            return row;
        }

        /// <summary>Stores the rows; the answer is the last row stored, the parent of the child records that follow the batch.</summary>
        public DataTable UploadManyRecords(Guid session, DataTable rows, string key, string gen, bool onlyNew, List<string> onlyNewKeys, OnProgressHandler progress) =>
            Fill(rows.Clone(), new[] { rows.Rows.Cast<DataRow>().Select(r => UploadRow(r, key, gen, onlyNew, onlyNewKeys)).ToList().Last() });

        public DataTable UploadRecord(Guid session, DataTable row, List<IBlobStream> blobs, string key, string gen, bool onlyNew, List<string> onlyNewKeys)
        {
            DataRow stored = UploadRow(row.Rows[0], key, gen, onlyNew, onlyNewKeys);
            foreach (BlobStream b in blobs)
                stored[b.Column] = b.ToArray();
            return Fill(row.Clone(), new[] { stored });
        }

        /// <summary>Rows whose keyField is a key of the map get the map's value in field.</summary>
        public void UpdateOldNewKeys(Guid session, string table, string field, string keyField, Dictionary<long, long> oldNew)
        {
            if (!Store.Tables.Contains(table))
                return;
            List<(DataRow row, long value)> changes = oldNew.SelectMany(kv => Rows(table, keyField, kv.Key).Select(r => (r, kv.Value))).ToList();
            foreach (var (row, value) in changes)
                row[field] = value;
        }

        public void EndUpload(Guid session) { }
    }
}
