/*
 * Writes a payroll backup into a zip archive and restores one from it. Create writes the entries
 * "tree_zrp" (length-prefixed tree configuration), "schema_zrp" (length-prefixed UTF-8 XML
 * schemas, one per table) and "data_zrp" (records: one name-length byte, the name, a 4-byte length
 * and the record bytes), in that order. Restore reads the header with GetBakInfo, expects the same
 * entry order, builds DataTables from the schemas, clears each target firm's rows with
 * ClearTables, then UploadTablesData decodes each record with LoadValues and uploads it. Old
 * primary keys are mapped to new ones per table so that later records' references can be rewritten
 * through OverwriteKeys. The instance fields hold progress counters, the cancel flag and pending
 * self-reference updates shared across these calls.
 */
using System;
using DMF.Config;
using DMF.Document.Operation;
using System.Text;
using System.IO;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using ZvitInterface;
using ZvitInterface.Backup;
using System.Linq;
using PayInterface.Backup;
using ZipWrapper;
using ZvitData;
using TreeNode = ZvitInterface.Backup.TreeNode;

namespace ZvitClientInterface.Backup
{
	/// <summary>
	/// The cancel flag is set to false only in the constructor, so after a cancelled Create the
	/// same instance writes no further records.
	/// </summary>
	public class PayBackup
	{
		/// <summary>
		/// Number of bytes read from "data_zrp" (counted in RealReadBytesCnt) after which the
		/// pending batch of a portion table is uploaded and the count starts again.
		/// </summary>
		private const int MAX_READ_BYTES_PORTION = 1000000;
		/// <summary>
		/// Overall progress scale; UploadTablesData maps "data_zrp" progress onto PrgsMax/2 plus
		/// 0..100, i.e. 102..202.
		/// </summary>
		private int PrgsMax = 204;	//прогрес для завантаження
		private int PrgsCur = 102;

		/// <summary>
		/// Secondary progress values, reported only by NextProgress.
		/// </summary>
		private int SecPrgsCur = 0;
		private int SecPrgsMax = 100;

		/// <summary>
		/// Per referencing column, the old keys of self-references that had no new key yet when
		/// OverwriteKeys ran; UploadTablesData resolves them with UpdateFieldKey once the table
		/// changes.
		/// </summary>
		private Dictionary<string, List<long>> dictUdateOldKeys = new Dictionary<string, List<long>> ();

		/// <summary>
		/// Records of these tables are collected into one DataTable and sent with
		/// UploadManyRecords; records of every other table are sent one at a time with
		/// UploadRecord.
		/// </summary>
		private List<string> PortionTables = new List<string> { "ZRPCALCVO", "ZRPCALCREST","ZRPCALCFUND","ZRPCALCTAX", "ZRPVOPARAMS", "ZRPPOSTING", "ZRPPOSTINGF", "ZRPLICHISTORY" };

		// Признак, указывающий, что пользователь отменил создание
		// резервной копии.
		private bool userCanceledCreateBackup = false;
		/// <summary>
		/// When true, a stop request cancels without the confirmation dialog; only the constructor
		/// assigns it here.
		/// </summary>
		private bool _CreateOnServer;    

		public PayBackup()
		{
			_CreateOnServer = false;
			userCanceledCreateBackup = false;
		}

		/// <summary>
		/// For each firm, scans the orgs listed for the login, fetches each org by code and
		/// compares EDRPOU and DEPT (a null DEPT counts as empty). Every matching org gets its own
		/// download session, and all their records go into the one "data_zrp" entry.
		/// </summary>
		public void Create(IProgressParam prmsProgress, BakFirms firms, ZipWriter zw)
		{
			DateTime start = DateTime.Now;
			IPayBackupMgr bakIntf = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IPayBackupMgr)) as IPayBackupMgr;

			try
			{
				//Выгружаем структуру таблиц
				byte[] bufTree = PayBackTree.GetCfgData();
				PayBackTree tree = new PayBackTree(bufTree);

				ZipEntry entry;

				List<Table> tabList = new List<Table>();
				Dictionary<string, TableSchema> schemas = new Dictionary<string, TableSchema>();
				Dictionary<string, Table> dictTabs = new Dictionary<string, Table>();

				//Добавляем структуру дерева таблиц
				entry = new ZipEntry("tree_zrp");
				entry.Level = 1;
				zw.AddEntry(entry);
				// Length prefix is 4 bytes in BitConverter's platform byte order; Restore reads it
				// back with BitConverter.ToInt32.
				zw.Write(BitConverter.GetBytes(bufTree.Length), 0, 4);
				zw.Write(bufTree, 0, bufTree.Length);

				// Flattens the tree depth-first so schemas are written in the same order as the
				// tree.
				R_TreeTableList(tabList, tree);

				//Добавляем схемы таблиц, которые входят в бэкап
				entry = new ZipEntry("schema_zrp");
				entry.Level = 1;
				zw.AddEntry(entry);
				foreach (Table tab in tabList)
				{
					TableSchema schema;
					byte[] buf = Encoding.UTF8.GetBytes(bakIntf.GetTableSchemaXML(tab.Name, tab.SName, out schema));
					// Both dictionaries are keyed by SName, so a table appearing twice in the tree
					// makes Add throw.
					schemas.Add(tab.SName, schema);
					dictTabs.Add(tab.SName, tab);
					zw.Write(BitConverter.GetBytes(buf.Length), 0, 4);	//size data
					zw.Write(buf, 0, buf.Length);						//data
				}
				tabList.Clear();

				//Добавляем данные таблиц
				entry = new ZipEntry("data_zrp");
				entry.Level = 1;
				entry.Zip64 = true;
				zw.AddEntry(entry);
				List<string> uniqNodes = new List<string> ();
				foreach (BakFirm firm in firms)
				{
					ZvitInterface.IOrg orgIntf = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IOrg)) as ZvitInterface.IOrg;
					foreach (ZvitData.OrgDS.OrgShortListRow dr in orgIntf.GetOrgListForLogin().OrgShortList)
					{
						OrgDS orgs = orgIntf.GetOrgByCode(Convert.ToInt64(dr.CODE));
						if (orgs.ORG.Rows.Count == 0) continue;
						string sFirmDept = (orgs.ORG[0].IsDEPTNull()) ? string.Empty : orgs.ORG[0].DEPT;
						if ((firm.EDRPOU == orgs.ORG[0].EDRPOU) && (firm.Dept == sFirmDept))
						{
							// The session is opened with all schemas and tables, and
							// R_DownloadData pulls records from it table by table.
							Guid session = bakIntf.BeginDownload(schemas, dictTabs);
							try
							{
								R_DownloadData(session, schemas, tree, Convert.ToInt64(dr.CODE), zw, bakIntf, prmsProgress, uniqNodes);
							}
							finally
							{
								// Runs in finally so the session is closed even when writing fails
								// or the user cancels.
								bakIntf.EndDownload(session, false);
							}
							
						}
					}
				}

				TimeSpan interval = DateTime.Now - start;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// For a node with a table, writes one record and returns true, or returns false when the
		/// session has no further record; callers therefore loop until false. For a node without a
		/// table, drains every child in turn and returns true unless the user cancels.
		/// </summary>
		bool R_DownloadData(Guid session, Dictionary<string, TableSchema> schemas, TreeNode root, long firms, ZipWriter zw, IPayBackupMgr bakIntf, IProgressParam prmsProgress, List<string> uniqNodes)
		{
			// Once cancelled, every call returns false at once, so all enclosing loops unwind.
			if (this.userCanceledCreateBackup)
			{
				return false;
			}

			if (root.BackTable != null)
			{
				TableSchema schema = schemas[root.BackTable.SName];
				
				byte[] data;
				
				if (!bakIntf.GetNextTableRecord(session, root.BackTable.SName, firms, out data))
				{
					return false;
				}

				//write table name
				byte[] buf = Encoding.UTF8.GetBytes(root.BackTable.SName);
				// Only the first byte of the short is written, which on little-endian platforms is
				// the name length; UploadTablesData reads exactly one length byte.
				zw.Write(BitConverter.GetBytes((short)((byte)buf.Length)), 0, 1);
				zw.Write(buf, 0, buf.Length);

				//write data size
				buf = BitConverter.GetBytes(data.Length);				
				// Record length is 4 bytes, followed by the raw record whose layout LoadValues
				// decodes.
				zw.Write(buf, 0, buf.Length);

				//write data
				zw.Write(data, 0, data.Length);
			}
			else
			{
				foreach (TreeNode subNode in root.Nodes)
				{
					// A stop request is checked before each child; in server mode it cancels
					// without asking.
					if (prmsProgress.StopProcess)
					{
						if (!_CreateOnServer && MsgBox.Show("Ви впевнені що бажаєте скасувати створення резервної копії?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
						{
							// The user declined, so the request is cleared and export continues.
							prmsProgress.StopProcess = false;
						}
						else
						{
							// Пользователь действительно отменил создание
							// резервной копии, надо выйти из метода.
							this.userCanceledCreateBackup = true;
							return false;
						}
					}
					while (R_DownloadData(session, schemas, subNode, firms, zw, bakIntf, prmsProgress, uniqNodes)) ;

					// The current value is raised only while it stays below ProgressMax - 1: with
					// max 10, 8 becomes 9, and 9 stays 9.
					if (prmsProgress.ProgressMax > prmsProgress.ProgressCur + 1)
						prmsProgress.ProgressCur++;
				}
			}

			return true;
		}

		/// <summary>
		/// Pre-order walk: a node's own table is added before its children's; nodes without a table
		/// only contribute their children.
		/// </summary>
		void R_TreeTableList(List<Table> list, TreeNode root)
		{
			if (root.BackTable != null)
				list.Add(root.BackTable);

			foreach (TreeNode subNode in root.Nodes)
			{
				R_TreeTableList(list, subNode);
			}
		}

		/// <summary>
		/// Decodes one record into dataTable, replacing its rows, so afterwards the table holds
		/// just this row at index 0, which every caller reads through Rows[0]. Columns are read in
		/// column order; each starts with a flag byte, followed by the value unless the flag marks
		/// null.
		/// </summary>
		void LoadValues(IPayBackupMgr backIntf, List<Guid> blobStreamsGuid, byte[] buf, DataTable dataTable)
		{
			DataRow row;
			int i = 0;

			dataTable.Rows.Clear();
			row = dataTable.NewRow();

			try
			{
				foreach (DataColumn clmn in dataTable.Columns)
				{
					// A non-zero flag byte means null, and no value bytes follow for this column.
					if (buf[i++] != 0)
					{
						row[clmn] = System.DBNull.Value;
						continue;
					}
					else if (clmn.DataType == typeof(byte[]))
					{

						// Binary values carry a 4-byte length, checked against the bytes left in
						// buf.
						int len = BitConverter.ToInt32(buf, i);
						i += 4;
						if (len < 0 || len > buf.Length - i) throw new Exception("Data corrupted!");

						byte[] data;
						// With a blob list and manager given, the bytes are streamed to a server
						// blob stream and the column stays unassigned; the stream Guid is
						// collected so UploadRecord can attach it.
						if (blobStreamsGuid != null && backIntf != null)
						{
							int BUF_SIZE = 1024 * 100;

							data = new byte[BUF_SIZE];

							Guid	stream = backIntf.CreateBlobStream(clmn.ColumnName, len);
							blobStreamsGuid.Add(stream);

							int k = 0, count;
							// Sends the value in chunks of at most 102,400 bytes: for len 250,000
							// that is 102,400, 102,400 and 45,200.
							while (k < len)
							{
								if (len - k > BUF_SIZE)
									count = BUF_SIZE;
								else
									count = len - k;
								Array.Copy(buf, i, data, 0, count);

								// The chunk buffer is reused, so count says how many of its bytes
								// are valid.
								backIntf.BlobStreamWriteChunk(stream, data, count);
								k += count;
								i += count;
							}
						}
						else
						{
							data = new byte[len];
							Array.Copy(buf, i, data, 0, len);
							row[clmn] = data;
							i += len;
						}
					}
					else
					{
						// Fixed widths: Byte 1, Int16 2, Int32 4, Int64 and Double 8 bytes; any
						// other type aborts the record.
						TypeCode typeCode = Type.GetTypeCode(clmn.DataType);
						switch (typeCode)
						{
							case TypeCode.Byte:
								row[clmn] = buf[i];
								i++;
								break;
							case TypeCode.Int16:
								row[clmn] = BitConverter.ToInt16(buf, i);
								i += 2;
								break;
							case TypeCode.Int32:
								row[clmn] = BitConverter.ToInt32(buf, i);
								i += 4;
								break;
							case TypeCode.Int64:
								row[clmn] = BitConverter.ToInt64(buf, i);
								i += 8;
								break;
							case TypeCode.Double:
								row[clmn] = BitConverter.ToDouble(buf, i);
								i += 8;
								break;
							case TypeCode.DateTime:
								try
								{
									// Dates are stored as OLE Automation doubles.
									double lValue = BitConverter.ToDouble(buf, i);
									i += 8;

									// If FromOADate rejects the value the column stays unassigned,
									// but the offset has already moved past the 8 bytes, so the
									// next column still lines up.
									row[clmn] = DateTime.FromOADate(lValue);
								}
								catch
								{
									;
								}
								break;
							case TypeCode.String:
								{
									// Strings carry a 4-byte byte count, checked against the bytes
									// left, then UTF-8 text.
									int len = BitConverter.ToInt32(buf, i);
									i += 4;
									if (len < 0 || len > buf.Length - i) throw new Exception("Data corrupted!");

									row[clmn] = Encoding.UTF8.GetString(buf, i, len);
									i += len;
								}
								break;

							default:
								throw new Exception("Unknown data type: " + clmn.DataType.Name);
						}
					}
				}
			}
			catch
			{
				throw;
			}

			dataTable.Rows.Add(row);
			// Marks the decoded row as unchanged before callers read and edit it.
			dataTable.AcceptChanges();
		} 

		/// <summary>
		/// Restores the given firms from a backup file. Missing or misplaced entries end the
		/// restore silently, and any exception inside is shown in a message box and swallowed, so
		/// callers never see a failure. The final progress report is made on success and again in
		/// the outer finally.
		/// </summary>
		public void Restore(string fileName, OnProgressHandler progress, SetSecProgressTextHandler onSetSecProgrText, BakFirms firms)
		{
			try
			{
				
				// 1. Открываем файл
				// 2. Читаем Бачап.Тree
				// 3. Из Тгее создаем список таблиц
				// 4. Открываем ZipReader
				// 5. Выбираем данные таблиц и грузим их
				// 6. При выгрузке записей ведем список соответствия старого и нового ключа записей.
				//		При встрече родительской таблицы и записей её дочерних таблиц, пересчитываем поля ссылочной целостности


				DateTime start = DateTime.Now;
				IPayBackupMgr bakIntf = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IPayBackupMgr)) as IPayBackupMgr;
				//Backup Schemas
				Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();

				FileStream backStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

				Header backRestoreHeader;
				BakFirms backFirm;
				// Opens and closes its own stream; the returned value is the position just past
				// the header.
				long backPos = GetBakInfo(fileName, out backRestoreHeader, out backFirm);
				backStream.Position = backPos;

				ZipReader reader = null;

				try
				{
					ZipEntry ent;

					//Поиск дерева
					reader = new ZipReader(fileName);

					// The entry returned here is skipped unchecked; the loop then advances until
					// "tree_zrp", a null entry, or an entry with Length -1, which marks the last
					// one.
					ent = reader.GetNextEntry();

					bool	bFind = false;
					while(ent != null && !bFind && ent.Length != -1) // == -1 крайний entry
					{
						ent = reader.GetNextEntry();
						if (ent == null) continue;

						if (ent.Name == "tree_zrp")
							bFind = true;
					}

					if(!bFind || ent == null || ent.Name != "tree_zrp") return;

					byte[] buf = new byte[4];
					reader.Read(buf, 0, buf.Length);
					int bufSize = BitConverter.ToInt32(buf, 0);
					// The tree size must fit in the entry after its 4-byte prefix, when the entry
					// length is known.
					if (bufSize < 0 || (ent.Length >= 0 && bufSize > ent.Length - 4)) throw new Exception("Data corrupted!");
					buf = new byte[bufSize];
					reader.Read(buf, 0, buf.Length);

					PayBackTree tree = new PayBackTree(buf);

					//Load Table Schema
					ent = reader.GetNextEntry();
					// The schema entry must follow the tree directly, as Create writes it.
					if (ent == null || ent.Name != "schema_zrp") return;
					LoadTableSchemas(reader, ent.Length, tables);

					List<Table> backTables = new List<Table>();
					R_TreeTableList(backTables, tree);

					//очищение данных только если существует entry "data_zrp"
					ent = reader.GetNextEntry();
					// Existing firm data is cleared only when the next entry is non-empty, before
					// its name is checked.
					if (ent.Length > 0)
                    {
						foreach (BakFirm firm in firms)
						{
							// The firm's code is taken from the backup manager, falling back to
							// ObjHelper; a firm with code 0 has no matching org and is not
							// cleared.
							long firmCode = bakIntf.GetOrgCode(firm.EDRPOU, firm.Dept);
							if (firmCode == 0)
							{
								firmCode = ObjHelper.GetOrg.GetOrgCode(firm.EDRPOU, firm.Dept);
							}

							if (firmCode != 0)
							{
								ClearTables(bakIntf, tree, firmCode, backTables);

							}

							
						}

					}

					// Data is uploaded only from a "data_zrp" entry with a known length.
					if (ent == null || ent.Name != "data_zrp" || ent.Length == -1) return;


					UploadTablesData(firms, reader, tree, ent.Length, tables, progress, onSetSecProgrText);

                    foreach (var firm in firms)
                    {
						long firmCode = bakIntf.GetOrgCode(firm.EDRPOU, firm.Dept);
						if (firmCode != 0)
						{
							// After all records are uploaded, each firm found in the database gets
							// InsertLostData.
							bakIntf.InsertLostData(firmCode);
						}
					}

					TimeSpan interval = DateTime.Now - start;

					if ((progress != null))
					{
						try
						{
							progress(PrgsMax, PrgsMax, 100, 100);
						}
						catch
						{
						}
					}
				}
				catch(Exception exc)
				{
					MsgBox.Show("ПОМИЛКА:" + exc.Message + exc.StackTrace);
					return;
				}
				finally
				{
					// Runs on success, error and early return, releasing the schema tables and the
					// zip reader.
					tables.Clear();
					if(reader != null) 
						reader.Close();
				}
			}
			finally
			{
				if ((progress != null))
				{
					try
					{
						progress(PrgsMax, PrgsMax, 100, 100);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Reads the header, then FirmCount firms, then the remaining header parameters, in that
		/// order, and returns the stream position after them. The reader and the stream are closed
		/// in every case, so callers get a position to seek to rather than an open stream.
		/// </summary>
		public static long GetBakInfo(Stream backupStream, out Header hdr, out BakFirms firms)
		{
			BinaryReader reader = new BinaryReader(backupStream);

			try
			{
				// The running program's version is handed to the header parser.
				int currPrgVersion = Convert.ToInt32(Client.Globals.PrgVersionRaw);

				hdr = Header.FromStream(reader, currPrgVersion);
				firms = Header.ReadFirms(reader, hdr.FirmCount);
				hdr = Header.FromStream_OtherParams(reader, hdr);

				return backupStream.Position;
			}
			finally
			{
				reader.Close();
				backupStream.Close();
				backupStream.Dispose();
			}
		}

		public static long GetBakInfo(string fileName, out Header hdr, out BakFirms firms)
		{
			return GetBakInfo(new FileStream(fileName, FileMode.Open, FileAccess.Read),out hdr,out firms);
		}

		/// <summary>
		/// Reads length-prefixed XML blocks until dataSize bytes are consumed, building one empty
		/// DataTable per block from a table element with name/sname and column elements with
		/// name/datatype. The result is keyed by sname when present, else by name; a duplicate key
		/// makes Add throw.
		/// </summary>
		void LoadTableSchemas(ZipReader reader, long dataSize, Dictionary<string, DataTable> tables)
		{
			while (dataSize > 0)
			{
				byte[]	buf = new byte[4];
				reader.Read(buf, 0, 4);
				int bufSize = BitConverter.ToInt32(buf, 0);
				dataSize -= 4;
				// The block size must fit in what remains of the entry after the 4-byte prefix.
				if (bufSize < 0 || bufSize > dataSize) throw new Exception("Data corrupted!");
				buf = new byte[bufSize];
				reader.Read(buf, 0, bufSize);
				dataSize -= bufSize;

				XmlDocument doc = XmlUtils.Load(buf);

				XmlNode tableNode = doc.SelectSingleNode("//table");
				if (tableNode == null) throw new Exception("Data corrupted!");
				XmlNode attr = tableNode.Attributes["name"];
				if (attr == null || string.IsNullOrEmpty(attr.Value)) throw new Exception("Data corrupted!");
				DataTable table = new DataTable(attr.Value);
				
				string tableName = table.TableName;
				attr = tableNode.Attributes["sname"];
				if(attr != null && !string.IsNullOrEmpty(attr.Value))
					tableName = attr.Value;

				foreach (XmlNode clmnNode in doc.SelectNodes("//table/column"))
				{
					attr = clmnNode.Attributes["name"];
					if (attr == null || string.IsNullOrEmpty(attr.Value)) throw new Exception("Data corrupted!");
					string colName = attr.Value;

					attr = clmnNode.Attributes["datatype"];
					if (attr == null || string.IsNullOrEmpty(attr.Value)) throw new Exception("Data corrupted!");
					string colDataType = attr.Value;
					// Short type names get the namespace prefix: "Int32" becomes "System.Int32"
					// before Type.GetType resolves it.
					if (!colDataType.StartsWith("System."))
						colDataType = "System." + colDataType;

					table.Columns.Add(new DataColumn(colName, Type.GetType(colDataType)));
				}

				tables.Add(tableName, table);
			}
		}

		/// <summary>
		/// Reads every record of "data_zrp" in order. An ORG record decides whether the records
		/// after it are written: only when it matches a requested firm that exists in the database.
		/// Until the next ORG record, records are decoded, have references remapped through
		/// dictTabKeys (table, then old key, then new key) and are uploaded in batches or singly.
		/// Unwritten records only report progress.
		/// </summary>
		void UploadTablesData(BakFirms firms, ZipReader reader, PayBackTree bakTree, long dataSize, Dictionary<string, DataTable> tables, OnProgressHandler progress, SetSecProgressTextHandler SetSecProgrText)
		{
			IPayBackupMgr bakIntf = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IPayBackupMgr)) as IPayBackupMgr;


			// prevTab, prevTableName and dt hold the table and rows of the batch not yet uploaded.
			Table prevTab = new Table();
			Guid sessoin;
			long dtSize = dataSize;
			long RealReadBytesCnt = 0;
			PrgsCur = 102;   //(текущее)

			string prevTableName = string.Empty;
			DataTable dt = new DataTable();

			Header restHeader;
			BakFirms firmsWithin;
			// The header is read again for its Version, used by the HBDEPART patch below.
			GetBakInfo(reader.Name, out restHeader, out firmsWithin);


			//прогресс
			int pos = 0;
			int prevPos = 0;
			// Above int.MaxValue bytes, progress counts units of 100,000 bytes so max fits in an
			// int: 5,000,000,000 bytes gives max 50,000.
			int step = dtSize > int.MaxValue ? 100000 : 1;
			int max = (Convert.ToInt32(dtSize / step));

			
			sessoin = bakIntf.BeginUpload();

			Dictionary<string, Dictionary<long, long>> dictTabKeys = new Dictionary<string, Dictionary<long, long>>();
			
			bool bWriteField = false;



			//зачитывание данных из entry data_zrp
			try
			{
				SetSecProgrText("Відновлення даних");
				while (dataSize > 0)
				{
					string table = null;
					byte[] dataLen = null;
					int strLen;

					//индикатор прогресса
					const int maxProgressStepsInEntryData = 100;
					long dataSizeBeforeRecord = dataSize;
					// Example: dtSize 1000 and dataSize 250 give floor(750 * 100 / 1000) + 102 =
					// 177.
					PrgsCur = Convert.ToInt32(Math.Floor(((dtSize - dataSize) * maxProgressStepsInEntryData) / (double)dtSize)) + PrgsMax/2;

					int curPos = max - Convert.ToInt32(dataSize / step);

					//progress
					if ((progress != null) && (prevPos != pos))
					{
						prevPos = pos;

						try
						{
							progress(PrgsMax, PrgsCur, max, curPos);
						}
						catch
						{
						}
					}

					//Table name
					dataLen = new byte[1];
					// Record layout mirrors R_DownloadData: one name-length byte, the name, a
					// 4-byte length, then the record bytes.
					reader.Read(dataLen, 0, 1);
					strLen = dataLen[0];
					dataSize--;
					dataLen = new byte[strLen];
					reader.Read(dataLen, 0, strLen);
					table = Encoding.UTF8.GetString(dataLen);
					dataSize -= strLen;

					//Data Size
					dataLen = new byte[4];
					reader.Read(dataLen, 0, 4);
					strLen = BitConverter.ToInt32(dataLen, 0);
					dataSize -= 4;
					if (strLen < 0 || strLen > dataSize) throw new Exception("Data corrupted!");

					//Data
					dataLen = new byte[strLen];
					reader.Read(dataLen, 0, strLen);
					dataSize -= strLen;

					// Bytes consumed by this record, headers included, counted toward the batch
					// flush limit.
					long deltaDataSize = dataSizeBeforeRecord - dataSize;
					RealReadBytesCnt += deltaDataSize;

					// Only the tree root's direct children are searched; an unknown name aborts
					// the restore.
					Table tab = R_FindTable(bakTree, table);
					if (tab == null)
						throw new Exception("Table not found in backup tree: " + table);


					long nOldKey = 0;
					long nNewKey = 0;

					//Temporary patch
					if (table == "HBDEPART" && restHeader.Version < 1001215 && !tab.RefsTo.Cast<TableRef>().Any(r => r.SrcField == "DEPCODE" && r.SDstTable == "HBDEPART"))
					{
						TableRef newTabRef = new TableRef();
						newTabRef.DstField = "CODE";
						newTabRef.DstTable = "HBDEPART";
						newTabRef.IsCycleRef = false;
						newTabRef.SDstTable = "HBDEPART";
						newTabRef.SrcField = "DEPCODE";

						tab.RefsTo.Add(newTabRef);
					}


					//for edrpou we have diffrerent code. so we need predfined if
					if (table == "ORG")
					{
						bWriteField = false;

						DataTable newtableOrg;
						tables.TryGetValue(table, out newtableOrg);
						List<Guid> blobStreams = new List<Guid>();
						LoadValues(bakIntf, blobStreams, dataLen, newtableOrg);
							
						if (tab.Key != null)
						{
							nOldKey = Convert.ToInt64(newtableOrg.Rows[0][tab.Key]);
						}

						string code = Convert.ToString(newtableOrg.Rows[0]["EDRPOU"]);
						string subcode = Convert.ToString(newtableOrg.Rows[0]["DEPT"]);
						
						// List Firm if we write file
						foreach (BakFirm firm in firms)
						{
							if (code == firm.EDRPOU && subcode == firm.Dept)
							{
								nNewKey = bakIntf.GetOrgCode(firm.EDRPOU, firm.Dept);
								if (nNewKey != 0)
								{
									bWriteField = true;
								}
							}
						}
					}
					if (bWriteField)
					{
						//чтение или загрузка с блобом или насписок для очистки
						bool nextMaxLenPortion = RealReadBytesCnt > MAX_READ_BYTES_PORTION;//прочитано больше порции данных (чтоб не переполнять память пользователя)
						if (PortionTables.Contains(table))
						{
							DataTable newtabled;
							tables.TryGetValue(table, out newtabled);


							// The non-short-circuit | evaluates all three; the batch is closed
							// when the table changes, the byte limit is passed, or this is the
							// last record.
							if (prevTableName != table | nextMaxLenPortion | dataSize <= 0)
							{
								if (nextMaxLenPortion)
								{
									RealReadBytesCnt = 0;
								}

								//прошлое upload 
								if (dt.Rows.Count > 0 && !String.IsNullOrEmpty(prevTableName) | nextMaxLenPortion)
								{
									//Upload
									var uploaded = bakIntf.UploadManyRecords(sessoin, dt, prevTab.Key, prevTab.Gen, prevTab.OnlyNew, prevTab.OnlyNewKeys, ref dictTabKeys, progress);
									// The returned table replaces the schema entry, and the
									// returned key map replaces dictTabKeys.
									tables[prevTableName] = uploaded.Item1;
									dictTabKeys = uploaded.Item2;
								}

								prevTableName = table;


								//load
								newtabled.Rows.Clear();
								// Each batch starts as an empty clone of this table's schema, so
								// it only ever holds rows of one table.
								dt = newtabled.Clone();
								prevTab = tab;
							}



							// Portion records are decoded without blob streaming, so binary values
							// stay in the row.
							LoadValues(bakIntf, null, dataLen, newtabled);

							//удаляем строку, если отсутствует одно из полей, которые необходимы(для sys_obj и подобных в изменениях ...)
							if (tab.OnlyNew)
							{
								bool bOneOrMoreFieldsNull = false;
								foreach (string sOnlyNewKey in tab.OnlyNewKeys)
								{
									if(newtabled.Rows[0][sOnlyNewKey] == null || newtabled.Rows[0][sOnlyNewKey] == System.DBNull.Value)
									{
										bOneOrMoreFieldsNull = true;
										break;
									}									
								}

								if (bOneOrMoreFieldsNull)
								{
									continue;
								}
							}
						

							if ((tab.RefsTo != null) && (tab.RefsTo.Count > 0))
							{
								OverwriteKeys(newtabled, tab.RefsTo, dictTabKeys);
							}

							// ImportRow copies the remapped row into the pending batch.
							dt.ImportRow(newtabled.Rows[0]);
						}
						else// таблицу, которую нельзя портировать по нескольку раз
						{
							//Выгрузка оставшихся данных
							if (!string.IsNullOrEmpty(prevTableName) && dt.Rows.Count > 0)
							{
								//Upload
								var uploaded = bakIntf.UploadManyRecords(sessoin, dt, prevTab.Key, prevTab.Gen, prevTab.OnlyNew, prevTab.OnlyNewKeys, ref dictTabKeys, progress);
								tables[prevTableName] = uploaded.Item1;
								dictTabKeys = uploaded.Item2;

								//Очистка и выключение

								dt.Rows.Clear();
							}

							// On a table change the previous table's self-references are resolved,
							// now that all its rows have new keys.
							if (prevTableName != table)
							{
								if (progress != null)
								{
									try
									{
										progress(PrgsMax, PrgsCur, max, curPos);
									}
									catch
									{
									}
								}

								//обновляем ссылки записей предыдущей таблицы на саму себя новыми ключами
								if (dictUdateOldKeys.Count > 0)
								{
									foreach (KeyValuePair<string, List<long>> pairUdateOldKeys in dictUdateOldKeys)
									{
										foreach (long item in pairUdateOldKeys.Value)
										{
											long x = 0;
											// GetTabNewKey returns the old key when no mapping
											// exists, so such references keep their value.
											x = GetTabNewKey(prevTableName, item, dictTabKeys);
											bakIntf.UpdateFieldKey(prevTableName, pairUdateOldKeys.Key, item, x);
										}
									}

									dictUdateOldKeys.Clear();
								}

								// After ZRPLICHISTORY, its IDORG column is rewritten for every
								// old-to-new ORG key pair.
								if (prevTableName == "ZRPLICHISTORY")
								{
									string sFieldName = "IDORG";
									foreach (KeyValuePair<long, long> item in dictTabKeys["ORG"])
									{
										bakIntf.UpdateFieldKey(prevTableName, sFieldName, item.Key, item.Value);
									}
								}

								prevTableName = table;
							}


							if (table != "ORG")
							{
								DataTable memTable;
								tables.TryGetValue(table, out memTable);
								List<Guid> blobStreams = new List<Guid>();
								// Here binary values are streamed to blob streams, whose Guids go
								// to UploadRecord with the row.
								LoadValues(bakIntf, blobStreams, dataLen, memTable);



								// Replace ZRPVO keys in day fields D01..D31 with new keys
								if (table == "ZRPBOARD")
								{
									string sFieldName = string.Empty;

									// Day columns are named with two digits: i = 7 gives "D07", i
									// = 15 gives "D15"; each non-null value holding a mapped ZRPVO
									// key is replaced.
									for (int i = 1; i <= 31; i++)
									{
										if (i < 10)
										{
											sFieldName = "D0" + i.ToString();
										}
										else
										{
											sFieldName = "D" + i.ToString();
										}

										if (memTable.Rows[0][sFieldName] == System.DBNull.Value) continue;
										long curD = Convert.ToInt64(memTable.Rows[0][sFieldName]);
										if (dictTabKeys.ContainsKey("ZRPVO") && dictTabKeys["ZRPVO"].ContainsKey(curD))
										{
											memTable.Rows[0][sFieldName] = dictTabKeys["ZRPVO"][curD];
										}
									}

									memTable.AcceptChanges();

								}

								if (tab.Key != null)
								{
									// The old key is read before references are remapped and the
									// row is uploaded.
									nOldKey = Convert.ToInt64(memTable.Rows[0][tab.Key]);
								}

								if ((tab.RefsTo != null) && (tab.RefsTo.Count > 0))
								{
									OverwriteKeys(memTable, tab.RefsTo, dictTabKeys);
								}


								//Запись в базу
								tables[table] = bakIntf.UploadRecord(sessoin, memTable, blobStreams, tab.Key, tab.Gen, tab.OnlyNew, tab.OnlyNewKeys);

								// A mapping is recorded only for tables with both a key column and
								// Gen.
								if ((tab.Key != null) && (tab.Gen != null))
								{
									nNewKey = Convert.ToInt64(tables[table].Rows[0][tab.Key]);
									SetTabNewOldKey(table, nOldKey, nNewKey, dictTabKeys);
								}
							
							}
							else
							{
								// ORG records only record their old-to-new key pair.
								SetTabNewOldKey(table, nOldKey, nNewKey, dictTabKeys);
							}
						}
					}
					else if ((progress != null))
					{
						try
						{
							progress(PrgsMax, PrgsCur, max, curPos);
						}
						catch
						{
						}
					}
				}

				// The batch still pending when the entry ends is sent as well.
				if (dt.Rows.Count > 0)
					tables[prevTableName] = bakIntf.UploadManyRecords(sessoin, dt, prevTab.Key, prevTab.Gen, prevTab.OnlyNew, prevTab.OnlyNewKeys, ref dictTabKeys, progress).Item1;
				
				if ((progress != null))
				{
					try
					{
						progress(PrgsMax, PrgsCur, 100, 100);
					}
					catch
					{
					}
				}

				bakIntf.EndUpload(sessoin);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Deletes a firm's existing rows from the backup tables before restore, walking the root's
		/// children in reverse and reversing them back afterwards. ORG, OnlyNew tables and tables
		/// without references are left untouched. A table referencing ORG is cleared by that
		/// referencing column; any other is cleared through its referenced tables.
		/// </summary>
		public void ClearTables(IPayBackupMgr bakIntf, TreeNode root, long firm, List<Table> backTables)
		{
			Dictionary<string, Table> backTableDict = new Dictionary<string, Table>();
			foreach (Table tab in backTables)
			{
				// Keyed by Name; duplicate names make Add throw.
				backTableDict.Add(tab.Name, tab);
			}
			
			root.Nodes.Reverse();

			bakIntf.ChangeTrigger("PHYSPERSONS_BD0", false);	//workaround for slow XXX_BD0 update trigger (delete <-> update)

			foreach (TreeNode node in root.Nodes)
			{
				if (!node.BackTable.OnlyNew)
				{
					if ((node.BackTable.Name == "ORG"))
						continue;

					if ((node.BackTable.RefsTo != null) && (node.BackTable.RefsTo.Count > 0))
					{
						//если таблица содержит ссылку на фирму, то очищаем записи по полю фирмы
						bool bFoundFirmLink = false;
						string firmFieldName = "FIRM";
						foreach (TableRef parentTable in node.BackTable.RefsTo)
						{
							// With several references to ORG, the last one's column is used.
							if (parentTable.SDstTable == "ORG")
							{
								firmFieldName = parentTable.SrcField;
								bFoundFirmLink = true;
							}
						}

						if (bFoundFirmLink)
						{
							bakIntf.TruncTableByFirm(node.BackTable.Name, firmFieldName, firm);
						}
						else
						{
							bakIntf.TruncTableByRefTables(node.BackTable, backTableDict, firm);
						}

					}
				}
			}

			bakIntf.ChangeTrigger("PHYSPERSONS_BD0", true);	//restore state

			root.Nodes.Reverse();
		}

		/// <summary>
		/// Linear search of the root's direct children by SName; returns null when none matches.
		/// </summary>
		Table R_FindTable(TreeNode root, string tableName)
		{
			foreach (TreeNode node in root.Nodes)
			{
				if (node.BackTable.SName == tableName) return node.BackTable;
			}
			return null;
		}

		/// <summary>
		/// The first new key recorded for an old key is kept; later ones for the same old key are
		/// ignored.
		/// </summary>
		private void SetTabNewOldKey(string sTableName, long oldKey, long newKey, Dictionary<string, Dictionary<long, long>> dictTabKeys)
		{
			if (!dictTabKeys.ContainsKey(sTableName))
			{
				dictTabKeys.Add(sTableName, new Dictionary<long, long>());
			}

			if (!dictTabKeys[sTableName].ContainsKey(oldKey)) dictTabKeys[sTableName].Add(oldKey, newKey);

		}

		/// <summary>
		/// Falls back to the old key, so callers detect a missing mapping by comparing the result
		/// with the input.
		/// </summary>
		private long GetTabNewKey(string sTableName, long oldKey, Dictionary<string, Dictionary<long, long>> dictTabKeys)
		{
			long nNewKey = oldKey;
			if (dictTabKeys.ContainsKey(sTableName) && dictTabKeys[sTableName].ContainsKey(oldKey))
			{
				nNewKey = dictTabKeys[sTableName][oldKey];
			}
			return nNewKey;
		}

		/// <summary>
		/// Remaps each reference column of the table's single row to new keys; null or 0 values are
		/// left as they are. A self-reference still unmapped is queued in dictUdateOldKeys for a
		/// later update, and a ZRPREPCFG reference to ZRPVO with no mapping falls back to the
		/// ZRPHBSPSOST mapping.
		/// </summary>
		void OverwriteKeys(DataTable dtTable, TableRefList tabRef, Dictionary<string, Dictionary<long, long>> dictTabKeys)
		{
			DataRow row = dtTable.Rows[0];
			foreach (TableRef tr in tabRef)
			{
				// The value is converted through its string form, so any numeric column type is
				// accepted.
				long nOldKey = row[tr.SrcField] == System.DBNull.Value ? 0 : Convert.ToInt64(row[tr.SrcField].ToString());
				if (nOldKey != 0)
				{
					long nNewKey = GetTabNewKey(tr.DstTable, nOldKey, dictTabKeys);
					if(tr.DstTable == dtTable.TableName)
					{
						if (nNewKey == nOldKey)
						{
							if (!dictUdateOldKeys.ContainsKey(tr.SrcField))
							{
								dictUdateOldKeys.Add(tr.SrcField, new List<long>());
							}

							if (!dictUdateOldKeys[tr.SrcField].Contains(nOldKey))
							{
								dictUdateOldKeys[tr.SrcField].Add(nOldKey);
							}
						}
					}
					else if(nNewKey == nOldKey && dtTable.TableName == "ZRPREPCFG" && tr.DstTable == "ZRPVO")
                    {
						//find ZRPHBSPSOST instead
						nNewKey = GetTabNewKey("ZRPHBSPSOST", nOldKey, dictTabKeys);
                    }

					row[tr.SrcField] = nNewKey;
					row.AcceptChanges();
				}
			}
		}

		/// <summary>
		/// Raises PrgsCur by one up to PrgsMax and reports it together with the secondary progress
		/// values.
		/// </summary>
		void NextProgress(OnProgressHandler progress)
		{
			if ((progress != null) && (PrgsCur <= PrgsMax))
			{
				if (PrgsCur < PrgsMax)
					PrgsCur++;

				progress(PrgsMax, PrgsCur, SecPrgsMax, SecPrgsCur);
			}
		}


		#region IPayBackup Members

		public void Disconnect()
		{
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Only suppresses finalization; no resources are released here.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
