/*
 * Restores an organisation and its documents from a packed backup file into the database, or
 * imports only the documents. Restore unpacks the file to a temporary file and reads typed, sized
 * records in order. FillStruct parses each record into instance fields. LoadDataStruct calls
 * InternalChangeType at each header, so a group of records is written once the next header shows
 * that the group has ended. Uploads share one IUpgFromPrev session, and codes returned by earlier
 * uploads are kept in fields as keys for later rows, so record order in the file matters. At the
 * end, queued card values are flushed and document parents, journal operations and signatures are
 * remapped from source document ids to the new card codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

using DMF.Config;
using DMF.Document;
using DMF.Common.Classes;

using ZvitClientInterface.Backup;
using ZvitClientInterface.Client;
using ZvitClientInterface.Classes;
using ZvitClientInterface.Properties;
using ZvitInterface;
using ZvitInterface.UniCrypt;
using ZvitInterface.Zvb;
using ZvitShared.Client;
using static ZvitClientInterface.Backup.Backup;

namespace ZvitClientInterface.BakZvb
{
	/// <summary>
	/// A second Restore on the same instance starts with the caches, code fields and collected
	/// tables left by the first, because Restore resets only _PrevType, the error list, the session
	/// and the card flag.
	/// </summary>
	public class ZvbRestore : IDisposable
	{
		private string _FileName = null;
		/// <summary>
		/// Type of the previous record header. tNone means no record has been read yet, so the
		/// first header triggers no group end.
		/// </summary>
		private eStgTypes _PrevType = eStgTypes.tNone;

		/// <summary>
		/// Session returned by BeginUpdate. The table builds, uploads and updates below pass it, so
		/// they belong to one update that EndUpdate closes.
		/// </summary>
		private Guid _UpSession;

		/// <summary>
		/// Firm records are parsed into these fields and written when InternalChangeType sees the
		/// firm group end. _Firm is also read for the card EDRPOU, the log line and
		/// RestoredFirmEdrpou.
		/// </summary>
		private RpgPackFirm _Firm = null;
		private RpgPackFirm1 _Firm1 = null;
		private RpgPackFirm2 _Firm2 = null;
		private RpgPackFirmAdr _FirmAdr = null;
		private RpgPackFirmAdr2 _FirmAdr2 = null;
		private RpgPackFirmAdrTel _FirmAdrTel = null;
		private RpgPackFirmOsn _FirmOsn = null;
		private RpgPackFirmOsn1 _FirmOsn1 = null;
		private RpgPackFirmBnk _FirmBnk = null;
		private RpgPackFirmBnk1 _FirmBnk1 = null;
		/// <summary>
		/// Main-account flag byte from a tFirmBnkMain record. It is not reset between accounts, so
		/// a bank record that lacks its own flag record is written with the last value read.
		/// </summary>
		private byte _FirmBnkMain = 0;

		private RpgPackFirmKrt _Krt = null;
		private RpgPackFirmKrt1 _Krt1 = null;
		private RpgPackFirmKrt2 _Krt2 = null;
		/// <summary>
		/// Classifier and name strings of the current card. They are cleared after each RestoreCard
		/// so that a card lacking them does not inherit them from the card before.
		/// </summary>
		private string _CardRepCodeNum = null;
		private string _CardRepCodeName = null;
		private string _CardClassifName = null;
		private string _CardCardName = null;

		/// <summary>
		/// Row key of the current card value. A tKRTRK record is widened into _KrtRk2, so the value
		/// handling reads one shape whether the file held tKRTRK or tKRTRK2.
		/// </summary>
		private RpgPackFirmKrtRk _KrtRk = null;
		private RpgPackFirmKrtRk2 _KrtRk2 = null;
		/// <summary>
		/// Raw value bytes of the last tKRTRKVAL record, queued unchanged for LoadCardValBlob.
		/// </summary>
		private byte[] _KrtRkVal = null;

		/// <summary>
		/// Name from a tArcTableName record. The following tArcTableData record is decoded
		/// according to this name.
		/// </summary>
		private string _ArcTableName = null;
		private RpgFlcRec _FlcRec = null;
		private ZvPersExp _PersExp = null;

		private RpgPackRec0 _PackRec0 = null;
		private RpgPackRec _PackRec = null;
		private int _DocID = 0;
		private byte[] _JrnlBlob1 = null;
		private byte[] _JrnlBlob2 = null;
		private byte[] _JrnlBlob3 = null;
		private ZvJournalHdr _JrnHdr = null;
		private sUSCCertInfo _CertHdr = null;
		private byte[] _CertFile = null;
		private ZvCardJournal _CardJournal = null;
		private ZvCardJournal2 _CardJournal2 = null;
		private ZvCardJournalOper _CardJournalOper = null;
		private byte[] _CardJournalOperData = null;
		private byte[] _CardJournalOperText = null;
		/// <summary>
		/// Caches built on first need by InitClassIFData: the upper-cased classifier name mapped to
		/// its code, and the report codes of those classifiers. Report codes created during the
		/// restore are merged into the table.
		/// </summary>
		private Dictionary<string, int> _ClassIfList = null;
		private DataTable _RepCodeTable = null;

		private ZvDocSign _DocSign = null;
		private byte[] _DocSignFileSign = null;

		/// <summary>
		/// Maps a source document id to its new card code, with the first occurrence kept. Journal
		/// operations, signatures and parent links use it to translate ids written in the source.
		/// </summary>
		private Dictionary<long, long> DocIDCardCodeCompatibility = null;
		/// <summary>
		/// Result of CheckCLSCard per form code, so the question is asked once per form.
		/// </summary>
		private Dictionary<long, bool> _ClsFormList = new Dictionary<long, bool>();
		/// <summary>
		/// Maps a form character code to its form code. Unknown codes are stored as 0, so they are
		/// not looked up again.
		/// </summary>
		private Dictionary<string, long> _FormCodes = new Dictionary<string, long>();
		private DocClassifItemList _ClassifItemList = new DocClassifItemList();
		/// <summary>
		/// Maps a source document id to its source parent id. Only documents with a parent are
		/// added, and the pairs are resolved to card codes at the end of Restore.
		/// </summary>
		private Dictionary<long, long> DocIDParentIDCompatibility = null;
		/// <summary>
		/// Card codes of sent documents whose send state RestoreCard rewrote to file-exchange
		/// transferred.
		/// </summary>
		private List<long> DocListWithWrongDocState = null;

		private ZvHBPartnerAdr _HBPartnerAdr = null;
		private string _HBPartnerAdrComment = null;
		private ZvHBPartnerHistory _HBPartnerHistory = null;
		private string _HBPartnerHistoryComment = null;
		private string _HBPartnerHistoryText = null;
		private ZvHBPartner _HBPartner = null;
		private ZvHBPartnerAdd _HBPartnerAdd = null;
		private ZvHBPartnerGrp _HBPartnerGrp = null;
		private ZvHBPartnerBnk _HBPartnerBnk = null;
		private ZvHBPartnerAdrTel _HBPartnerAdrTel = null;
		/// <summary>
		/// Code of the target organisation. It is set from an existing organisation in
		/// InternalChangeType or from RestoreOrg's upload, and it is written as IDORG/ORG into
		/// organisation-owned rows.
		/// </summary>
		private long _DstFirmCode = 0;
		private ZvFSpp_Src _FSpp_Src = null;
		private ZvCertReq _CertReq = null;

		/// <summary>
		/// Code of the last uploaded organisation address. Telephone rows that follow attach to it.
		/// </summary>
		long _OrgAdrCode = 0;
		/// <summary>
		/// Starts at -1 and then holds the last uploaded person. PHYSPERSONSEXP rows link to it.
		/// </summary>
		long _LastPHYSPERSONSCode = -1;
		long _FormCode = 0;
		long _CardCode = 0;
		long _HBPartnerCode = 0;
		/// <summary>
		/// Precious-metal value from a tHBPartnerAdd record. The next RestoreHBPartner consumes it
		/// and resets it to an empty string, and a partner group record also resets it.
		/// </summary>
		string _DRAGMET = null;
		long _HBPartnerGrpCode = 0;
		long _HBPartnerAdrCode = 0;

		/// <summary>
		/// Reused between cards. It holds at most one row, the current card, because RestoreCard
		/// clears it before adding. RestoreCardVal reads PERDATE from that row.
		/// </summary>
		private DataTable _CardTable = null;
		private DataTable _TabCardJrnOp = null;
		private DataTable _TabDocSign = null;
		/// <summary>
		/// Addresses restored for the organisation, each with its JUR flag. RestoreOrgDop later
		/// writes the e-mail and web address into some of them.
		/// </summary>
		private DataTable _OrgAdrWWW = null;
		/// <summary>
		/// True once RestoreCard has run for the current card header, which stops it from running
		/// again at the next tKRTRK record. It is reset when a tKRT record ends.
		/// </summary>
		private bool _CardRestored = false;

		/// <summary>
		/// Numbers the lines of _ErrorSprList from 1, one line per reference-book value that was
		/// not found.
		/// </summary>
		private int _ErrorListCounter = 0;
		private StringBuilder _ErrorSprList = null;

		/// <summary>
		/// using for restore \ import file
		/// </summary>
		private bool BudgetConfiguration = false;
		/// <summary>
		/// Set by ImportZvbFile. In this mode Restore stops after the classifier steps, skipping
		/// journal, signature, parent and certificate-request work and the log entry. Each restored
		/// card row is also copied to _ImpCardTable.
		/// </summary>
		private bool IsImport = false;
		private DataTable _ImpCardTable = null;
		private Guid _ResourceID = Guid.Empty;
		/// <summary>
		/// Set by ImportZvbFile and written to each card's MOVETYPE. Together with the firm's payer
		/// type, it decides how an existing organisation with the same EDRPOU and department is
		/// handled.
		/// </summary>
		private DocMoveType _MoveType;
		/// <summary>
		/// Certificate-request rows collected across records. ConvertDocToCertReq turns them into
		/// requests after the cards are processed.
		/// </summary>
		private DataTable _CertReqTable = null;

		/// <summary>
		/// Returns -1 in import mode or when an existing organisation was chosen as the target.
		/// Otherwise it returns the code of the organisation that RestoreOrg created.
		/// </summary>
		public long DstFirmCode
		{
			get
			{
				if (IsImport || BudgetConfiguration)
					return -1;
				return _DstFirmCode;
			}
		}

		public StringBuilder ErrorSprList
		{
			get
			{
				return _ErrorSprList;
			}
		}

		/// <summary>
		/// Appends ':' and the department when one exists, e.g. EDRPOU 12345678 with DEPT 2 gives
		/// 12345678:2. It is empty before a firm record has been read.
		/// </summary>
		public string RestoredFirmEdrpou => _Firm != null ? _Firm.EDRPOU + (string.IsNullOrEmpty(_Firm.DEPT) ? string.Empty : ":" + _Firm.DEPT) : string.Empty;

		public ZvbRestore(string fname)
		{
			_FileName = fname;

			// For each reference field this holds the caption used in error messages and a flag.
			// With flag "1" an empty value is still looked up and reported when missing; with "0"
			// an empty value silently yields code 0.
			_SprFieldDescription = new Dictionary<string, string[]>();
			_SprFieldDescription.Add("KVED", new string[] { "Осн. вид діяльності за КВЕД", "1" });
			_SprFieldDescription.Add("GOVREG", new string[] { "Орган держреєстрацiї", "1" });
			_SprFieldDescription.Add("ORGLEGAL", new string[] { "Орг. прав. форма", "0" });
			_SprFieldDescription.Add("COUNTRY", new string[] { "Країна", "0" });
			_SprFieldDescription.Add("REGION", new string[] { "Область", "0" });
			_SprFieldDescription.Add("AREA", new string[] { "Район", "0" });
			_SprFieldDescription.Add("LOCALITY", new string[] { "Місто", "0" });
			_SprFieldDescription.Add("DISTRICT", new string[] { "Район мiста", "0" });
			_SprFieldDescription.Add("STREET", new string[] { "Вулиця", "1" });
			_SprFieldDescription.Add("STREETCAT", new string[] { "Тип вулиці", "0" });
			_SprFieldDescription.Add("CURR", new string[] { "Валюта", "0" });
			_SprFieldDescription.Add("DOCCODE", new string[] { "Посвiдчення особи", "0" });
			_SprFieldDescription.Add("ISSUES", new string[] { "Територiальнi органи ДКЦПФР", "0" });
		}
		#region Import Zvb

		public static DataTable ImportZvbFile(string fname)
		{
			return ImportZvbFile(fname, DocMoveType.Move);
		}

		/// <summary>
		/// Runs a restore in import mode. It returns the rows of the cards it created, with the
		/// CARD schema, or an empty table with no columns when no card was restored.
		/// </summary>
		public static DataTable ImportZvbFile(string fname, DocMoveType moveType)
		{
			ZvbRestore restorer = new ZvbRestore(fname);
			restorer.IsImport = true;
			restorer._MoveType = moveType;
			restorer._TabDocSign = new DataTable();
			restorer._TabCardJrnOp = new DataTable();
			restorer._ImpCardTable = new DataTable();
			restorer.Restore();
			return restorer._ImpCardTable;
		}

		#endregion

		/// <summary>
		/// Releases the card, journal, signature and report-code tables and drops the classifier
		/// caches. Because _ClsFormList and _ClassifItemList become null, RestoreCard cannot run on
		/// this instance afterwards.
		/// </summary>
		public void Dispose()
		{
			if (_CardTable != null)
				_CardTable.Dispose();
			_CardTable = null;
			if (_TabCardJrnOp != null)
				_TabCardJrnOp.Dispose();
			_TabCardJrnOp = null;
			if (_TabDocSign != null)
				_TabDocSign.Dispose();
			_TabDocSign = null;

			if (_RepCodeTable != null)
				_RepCodeTable.Dispose();
			_RepCodeTable = null;
			_ClassIfList = null;
			_ClsFormList = null;
			_ClassifItemList = null;
		}

		/// <summary>
		/// Called with the primary maximum and current value, then the secondary maximum and
		/// current value.
		/// </summary>
		public ZvitInterface.Backup.OnProgressHandler Progress { get; set; }

		/// <summary>
		/// Without a param, the secondary values mirror the primary ones. With a param, the primary
		/// values are also stored in it, so RestoreCardJOAndDocSign can report them again while it
		/// advances only the secondary bar.
		/// </summary>
		private void OnProgress(int max, int cur, ThRestoreParams param)
		{
			if (Progress != null)
				Progress(max, cur, param?.SecondProgressMax ?? max, param?.SecondProgressCur ?? cur);
			if (param != null)
			{
				param.ProgressCur = cur;
				param.ProgressMax = max;
			}
		}

		public void Restore()
		{
			Restore(null);
		}

		/// <summary>
		/// Archived dates are day counts offset from OLE Automation dates; subtracting this value
		/// gives the OLE day. For example, a stored 10000 becomes FromOADate(1293).
		/// </summary>
		const ushort STAYDATE_DIFF = 8707;

		public void Restore(ThRestoreParams param)
		{
			_PrevType = eStgTypes.tNone;

			// A missing file ends the call quietly, before a session or temporary file is created.
			if (!File.Exists(_FileName))
				return;

			if (param != null)
			{
				param.SecondProgressCur = 0;
				param.SecondProgressMax = 100;
			}
			OnProgress(100, 0, param);

			// The unpacked data goes to the temp directory under the source file's base name with
			// .arcupack. FileMode.Create in UnpackToTemp overwrites a file of that name left by an
			// earlier run.
			string tmpFname = Path.Combine(Globals.GetTempDir, Path.GetFileNameWithoutExtension(_FileName) + ".arcupack");
			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			try
			{
				UnpackToTemp(_FileName, tmpFname);
				double fpos = 0;

				// The upgrade object is initialised before BeginUpdate opens the session that
				// every later step uses.
				uobj.Init(null, null);
				using (FileStream fs = new FileStream(tmpFname, FileMode.Open))
				{
					long fsize = fs.Length;
					_ErrorSprList = new StringBuilder();
					_UpSession = uobj.BeginUpdate();
					_CardRestored = false;

					eStgTypes type;
					int size;
					// Each iteration reads one header, lets FillStruct parse or write the body,
					// and then repositions. The final false return comes after the last group has
					// been written through InternalChangeType.
					while (LoadDataStruct(fs, out type, out size))
					{
						long pos = fs.Position;
						FillStruct(fs, type, size);
						// Seeking to the declared end after FillStruct keeps the stream aligned
						// even when a parser reads fewer or more bytes than the header declared.
						fs.Seek(pos + size, SeekOrigin.Begin);

						// The record loop covers 0 to 95 of the primary bar. A report is made only
						// when the position has advanced more than 0.1 point, so a 10 MB file
						// reports about every 10 KB.
						double fp = ((double)95 * (pos + size) / fsize);
						if (fp > fpos + 0.1)
						{
							if (param != null)
								param.SecondProgressCur = (int)(100 * (pos + size) / fsize);
							OnProgress(100, (int)fpos, param);
							fpos = fp;
						}
					}
					// The final group end queued the last value, but no later card header flushes
					// it, so the buffer is written here. This is skipped when the last card's form
					// was unknown.
					if (_CardTable != null && _CardTable.Rows.Count > 0 && _CardCode > 0 && _FormCode > 0)
						RestoreCardVal(false);

					// Runs after all cards exist, for the target organisation, in both import and
					// restore modes.
					uobj.FillFormTypeMonthPers(_DstFirmCode);

					if (IsImport)
					{
						uobj.ConvertNotCalssIfCard(_DstFirmCode);

						_ClassifItemList.ProcessUpdateIdParent(uobj);
						uobj.UpdateClassifIDParent(null);
						// Import ends here. Cards, values and classifier parents are written, but
						// journal operations, signatures, parent links and certificate requests
						// are not processed.
						return;
					}
					RestoreCardJOAndDocSign(param);

					// Parent links are translated pairwise. If doc 10 with parent 7 became card
					// 501 and doc 7 became card 480, the pair 501→480 is sent. A pair is dropped
					// when either document was not restored.
					if (DocIDParentIDCompatibility != null && DocIDParentIDCompatibility.Count != 0)
					{
						Dictionary<long, long> lstDocIDParentParentID = new Dictionary<long, long>();
						foreach (KeyValuePair<long, long> keyVal in DocIDParentIDCompatibility)
						{
							long lngDocID = keyVal.Key;
							long lngParentDocID = keyVal.Value;
							long lngCardCode;
							if (DocIDCardCodeCompatibility.TryGetValue(lngDocID, out lngCardCode))
							{
								long lngParentCardCode;
								if (DocIDCardCodeCompatibility.TryGetValue(lngParentDocID, out lngParentCardCode))
									lstDocIDParentParentID.Add(lngCardCode, lngParentCardCode);
							}
						}
						uobj.UpdateCardIDParent(_UpSession, lstDocIDParentParentID);
					}

					uobj.ConvertNotCalssIfCard(_DstFirmCode);
					_ClassifItemList.ProcessUpdateIdParent(uobj);
					uobj.UpdateClassifIDParent(null);

					(DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.INakl)) as ZvitInterface.INakl).LogConvertNakl(_DstFirmCode);

					// Certificate-request rows collected during the record loop are converted only
					// now, after the cards exist.
					if (_CertReqTable != null)
						uobj.ConvertDocToCertReq(_UpSession, _DstFirmCode, _CertReqTable);

					if (param != null)
						param.SecondProgressCur = 100;
					// Completes the primary bar before the form-part fill and EndUpdate, which
					// report no progress of their own.
					OnProgress(100, 100, param);

					uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
					uobj.FillFormPrtByPart(_UpSession, _DstFirmCode);

					uobj.EndUpdate(_UpSession);
				}
			}
			catch (Exception ex)
			{
				// On failure, the crypto library is terminated and the temporary file is removed
				// before the exception propagates.
				UniCryptWrapper.Terminate();
				File.Delete(tmpFname);
				throw ex;
			}
			finally
			{
				// Runs on success and failure. It releases the organisation resource registered in
				// InternalChangeType, terminates the upgrade object and, outside import mode, logs
				// the restore.
				ResourceLifeTimeManager.ClientLifeTimeResourceInstance.ReleaseResource(_ResourceID);
				if (uobj != null)
					uobj.Term();

				if (!IsImport)
					LogEvent(ZvitInterface.LogEnum.Restore);

				// Forces a collection and finalizers and then waits one second, which adds that
				// delay to each Restore call.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				System.Threading.Thread.Sleep(1000); ;
			}
		}

		#region UnPack zip to temp

		/// <summary>
		/// The packed file is a sequence of chunks. Each chunk is a 16-bit length, or 0 followed by
		/// a 32-bit length, then that many packed bytes. Each chunk is unpacked on its own and
		/// appended to the output file.
		/// </summary>
		private void UnpackToTemp(string fromFile, string toFile)
		{
			using (FileStream fs = new FileStream(fromFile, FileMode.Open, FileAccess.Read))
			{
				using (FileStream wfs = new FileStream(toFile, FileMode.Create, FileAccess.Write))
				{
					BinaryReader rd = new BinaryReader(fs, Encoding.GetEncoding("windows-1251"));
					ushort shSize;
					uint nSize;
					byte[] zipBuf;
					byte[] unZipBuf = new byte[0];

					while (rd.BaseStream.Position != rd.BaseStream.Length)
					{
						// Якщо розмір пакованого елемента 0, то зчитуємо 4 байта 
						// з розміром пакованого елемента
						shSize = rd.ReadUInt16();
						if (shSize == 0)
							nSize = rd.ReadUInt32();
						else
							nSize = shSize;
						// A zero 32-bit length is an empty chunk and is skipped without reading.
						if (nSize == 0) continue;
						// A length that runs past the end of the file is rejected as a damaged
						// archive before any bytes are read.
						CheckDataSize(rd.BaseStream, nSize);
						zipBuf = rd.ReadBytes((int)nSize);

						// The output buffer is reused and grown to 40 times the packed size when
						// needed; a 2000-byte chunk gets at least 80000 bytes. The buffer never
						// shrinks.
						if (unZipBuf.Length < (long)nSize * 40)
							unZipBuf = new byte[(long)nSize * 40];

						uint shUnPackedBufSize = Zip16Alg.UnPackBuffer(unZipBuf, unZipBuf.Length, zipBuf, (int)nSize);

						wfs.Write(unZipBuf, 0, (int)shUnPackedBufSize);
					}
				}
			}
		}

		#endregion

		#region Load

		/// <summary>
		/// Reads one record header and reports the end of the previous record to InternalChangeType
		/// before the new body is parsed, so the fields still hold the previous group's data. At
		/// end of stream it reports a final end with tNone and returns false.
		/// </summary>
		private bool LoadDataStruct(Stream inStream, out eStgTypes stgType, out int size)
		{
			if (inStream.Position < inStream.Length)
			{
				TStgInitStruct iStruct = TStgInitStruct.FromStream(inStream);
				// Enum.Parse accepts any numeric string, so an unknown type value passes here and
				// is rejected by the IsDefined check below.
				stgType = (eStgTypes)Enum.Parse(typeof(eStgTypes), iStruct.Type.ToString());
				// The declared size is checked against the bytes left before it is cast to int and
				// used for seeking.
				CheckDataSize(inStream, (long)iStruct.Size);
				size = (int)iStruct.Size;

				if (!Enum.IsDefined(typeof(eStgTypes), stgType))
					throw new Exception(Resource.ZvbCopyDestrMess);

				if (_PrevType != eStgTypes.tNone)
					InternalChangeType(_PrevType, stgType);

				_PrevType = stgType;
				return true;
			}
			else
			{
				if (_PrevType != eStgTypes.tNone)
					InternalChangeType(_PrevType, eStgTypes.tNone);

				stgType = eStgTypes.tNone;
				size = 0;
				return false;
			}
		}

		/// <summary>
		/// Decides from the previous and next record types whether a group has just ended, writes
		/// that group and returns after the first matching branch. Several groups have an optional
		/// trailing record; e.g. tFirm1 may be followed by tFirm2. Such a group is written when the
		/// optional record ends, or when the main record ends and the optional one does not follow.
		/// </summary>
		private void InternalChangeType(eStgTypes prevType, eStgTypes nextType)
		{
			// A new card header clears the flag, so the card's first tKRTRK triggers RestoreCard
			// again. Checking continues with the branches below.
			if (prevType == eStgTypes.tKRT)
				_CardRestored = false;

			if (prevType == eStgTypes.tFirm2 || (prevType == eStgTypes.tFirm1) && (nextType != eStgTypes.tFirm2))
			{
				IOrg org = ObjHelper.GetOrg;

				long code;
				bool createResource = false;

				// An organisation with the same EDRPOU and department already exists. Payer type 3
				// with Move takes it as the target, or takes the current firm in import mode.
				// Other cases are accepted only in import mode.
				if (org.CheckExistORGParams(new[] { "EDRPOU", "DEPT" }, new[] { _Firm.EDRPOU, _Firm.DEPT }, out code))
				{
					if (_Firm.PlTyp == 3 && _MoveType == DocMoveType.Move)
					{//бюджетний файл
						// Setting this makes the organisation, address, person, partner,
						// certificate and archive-table restorers return at once, so only
						// documents and journals go into the chosen organisation.
						BudgetConfiguration = true;
						if (IsImport)
							_DstFirmCode = Globals.CurrentFirm;
						else
						{
							_DstFirmCode = code;
							createResource = true;
						}
					}
					else
					{
						BudgetConfiguration = true;

						if (IsImport)
						{
							_DstFirmCode = code;
							createResource = true;
						}
						else
							throw new Exception(string.Format(Resource.ZvbResoreError, _Firm.EDRPOU, _Firm.Nm));
					}

				}
				else
				{
					createResource = true;
				}


				// When a resource is due and the setup is networked, an organisation resource is
				// created and registered for this restore. Restore's finally block releases it.
				if (createResource && ResourceLifeTimeManager.IsNetRealization)
				{
					_ResourceID = org.CreateOrgResource(_Firm.EDRPOU, _Firm.DEPT, OrgMode.Org);
					ResourceLifeTimeManager.ClientLifeTimeResourceInstance.AddClientLifeTimeResource(_ResourceID);
				}
				
				// RestoreOrg returns at once when an existing organisation was chosen above.
				// Otherwise it creates the organisation and sets _DstFirmCode.
				RestoreOrg();

				return;
			}

			// The address group is written after tFirmAdr2, or after tFirmAdr when no tFirmAdr2
			// follows.
			if (prevType == eStgTypes.tFirmAdr2 || (prevType == eStgTypes.tFirmAdr) && (nextType != eStgTypes.tFirmAdr2))
			{
				RestoreOrgAdr();

				return;
			}
			if (prevType == eStgTypes.tFirmAdrTel)
			{
				RestoreOrgAdrTel();

				return;
			}

			if (prevType == eStgTypes.tFirmOsn1)
			{
				RestoreOrgOsn();

				return;
			}

			// The bank group is written after the main-account flag, or after tFirmBnk1 when no
			// flag record follows.
			if (prevType == eStgTypes.tFirmBnkMain || (prevType == eStgTypes.tFirmBnk1) && (nextType != eStgTypes.tFirmBnkMain))
			{
				RestoreOrgBnk();

				return;
			}

			// The first row-key record of a card triggers the card upload. Values queued for the
			// previous card are flushed first, because RestoreCard replaces _CardCode, _FormCode
			// and the card row they are written with.
			if (nextType == eStgTypes.tKRTRK && !_CardRestored)
			{
				RestoreCardVal(false);

				RestoreCard();

				// Reset so that the next card does not inherit this card's name or classifier
				// strings.
				_CardCardName = "";
				_CardRepCodeNum = null;
				_CardRepCodeName = null;
				_CardClassifName = null;
				_CardRestored = true;

				return;
			}

			// Each value record of a restored card (its form known) is queued once its type ends.
			// At that point _KrtRk2 still holds the row key read just before it.
			if (prevType == eStgTypes.tKRTRKVAL && _CardRestored && _FormCode > 0)
			{
				RestoreCardVal(true);

				return;
			}

			// A person is written when its tFlcRec record ends. A following tPersExp record is
			// written by the next branch against the person just uploaded.
			if (prevType == eStgTypes.tFlcRec)
			{
				RestorePerson();

				return;
			}

			if (prevType == eStgTypes.tPersExp)
			{
				RestorePersExp();

				return;
			}

			if (prevType == eStgTypes.tUKRCERTD)
			{
				RestoreCertificate();

				return;
			}
		}

		/// <summary>
		/// Rejects negative sizes and sizes beyond the bytes left after the current position. At
		/// position 90 of 100 bytes, a size of 11 fails and 10 passes.
		/// </summary>
		private void CheckDataSize(Stream s, long size)
		{
			if (size < 0 || size > s.Length - s.Position)
				throw new Exception(Resource.ZvbCopyDestrMess);
		}

		/// <summary>
		/// Reads exactly size bytes, decodes them as code page 866 and cuts the text at the last
		/// NUL.
		/// </summary>
		private string Read866String(Stream s, int size)
		{
			CheckDataSize(s, size);
			byte[] bt = new byte[size];
			s.Read(bt, 0, size);
			string resStr = Encoding.GetEncoding(866).GetString(bt);
			if (resStr.LastIndexOf("\0") != -1)
				resStr = resStr.Remove(resStr.LastIndexOf("\0"));
			return resStr;
		}

		/// <summary>
		/// Same as Read866String but decodes as code page 1251. FillStruct reads its strings with
		/// this method.
		/// </summary>
		private string ReadString(Stream s, int size)
		{
			CheckDataSize(s, size);
			byte[] bt = new byte[size];
			s.Read(bt, 0, size);
			string resStr = Encoding.GetEncoding(1251).GetString(bt);
			if (resStr.LastIndexOf("\0") != -1)
				resStr = resStr.Remove(resStr.LastIndexOf("\0"));
			return resStr;
		}

		/// <summary>
		/// Parses one record body according to its type. Most types only store the structure for a
		/// later group-end branch. Journal operations, partner records, signatures, certificate
		/// requests, FSPP sources, extra firm data and archive-table data are written at once.
		/// </summary>
		private void FillStruct(Stream inStream, eStgTypes type, int size)
		{
			switch (type)
			{
				case eStgTypes.tFlcRec:
					_FlcRec = FromData<RpgFlcRec>.Get866(inStream);
					break;
				case eStgTypes.tPersExp:
					_PersExp = FromData<ZvPersExp>.Get866(inStream);
					break;
				case eStgTypes.tPackRec0:
					_PackRec0 = FromData<RpgPackRec0>.Get1251(inStream);
					break;
				case eStgTypes.tPackRec:
					_PackRec = FromData<RpgPackRec>.Get1251(inStream);
					break;
				case eStgTypes.tJrnlHdr:
					// The journal header holds only a 32-bit document id.
					byte[] tempData = new byte[sizeof(Int32)];
					inStream.Read(tempData, 0, tempData.Length);
					_DocID = BitConverter.ToInt32(tempData, 0);
					break;
				case eStgTypes.tJrnlBlob1:
					_JrnlBlob1 = new byte[size];
					inStream.Read(_JrnlBlob1, 0, size);
					break;
				case eStgTypes.tJrnlBlob2:
					_JrnlBlob2 = new byte[size];
					inStream.Read(_JrnlBlob2, 0, size);
					break;
				case eStgTypes.tJrnlBlob3:
					_JrnlBlob3 = new byte[size];
					inStream.Read(_JrnlBlob3, 0, size);
					break;
				case eStgTypes.tUKRCERTF:
					_JrnHdr = FromData<ZvJournalHdr>.Get1251(inStream);
					break;
				case eStgTypes.tUKRCERTH:
					_CertHdr = FromData<sUSCCertInfo>.Get1251(inStream);
					break;
				case eStgTypes.tUKRCERTD:
					_CertFile = new byte[size];
					inStream.Read(_CertFile, 0, size);
					break;
				case eStgTypes.tJrnlData2:
					_CardJournal2 = FromData<ZvCardJournal2>.Get1251(inStream);
					break;
				case eStgTypes.tJrnlData:
					_CardJournal = FromData<ZvCardJournal>.Get1251(inStream);
					RestoreCardJournal();
					break;
				case eStgTypes.tJrnlOpr:
					_CardJournalOper = FromData<ZvCardJournalOper>.Get1251(inStream);
					// The operation structure declares sizes for a data blob and a text blob that
					// follow it in the same record. Each size is checked against the bytes left
					// before it is read.
					CheckDataSize(inStream, (long)_CardJournalOper.DataFileSize);
					_CardJournalOperData = new byte[_CardJournalOper.DataFileSize];
					if (_CardJournalOper.DataFileSize > 0)
						inStream.Read(_CardJournalOperData, 0, (int)_CardJournalOper.DataFileSize);
					CheckDataSize(inStream, (long)_CardJournalOper.TextFileSize);
					_CardJournalOperText = new byte[_CardJournalOper.TextFileSize];
					if (_CardJournalOper.TextFileSize > 0)
						inStream.Read(_CardJournalOperText, 0, (int)_CardJournalOper.TextFileSize);
					RestoreCardJournalOper();
					break;
				case eStgTypes.tHBPartnerAdr:
					_HBPartnerAdr = FromData<ZvHBPartnerAdr>.Get1251(inStream);
					// Comment text follows the structure; its length comes from CommentsSize.
					_HBPartnerAdrComment = ReadString(inStream, (int)_HBPartnerAdr.CommentsSize);
					RestoreHBPartnerAdr();
					break;
				case eStgTypes.tHBPartnerHistory:
					_HBPartnerHistory = FromData<ZvHBPartnerHistory>.Get1251(inStream);
					// History text and then comment text follow the structure, in that order, each
					// sized by its own field.
					_HBPartnerHistoryText = ReadString(inStream, (int)_HBPartnerHistory.HistoryTextSize);
					_HBPartnerHistoryComment = ReadString(inStream, (int)_HBPartnerHistory.CommentsSize);
					RestoreHBPartnerHistory();
					break;
				case eStgTypes.tHBPartner:
					_HBPartner = FromData<ZvHBPartner>.Get1251(inStream);
					RestoreHBPartner();
					break;
				case eStgTypes.tHBPartnerAdd:
					_HBPartnerAdd = FromData<ZvHBPartnerAdd>.Get1251(inStream);
					// Kept for the next partner record, which writes it and then clears it.
					_DRAGMET = _HBPartnerAdd.DRAGMET;
					break;
				case eStgTypes.tHBPartnerGrp:
					// A group starts a new set of partners, so a precious-metal value left from
					// the previous group is dropped.
					_DRAGMET = "";
					_HBPartnerGrp = FromData<ZvHBPartnerGrp>.Get1251(inStream);
					RestoreHBPartnerGrp();
					break;
				case eStgTypes.tHBPartnerBnk:
					_HBPartnerBnk = FromData<ZvHBPartnerBnk>.Get1251(inStream);
					RestoreHBPartnerBnk();
					break;
				case eStgTypes.tHBPartnerAdrTel:
					_HBPartnerAdrTel = FromData<ZvHBPartnerAdrTel>.Get1251(inStream);
					RestoreHBPartnerAdrTel();
					break;
				case eStgTypes.tDOCSIGN:
					_DocSign = FromData<ZvDocSign>.Get1251(inStream);
					CheckDataSize(inStream, (long)_DocSign.SIGNFILESize);
					_DocSignFileSign = new byte[_DocSign.SIGNFILESize];
					inStream.Read(_DocSignFileSign, 0, (int)_DocSign.SIGNFILESize);
					RestoreDocSign();
					break;
				case eStgTypes.tCERTREQ:
					_CertReq = FromData<ZvCertReq>.Get1251(inStream);
					// Request data is not stored. It is skipped only when it ends before the end
					// of the stream, and the outer loop's seek repositions in any case.
					if ((_CertReq.REQDATASize > 0) && ((inStream.Position + _CertReq.REQDATASize) < inStream.Length))
						inStream.Seek((long)_CertReq.REQDATASize, SeekOrigin.Current);
					RestoreCertReq();
					break;
				case eStgTypes.tFSPP_Src:
					_FSpp_Src = FromData<ZvFSpp_Src>.Get1251(inStream);
					RestoreFSPP_Src();
					break;

				case eStgTypes.tFirm:
					_Firm = FromData<RpgPackFirm>.Get866(inStream);
					break;
				case eStgTypes.tFirm1:
					_Firm1 = FromData<RpgPackFirm1>.Get866(inStream);
					break;
				case eStgTypes.tFirm2:
					_Firm2 = FromData<RpgPackFirm2>.Get866(inStream);
					break;
				case eStgTypes.tFirmAdr:
					_FirmAdr = FromData<RpgPackFirmAdr>.Get866(inStream);
					break;
				case eStgTypes.tFirmAdr2:
					_FirmAdr2 = FromData<RpgPackFirmAdr2>.Get866(inStream);
					break;
				case eStgTypes.tFirmAdrTel:
					_FirmAdrTel = FromData<RpgPackFirmAdrTel>.Get866(inStream);
					break;
				case eStgTypes.tFirmOsn:
					_FirmOsn = FromData<RpgPackFirmOsn>.Get866(inStream);
					break;
				case eStgTypes.tFirmOsn1:
					_FirmOsn1 = FromData<RpgPackFirmOsn1>.Get866(inStream);
					break;
				case eStgTypes.tFirmBnk:
					_FirmBnk = FromData<RpgPackFirmBnk>.Get1251(inStream);
					break;
				case eStgTypes.tFirmBnk1:
					_FirmBnk1 = FromData<RpgPackFirmBnk1>.Get1251(inStream);
					break;
				case eStgTypes.tFirmBnkMain:
					_FirmBnkMain = (byte)inStream.ReadByte();
					break;
				#region Single Org
				// Extra firm data is written at once. It needs _DstFirmCode and the addresses in
				// _OrgAdrWWW, so it must follow the firm and address groups.
				case eStgTypes.tFirmDop:
					byte[] bData = new byte[size];
					inStream.Read(bData, 0, size);
					RestoreOrgDop(bData);
					break;
				case eStgTypes.tKRT:
					_Krt = FromData<RpgPackFirmKrt>.Get866(inStream);
					break;
				case eStgTypes.tKRT1:
					_Krt1 = FromData<RpgPackFirmKrt1>.Get866(inStream);
					break;
				case eStgTypes.tKRT2:
					_Krt2 = FromData<RpgPackFirmKrt2>.Get866(inStream);
					break;
				case eStgTypes.tKRTREPCODENUM:
					_CardRepCodeNum = ReadString(inStream, size);
					break;
				case eStgTypes.tKRTREPCODENAME:
					_CardRepCodeName = ReadString(inStream, size);
					break;
				case eStgTypes.tKRTREPCLASSIFNAME:
					_CardClassifName = ReadString(inStream, size);
					break;
				case eStgTypes.tKRTRK:
					// A short row key is copied into a fresh _KrtRk2, replacing any tKRTRK2 key
					// from before.
					_KrtRk = FromData<RpgPackFirmKrtRk>.Get1251(inStream);
					_KrtRk2 = new RpgPackFirmKrtRk2();
					_KrtRk2.Krt = _KrtRk.Krt;
					_KrtRk2.Line = _KrtRk.Line;
					_KrtRk2.Tab = _KrtRk.Tab;
					break;
				case eStgTypes.tKRTRK2:
					_KrtRk2 = FromData<RpgPackFirmKrtRk2>.Get1251(inStream);
					break;
				case eStgTypes.tKRTRKVAL:
					_KrtRkVal = new byte[size];
					inStream.Read(_KrtRkVal, 0, size);
					break;
				case eStgTypes.tKRTCARDNAME:
					_CardCardName = ReadString(inStream, size);
					break;
				case eStgTypes.tArcTableName:
					_ArcTableName = ReadString(inStream, size);
					break;
				// The body is decoded with the name from the preceding tArcTableName record.
				case eStgTypes.tArcTableData:
					byte[] arcTableData = new byte[size];
					inStream.Read(arcTableData, 0, size);
					RestoreTable(_ArcTableName, arcTableData);
					break;
				#endregion
			}
		}

		/// <summary>
		/// Writes one FSPP_SRC row per record for the target organisation. The two dates are plain
		/// OLE dates, without the STAYDATE_DIFF offset.
		/// </summary>
		private void RestoreFSPP_Src()
		{
			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "FSPP_SRC");
			DataRow row = tbl.NewRow();
			row["IDORG"] = _DstFirmCode;
			row["REPYEAR"] = _FSpp_Src.REPYEAR;
			row["PN"] = _FSpp_Src.PN;
			row["TAB1_SPRTYPE"] = _FSpp_Src.TAB1_SPRTYPE;
			row["TAB1_A6"] = DateTime.FromOADate(_FSpp_Src.TAB1_A6);
			row["TAB1_A7"] = DateTime.FromOADate(_FSpp_Src.TAB1_A7);
			row["TAB1_A2"] = _FSpp_Src.TAB1_A2;
			row["TAB1_A3"] = _FSpp_Src.TAB1_A3;
			row["TAB1_A4"] = _FSpp_Src.TAB1_A4;
			row["TAB1_A5"] = _FSpp_Src.TAB1_A5;
			row["TAB1_A8"] = _FSpp_Src.TAB1_A8;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, string.Empty, string.Empty);
			tbl.Dispose();
		}

		/// <summary>
		/// Only collects a row. ConvertDocToCertReq processes the collected rows after the cards,
		/// outside import mode.
		/// </summary>
		private void RestoreCertReq()
		{
			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			if (_CertReqTable == null)
				_CertReqTable = uobj.BuildTable(_UpSession, "CERTREQ");
			DataRow row = _CertReqTable.NewRow();
			row["SERIAL"] = _CertReq.SERIAL;
			row["NUM"] = _CertReq.NUM;
			row["NAME"] = _CertReq.NAME;
			row["EMAIL"] = _CertReq.EMAIL;
			row["ORGEDRPOU"] = _CertReq.ORGEDRPOU;
			row["STATUS"] = _CertReq.STATUS;
			row["DTFILL"] = DateTime.FromOADate(_CertReq.DTFILL);
			_CertReqTable.Rows.Add(row);
		}

		/// <summary>
		/// Converts a 16-bit archived day count using the offset, e.g. 9000 becomes OLE day 293.
		/// </summary>
		public static DateTime ReadStayDate(BinaryReader rd)
		{
			return DateTime.FromOADate(rd.ReadUInt16() - STAYDATE_DIFF);
		}

		#endregion
		private Dictionary<string, string[]> _SprFieldDescription = null;

		/// <summary>
		/// Looks up a reference-book record by NUM and returns its CODE. On a miss it returns 0 and
		/// adds a numbered line to the error list with the book caption (or its name when there is
		/// none), the value and the field caption. The line is not added when the value is empty
		/// and the field is not flagged "1".
		/// </summary>
		private long GetSprCodeByNum(IRefBook refBook, string sprNm, string num, string srcField)
		{
			object code;
			if (refBook.GetRecordDirect(sprNm, "NUM", num).TryGetValue("CODE", out code))
				return Convert.ToInt64(code);
			else
			{
				string fullCaption = sprNm;
				string caption = refBook.GetDictCaptionByName(sprNm);
				if (!string.IsNullOrEmpty(caption))
					fullCaption = caption;
				caption = null;
				string capField = srcField;
				bool ignore = false;
				if (_SprFieldDescription.ContainsKey(srcField))
				{
					caption = _SprFieldDescription[srcField][0];
					ignore = _SprFieldDescription[srcField][1] == "1";
				}
				if (!ignore && string.IsNullOrEmpty(num))
					return 0;
				if (!string.IsNullOrEmpty(caption))
					capField = caption;
				string mess = string.Format(Resource.ErrorBackupMess2, fullCaption, num, capField);
				_ErrorSprList.AppendLine(++_ErrorListCounter + ". " + mess);
				return 0;
			}
		}

		/// <summary>
		/// Same as GetSprCodeByNum but matches on NAME. For the HBStreet book a missing name is
		/// inserted as a new street row, and that row's code is returned instead of an error.
		/// </summary>
		private long GetSprCodeByName(IRefBook refBook, string sprNm, string name, string srcField)
		{
			object code;
			if (refBook.GetRecordDirect(sprNm, "NAME", name).TryGetValue("CODE", out code))
				return Convert.ToInt64(code);
			else
			{
				string fullCaption = sprNm;
				string caption = refBook.GetDictCaptionByName(sprNm);
				if (!string.IsNullOrEmpty(caption))
					fullCaption = caption;
				caption = null;

				string capField = srcField;
				bool ignore = false;
				if (_SprFieldDescription.ContainsKey(srcField))
				{
					caption = _SprFieldDescription[srcField][0];
					ignore = _SprFieldDescription[srcField][1] == "1";
				}
				if (!ignore && string.IsNullOrEmpty(name))
					return 0;
				if (!string.IsNullOrEmpty(caption))
					capField = caption;

				if(sprNm.Equals("HBSTREET", StringComparison.InvariantCultureIgnoreCase))
				{
					DataTable tbl = refBook.GetSprTableSchema((int)ZvitInterface.SprTypes.HBStreet);
					DataRow newRow = tbl.NewRow();
					if (tbl.Columns.Contains("CODE"))
						newRow["CODE"] = -1;
					if (tbl.Columns.Contains("NAME"))
						newRow["NAME"] = name;
					tbl.Rows.Add(newRow);
					long ins = refBook.InsertRow((int)(int)ZvitInterface.SprTypes.HBStreet, tbl, 0);
					tbl.Dispose();
					tbl = null;
					return ins;
				}
				else
				{
					string mess = string.Format(Resource.ErrorBackupMess1, fullCaption, name, capField);
					_ErrorSprList.AppendLine(++_ErrorListCounter + ". " + mess);
					return 0;
				}
			}
		}

		/// <summary>
		/// Returns NUM rather than CODE, and only when the NUM parses as a whole number. Misses are
		/// handled like the other lookups.
		/// </summary>
		private long GetSprNumByName(IRefBook refBook, string sprNm, string name, string srcField)
		{
			// используется для ОРГАНИ_ДРЦПФР, т.к. твои ГОСРЕЕСТР, ОРГIВСС_РIВ требуют конкретное значение
			// а загвоздка вот в чем:
			// значение Одеський в таблице ОРГIВСС_РIВ имеет 23
			// тогда как нам нужно оно имело NUM равный 19
			// тогда как ОРГАНИ_ДРЦПФР.ISSUES_RIV у Одеськый также имеет 19
			// ниже будет выбираться конкретная запись согласно её имени, но возвращен будет конкретный NUM
			// т.о. как для ГОСРЕЕСТР так и для ОРГIВСС_РIВ будет выбран конкретный NUM
			object oNum;
			long num;
			if (refBook.GetRecordDirect(sprNm, "NAME", name).TryGetValue("NUM", out oNum) && long.TryParse(oNum.ToString(), out num))
				return Convert.ToInt64(oNum);
			else
			{
				string fullCaption = sprNm;
				string caption = refBook.GetDictCaptionByName(sprNm);
				if (!string.IsNullOrEmpty(caption))
					fullCaption = caption;
				caption = null;

				string capField = srcField;
				bool ignore = false;
				if (_SprFieldDescription.ContainsKey(srcField))
				{
					caption = _SprFieldDescription[srcField][0];
					ignore = _SprFieldDescription[srcField][1] == "1";
				}
				if (!ignore && string.IsNullOrEmpty(name))
					return 0;
				if (!string.IsNullOrEmpty(caption))
					capField = caption;

				string mess = string.Format(Resource.ErrorBackupMess1, fullCaption, name, capField);
				_ErrorSprList.AppendLine(++_ErrorListCounter + ". " + mess);
				return 0;
			}
		}

		private void RestoreOrg()
		{
			// An existing organisation was chosen, so no ORG row is created.
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IRefBook refBook = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IRefBook)) as IRefBook;

			DataTable tbl = uobj.BuildTable(_UpSession, "ORG");
			DataRow row = tbl.NewRow();

			row["EDRPOU"] = _Firm.EDRPOU;
			row["DEPT"] = _Firm.DEPT;
			row["SHORTNAME"] = _Firm.ShNm;
			if (!string.IsNullOrEmpty(_Firm.Nm))
				row["NAME"] = _Firm.Nm;
			else
				row["NAME"] = _Firm.ShNm;
			row["SHORTLAT"] = _Firm.ShLat;
			// A zero day count means the date is absent, so the column stays null.
			if (_Firm.DatDpa != 0)
				row["GETTAXDATE"] = DateTime.FromOADate(_Firm.DatDpa - STAYDATE_DIFF);
			row["REGTAXNUM"] = _Firm.NumDpa;
			if (_Firm.DatDpaU != 0)
				row["REGTAXDATE"] = DateTime.FromOADate(_Firm.DatDpaU - STAYDATE_DIFF);
			row["INDTAXNUM"] = _Firm.INN;
			row["CODENDS"] = _Firm.CDNDS;
			// Reference fields are resolved to codes; values not found become 0 and are listed in
			// the error list.
			row["KVED"] = GetSprCodeByNum(refBook, "HBKved", _Firm.UEDRPOU, "KVED");
			row["TAXINSPNUM"] = _Firm.CdDpa;
			row["GOVREG"] = GetSprNumByName(refBook, "HBGovReg", _Firm.GosReg, "GOVREG");
			if (_Firm.GosDat != 0)
				row["GOVREGDATE"] = DateTime.FromOADate(_Firm.GosDat - STAYDATE_DIFF);
			row["GOVREGNUM"] = _Firm.GosNum;
			row["PROPERTY"] = _Firm.CdFS;
			row["ORGLEGAL"] = GetSprCodeByNum(refBook, "HBOrgLegal", _Firm.CdOPF.ToString(), "ORGLEGAL");
			row["ACTIVITY"] = _Firm.CdVyD;
			row["FINANC"] = _Firm.CdFin.ToString().Trim();
			row["Admin"] = _Firm.CdUpr;
			row["ADMIN"] = _Firm.CdUpr;
			// Capital above 100000000 is scaled down by a million, e.g. 250000000 is stored as
			// 250. Values of 100000000 or less are kept as they are.
			row["STATFUND"] = _Firm.StatSm > 100000000 ? (_Firm.StatSm / 1000000) : _Firm.StatSm;
			row["ENTQTY"] = _Firm.KolPre;
			row["INSURFNDNUM"] = _Firm.SocStr;
			row["LEADINDTAX"] = _Firm.RukDpaI;
			row["LEADFIO"] = _Firm.RukFIO;
			row["LEADTELW"] = _Firm.RukTlRb;
			row["LEADTELH"] = _Firm.RukTlDm;
			row["LEADTELADD"] = _Firm.RukTlDp;
			row["CHIEFACCINDTAX"] = _Firm.BuhDpaI;
			row["CHIEFACCFIO"] = _Firm.BuhFIO;
			row["CHIEFACCTELW"] = _Firm.BuhTlRb;
			row["CHIEFACCTELH"] = _Firm.BuhTlDm;
			row["CHIEFACCTELADD"] = _Firm.BuhTlDp;
			row["JUR"] = _Firm.PlTyp == 1 ? 1 : 0;
			// Payer type 3 needs a tFirm2 record, and its KVED replaces the value looked up above.
			if (_Firm.PlTyp == 3)
			{
				row["JUR"] = 1;
				row["KVK"] = _Firm2.KVK;
				row["DKUD"] = _Firm2.DKUD;
				row["KVED"] = _Firm2.Kved;
				row["OKONX"] = _Firm2.Okonx;
			}
			if (_Firm2 != null)
			{
				row["LEADPOS"] = _Firm2.LeadPOS;
				row["CHIEFACCPOS"] = _Firm2.ChiefAccPOS;
			}
			// The start date is January 1 of the year before the current one.
			row["DATEBEG"] = new DateTime(DateTime.Now.Year - 1, 1, 1);
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_ORG_ID");
			// The generator assigns CODE, and the returned row carries it. Later
			// organisation-owned rows link to the organisation through _DstFirmCode.
			_DstFirmCode = Convert.ToInt64(tbl.Rows[0]["CODE"]);
		}

		private void RestoreOrgAdr()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IRefBook refBook = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IRefBook)) as IRefBook;

			DataTable tbl = uobj.BuildTable(_UpSession, "ORGADR");
			DataRow row = tbl.NewRow();

			if (_OrgAdrWWW == null)
			{
				_OrgAdrWWW = new DataTable("ORGADR");
				_OrgAdrWWW.Columns.Add("CODE", typeof(int));
				_OrgAdrWWW.Columns.Add("JUR", typeof(short));
				_OrgAdrWWW.Columns.Add("EMAIL", typeof(string));
				_OrgAdrWWW.Columns.Add("WWW", typeof(string));
			}

			bool jur;
			// Address kind 1 is juridical. Any other value, including 2, is treated as not
			// juridical.
			switch (_FirmAdr.Cd)
			{
				case 1:
					jur = true;
					break;
				case 2:
					jur = false;
					break;
				default:
					jur = false;
					break;
			}
			row["ORG"] = _DstFirmCode;
			row["JUR"] = jur ? 1 : 0;
			row["COUNTRY"] = GetSprCodeByName(refBook, "HBCountry", _FirmAdr.NmStr, "COUNTRY");
			row["ZIP"] = _FirmAdr.ZIP;
			row["REGION"] = GetSprCodeByName(refBook, "HBRegion", _FirmAdr.NmObl, "REGION");
			row["AREA"] = GetSprCodeByName(refBook, "HBArea", _FirmAdr.NmRaion, "AREA");
			row["LOCALITY"] = GetSprCodeByName(refBook, "HBLocality", _FirmAdr.NmGorod, "LOCALITY");
			row["DISTRICT"] = GetSprCodeByName(refBook, "HBDistrict", _FirmAdr.NmRnGor, "DISTRICT");
			row["STREET"] = GetSprCodeByName(refBook, "HBStreet", _FirmAdr.NmUl, "STREET");
			row["BUILDNUM"] = _FirmAdr.NmDom1;
			// The text decoded as 866 is turned back into its 866 bytes and read as 1251.
			row["BUILDLETTER"] = Encoding.GetEncoding(1251).GetString(Encoding.GetEncoding(866).GetBytes(_FirmAdr.NmDom2));
			row["CORPSNUM"] = _FirmAdr.NumKor;
			row["APARTNUM"] = _FirmAdr.NumKv;
			row["ADDADDR"] = _FirmAdr.DopAdr;
			if (_FirmAdr2 != null)
			{
				row["STREETCAT"] = GetSprCodeByName(refBook, "HBStreetCat", _FirmAdr2.TipUl, "STREETCAT");
				row["TRUNK"] = _FirmAdr2.TelKod;
			}
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_ORGADR_ID");
			// Telephone records that follow use this code. The address is also kept with its JUR
			// flag for RestoreOrgDop.
			_OrgAdrCode = Convert.ToInt64(tbl.Rows[0]["CODE"]);
			DataRow rowWww = _OrgAdrWWW.NewRow();
			rowWww["CODE"] = _OrgAdrCode;
			rowWww["JUR"] = jur ? 1 : 0;
			_OrgAdrWWW.Rows.Add(rowWww);
		}

		/// <summary>
		/// Attaches the telephone to the most recently restored organisation address.
		/// </summary>
		private void RestoreOrgAdrTel()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "ORGADRTEL");
			DataRow row = tbl.NewRow();
			row["TELNUM"] = _FirmAdrTel.NumTel;
			row["FAX"] = _FirmAdrTel.PrFax;
			row["ORGADR"] = _OrgAdrCode;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_ORGADRTEL_ID");
		}

		/// <summary>
		/// Writes a founder row. Its currency comes from the tFirmOsn1 record, and the capital is
		/// divided by a million, e.g. 5000000 becomes 5.
		/// </summary>
		private void RestoreOrgOsn()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IRefBook refBook = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IRefBook)) as IRefBook;

			DataTable tbl = uobj.BuildTable(_UpSession, "ORGFND");
			DataRow row = tbl.NewRow();

			row["NAME"] = _FirmOsn.Name;
			row["EDRPOU"] = _FirmOsn.DpaID;
			row["TYPE"] = _FirmOsn.Type;
			row["STATSUM"] = _FirmOsn.StatSm / 1000000;
			row["CURR"] = GetSprCodeByNum(refBook, "HBCurrency", _FirmOsn1.Val.ToString(), "CURR");
			row["ORG"] = _DstFirmCode;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_ORGFND_ID");
		}

		private void RestoreOrgBnk()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IRefBook refBook = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IRefBook)) as IRefBook;

			DataTable tbl = uobj.BuildTable(_UpSession, "ORGBNK");
			DataRow row = tbl.NewRow();

			// A bank code whose decimal text is longer than six digits is stored as 0. For
			// example, 3005290 becomes 0 and 300529 is kept.
			if (_FirmBnk.Bank.ToString().Length > 6)
				row["BANK"] = 0;
			else
				row["BANK"] = _FirmBnk.Bank;
			row["ACCNUM"] = _FirmBnk.Sch;
			row["ACCTYPE"] = _FirmBnk.Tip;
			row["CURRENCY"] = _FirmBnk1.CdVal;
			row["ORG"] = _DstFirmCode;
			row["MAIN"] = _FirmBnkMain;

			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_ORGBNK_ID");
		}

		/// <summary>
		/// Uploads the current card header as a CARD row and sets _CardCode and _FormCode, which
		/// the value, classifier and query steps use. With an unknown form it returns without
		/// uploading and leaves _FormCode 0, so that card's values are skipped. It also records
		/// source-id mappings and, in import mode, copies the row to _ImpCardTable.
		/// </summary>
		private void RestoreCard()
		{
			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IReps reps = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IReps)) as IReps;

			IRefBook refBook = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IRefBook)) as IRefBook;

			// Cleared between cards so UploadTable receives only this card and Rows[0] below is
			// this card.
			if (_CardTable == null)
				_CardTable = uobj.BuildTable(_UpSession, "CARD");
			else
			{
				_CardTable.Rows.Clear();
				_CardTable.AcceptChanges();
			}

			DataTable tbl = _CardTable;

			DataRow row = tbl.NewRow();

			// A non-empty import-document code replaces the card's own form character code.
			if (!string.IsNullOrEmpty(_Krt.ImpDoc))
			{
				_Krt1.CdFrm = _Krt.ImpDoc;
			}

			string formCode = _Krt1.CdFrm;
			if (!_FormCodes.TryGetValue(formCode, out _FormCode))
			{
				_FormCode = reps.GetFormCodeByCHARCODE(formCode);
				// J1201501 falls back to the РЕЄСТР form when it has no form of its own.
				if (_FormCode == 0 && formCode == "J1201501")
				{
					_FormCode = reps.GetFormCodeByCHARCODE("РЕЄСТР");
				}
				_FormCodes[formCode] = _FormCode;
			}

			if (_FormCode == 0)
				return;

			// Unit values above 100 lose 100 and values from 3 to 100 gain 100, e.g. 103 becomes 3
			// and 5 becomes 105. Values of 2 or less stay as they are.
			if (_Krt.Ei > 100)
			{
				_Krt.Ei -= 100;
			}
			else if (_Krt.Ei > 2) 
			{
				_Krt.Ei += 100;
			}

			DateTime perDate = DateTime.FromOADate(_Krt.DatPer - STAYDATE_DIFF);

			int perType = (int)_Krt.PerRcd;
			if (perType == int.MaxValue)
				perType = -1;   // неопределенный период

			DateTime crtDate = DateTime.FromOADate(_Krt.CrtDat - STAYDATE_DIFF);
			// The stored time is split by 60: the quotient is added as hours and the remainder as
			// minutes.
			if (_Krt.CrtTim != 0)
			{
				crtDate = crtDate.AddHours(_Krt.CrtTim / 60);
				crtDate = crtDate.AddMinutes(_Krt.CrtTim % 60);
			}

			// The modification date falls back to the creation date and time when no import date
			// is stored. A stored import time is added either way.
			DateTime impDt = crtDate;
			if (_Krt.ImpDat != 0)
				impDt = DateTime.FromOADate(_Krt.ImpDat - STAYDATE_DIFF);

			if (_Krt.ImpTim != 0)
			{
				impDt = impDt.AddHours(_Krt.ImpTim / 60);
				impDt = impDt.AddMinutes(_Krt.ImpTim % 60);
			}

			row["IDORG"] = _DstFirmCode;
			row["EDRPOU"] = _Firm.EDRPOU;
			row["PERDATE"] = perDate;
			row["PERTYPE"] = perType;
			row["IMPDATE"] = DateTime.Now;

			row["CHKDATE"] = DateTime.FromOADate(_Krt.Dat - STAYDATE_DIFF);
			row["NUM"] = _Krt.Num;
			row["FORMVER"] = _Krt.FrmVer;
			row["UM"] = _Krt.Ei;
			row["CTRLSUM"] = _Krt.Sm;
			row["PRINTED"] = _Krt.Printed;
			row["CRTDATE"] = crtDate;
			row["FORM"] = _FormCode;
			row["CARDYEAR"] = perDate.Year;
			row["DELETED"] = 0;
			row["STATUS"] = _Krt.Status;
			row["DOCID"] = _Krt2.DocID;
			row["MODDATE"] = impDt;

			row["MOVETYPE"] = (int)_MoveType;

			// The stored send state is one higher than the value written, e.g. 3 becomes 2, and 0
			// stays 0.
			if (_Krt2.SendStt != 0)
				row["SENDSTT"] = _Krt2.SendStt - 1;
			else
				row["SENDSTT"] = 0;

			// Forms that answer government queries override the send state.
			if (NaklFunction.IsAnswerGovQryMainTypes(Convert.ToInt64(_FormCode)))
				row["SENDSTT"] = DocSendStt.AnswerGovQry;

			bool bResendKvitnSending = false;
			// A sent document is restored as confirmed. If its stored send state was 1, it is also
			// marked file-exchange transferred and its card code is kept in
			// DocListWithWrongDocState.
			if (_Krt.Status == (int)DocStt.Sent)
			{
				row["STATUS"] = (int)DocStt.Confirm;
				// если не было закрепления документа (флага), пробуем восстановить
				if (_Krt2.SendStt - 1 == 0)
				{
					row["SENDSTT"] = DocSendStt.FileExchangeTrans;
					bResendKvitnSending = true;
				}
			}

			if (_CardCardName != "")
				row["DOCNAME"] = _CardCardName;

			// Each restored card gets the source-document bit, and RNN forms also get the RNN bit.
			uint flags = _Krt1.Flags;
			flags = flags | (uint)CardBits.SrcDocExist;
			
			if (ZTemplateImplData.IsRNNForm(formCode))
				flags = flags | (uint)CardBits.FormRNN;
			
			row["FLAGS"] = flags;

			// добавим классифиатор
			if (!string.IsNullOrEmpty(_CardRepCodeNum) && !string.IsNullOrEmpty(_CardRepCodeName) && !string.IsNullOrEmpty(_CardClassifName))
			{
				// The classifier needs all three strings. The caches are loaded on the first card
				// that has them.
				if (_ClassIfList == null && _RepCodeTable == null)
				{
					_ClassIfList = new Dictionary<string, int>();
					_RepCodeTable = new DataTable("REPCODE");
					InitClassIFData(reps);
				}


				// The summary line of classifier SP maps directly to report code 1.
				if ((_CardRepCodeNum == "Разом") && (_CardRepCodeName == "Разом за класифікацією") && (_CardClassifName == "SP"))
				{
					row["IDREPCODE"] = 1;
				}
				else
				{
					_CardClassifName = _CardClassifName.ToUpper().Trim();

					// When the classifier name is unknown, IDREPCODE stays unset.
					if (_ClassIfList.ContainsKey(_CardClassifName))
					{
						DataRow[] rows = _RepCodeTable.Select(string.Format("IDCLASSIF={0} AND NUM='{1}'", _ClassIfList[_CardClassifName], _CardRepCodeNum));

						if (rows.Length != 0)
						{
							row["IDREPCODE"] = rows[0]["CODE"];
						}
						else
						{
							// A missing report code is created under the classifier and merged
							// into the cache, so a later card with the same number reuses it
							// instead of creating another one.
							DataTable repCode = _RepCodeTable.Clone();
							DataRow repRow = repCode.NewRow();
							repRow["IDCLASSIF"] = _ClassIfList[_CardClassifName];
							repRow["NAME"] = _CardRepCodeName;
							repRow["NUM"] = _CardRepCodeNum;
							repCode.Rows.Add(repRow);
							repCode = uobj.UploadTable(_UpSession, ref repCode, "CODE", "GEN_REPCODE_ID");

							row["IDREPCODE"] = repCode.Rows[0]["CODE"];
							_RepCodeTable.Merge(repCode); ;
						}
					}
				}
			}

			tbl.Rows.Add(row);
			// The G_CARDCODEGEN0 generator assigns the card code, which is read back from the
			// returned row.
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "G_CARDCODEGEN0");
			_CardCode = Convert.ToInt64(tbl.Rows[0]["CODE"]);

			// для совместимости id_doc и id_card
			if (DocIDCardCodeCompatibility == null)
				DocIDCardCodeCompatibility = new Dictionary<long, long>();
			if (!DocIDCardCodeCompatibility.ContainsKey(_Krt2.DocID))
				DocIDCardCodeCompatibility.Add(_Krt2.DocID, _CardCode);

			// для совместимости id_parent и doc_id
			if (DocIDParentIDCompatibility == null) DocIDParentIDCompatibility = new Dictionary<long, long>();
			if (_Krt2.IDParent > 0 && (!DocIDParentIDCompatibility.ContainsKey(_Krt2.DocID))) // 0 означает отсутствие id_parent у данного документа, добавление такого парентства только засорит можество DocIDParentIDCompatibility
				DocIDParentIDCompatibility.Add(_Krt2.DocID, _Krt2.IDParent);

			if (bResendKvitnSending ==true)
			{
				if (DocListWithWrongDocState == null) DocListWithWrongDocState = new List<long>();
				if (!DocListWithWrongDocState.Contains(_CardCode)) DocListWithWrongDocState.Add(_CardCode);
			}

			if (IsImport)
			{
				// The first imported card gives the empty result table its schema.
				if (_ImpCardTable.Columns.Count == 0)
					_ImpCardTable = _CardTable.Clone();
				
				_ImpCardTable.ImportRow(_CardTable.Rows[0]);
			}
			// Cards with report code 1 or above are queued with their period for
			// ProcessUpdateIdParent at the end of Restore. Whether the form is a classifier form
			// is asked once per form.
			if ((!row.IsNull("IDREPCODE")) && (Convert.ToInt32(row["IDREPCODE"]) >= 1) /*Классификатор detailed*/)
			{
				DocClassifItem clsItem = new DocClassifItem();
				clsItem.CardCode = _CardCode;
				clsItem.FormCode = _FormCode;
				clsItem.IDOrg = _DstFirmCode;
				clsItem.PerDate = perDate;
				clsItem.PerType = (EPeriodType)perType;
				clsItem.RepCodeIden = Convert.ToInt32(row["IDREPCODE"]);
				if (_ClsFormList.ContainsKey(_FormCode))
				{
					clsItem.IsClsForm = _ClsFormList[_FormCode];
				}
				else
				{
					clsItem.IsClsForm = _ClsFormList[_FormCode] = ObjHelper.GetReps.CheckCLSCard(_FormCode);
				}
				_ClassifItemList.Add(clsItem);
			}

			//try to restore QueryGov
			if (NaklFunction.isRequestGovQry(ZvitInterface.GovQryType.QS, _FormCode) ||
				NaklFunction.isAnswerGovQry(ZvitInterface.GovQryType.QS, _FormCode) ||
				NaklFunction.isRequestGovQry(ZvitInterface.GovQryType.PS, formCode:_FormCode))
			{
				// Request forms of both query kinds and answer forms of the QS kind get a request
				// entry. Answer forms of the PS kind get an answer entry in the branch below.
				InsertQryRequest(_FormCode);
			}
			else if (NaklFunction.isAnswerGovQry(ZvitInterface.GovQryType.PS, formCode: _FormCode))
			{
				InsertQryAnswer(_FormCode);
			}
		}

		/// <summary>
		/// Inserts a query entry for the card, then stores a fixed short text as UTF-16 bytes as
		/// its processed content.
		/// </summary>
		private void InsertQryAnswer(long formcode)
		{
			ObjHelper.GetGovQry.InsertQry((int)_DstFirmCode, ZFormPart.zprDoc, DateTime.Now, DateTime.Now, null, null, _CardCode, null, formcode);
			string proceedText = "123";
			byte[] proceedText_bytes = System.Text.Encoding.Unicode.GetBytes(proceedText);
			ObjHelper.GetGovQry.UpdateQry(_CardCode, proceedText_bytes);
		}

		private void InsertQryRequest(long formcode)
		{
			ObjHelper.GetGovQry.InsertQry((int)_DstFirmCode, ZFormPart.zprDoc, DateTime.Now, DateTime.Now, null, null, _CardCode, null, formcode);
		}

		/// <summary>
		/// Fills both caches from the classifier table. Each classifier with a non-empty name is
		/// keyed by its upper-cased, trimmed name, and the first code is kept for duplicate names.
		/// Its report codes are merged into _RepCodeTable, with key schema added.
		/// </summary>
		private void InitClassIFData(IReps reps)
		{
			if (_ClassIfList.Count > 0)
				_ClassIfList.Clear();

			if (_RepCodeTable.Rows.Count > 0)
				_RepCodeTable.Rows.Clear();

			foreach (DataRow item in reps.GetCLASSIFTable().Rows)
			{
				if (item["NAME"] != DBNull.Value && !string.IsNullOrEmpty(item["NAME"].ToString()))
				{
					string repName = item["NAME"].ToString().ToUpper().Trim();
					int iden = Convert.ToInt32(item["CODE"]);
					if (!_ClassIfList.ContainsKey(repName))
						_ClassIfList.Add(repName, iden);

					_RepCodeTable.Merge(reps.GetRepCode(iden), true, MissingSchemaAction.AddWithKey);
				}
			}

		}

		/// <summary>
		/// Values queued for the current card and table. It is null until the first RestoreCardVal
		/// call creates it.
		/// </summary>
		private List<CardBlobItem> tempLoadBuffer;
		private void RestoreCardVal(bool canAddCardBlobItem)
		{
			if (tempLoadBuffer == null)
			{
				tempLoadBuffer = new List<CardBlobItem>();
				// The first call comes from the card-header branch with false, before any value
				// could be queued, so returning without adding loses nothing.
				return;
			}

			if (tempLoadBuffer.Count > 0)
			{
				if (tempLoadBuffer[0].Tab != _KrtRk2.Tab || canAddCardBlobItem == false)
				{
					ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
					uobj.LoadCardValBlob(_UpSession, _CardCode, (int)_FormCode, (_CardTable.Rows.Count > 0 ? Convert.ToDateTime(_CardTable.Rows[0]["PERDATE"]) : default(DateTime)), _DstFirmCode, tempLoadBuffer);
					tempLoadBuffer.Clear();
				}
			}

			if (canAddCardBlobItem)
			{
				tempLoadBuffer.Add(new CardBlobItem() { Line = (int)_KrtRk2.Line, Tab = (int)_KrtRk2.Tab, ValBuffer = _KrtRkVal });
			}
		}

		private void RestorePerson()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IRefBook refBook = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IRefBook)) as IRefBook;

			DataTable tbl = uobj.BuildTable(_UpSession, "PHYSPERSONS");
			DataRow row = tbl.NewRow();

			// A record with a sex value above 1 is not uploaded.
			if (_FlcRec.Sex > 1)
				return;

			row["IDORG"] = _DstFirmCode;
			// The INN decoded as 866 is turned back into 866 bytes and read as 1251.
			row["NUM"] = Encoding.GetEncoding(1251).GetString(Encoding.GetEncoding(866).GetBytes(_FlcRec.INN));
			row["NAME"] = _FlcRec.FIO;
			row["SEX"] = _FlcRec.Sex;
			row["DOCCODE"] = GetSprCodeByName(refBook, "HBDocs", _FlcRec.NmDoc, "DOCCODE");
			row["SERDOC"] = _FlcRec.SerDoc;
			row["NUMDOC"] = _FlcRec.NumDoc;
			row["VYDDOC"] = _FlcRec.VydDoc;
			if (_FlcRec.DatDoc > 0)
				row["DATEDOC"] = DateTime.FromOADate(_FlcRec.DatDoc - STAYDATE_DIFF);
			row["NUMTEL"] = _FlcRec.NumTel;
			row["ADDR"] = _FlcRec.Adress;

			if (_FlcRec.DatBir > 0)
				row["BIRTHDATE"] = DateTime.FromOADate(_FlcRec.DatBir - STAYDATE_DIFF);
			// The tax office number falls back to CdNal when NumDpa is empty.
			if (_FlcRec.NumDpa != string.Empty)
				row["TAXINSPNUM"] = _FlcRec.NumDpa;
			else
				row["TAXINSPNUM"] = _FlcRec.CdNal;

			// Flag bits map to columns. The first three bits write 1 only when set; the other bits
			// write 1 or 0.
			if ((_FlcRec.Flg & 0x01) != 0) row["WOFEE"] = 1;
			if ((_FlcRec.Flg & 0x02) != 0) row["SHARED"] = 1;
			if ((_FlcRec.Flg & 0x04) != 0) row["WORKBOOK"] = 1;
			if ((_FlcRec.Flg & 0x08) != 0) row["SPFU"] = 1; else row["SPFU"] = 0;
			if ((_FlcRec.Flg & 0x10) != 0) row["SPD"] = 1; else row["SPD"] = 0;
			if ((_FlcRec.Flg & 0x20) != 0) row["NOTUSED"] = 1; else row["NOTUSED"] = 0;
			if ((_FlcRec.Flg & 0x40) != 0) row["UKR_GROMAD"] = 1; else row["UKR_GROMAD"] = 0;

			// These two dates are plain OLE dates, without the STAYDATE_DIFF offset.
			if (_FlcRec.DatPR != 0)
				row["DATEADD"] = DateTime.FromOADate(_FlcRec.DatPR);
			if (_FlcRec.DatZV != 0)
				row["DATEEND"] = DateTime.FromOADate(_FlcRec.DatZV);

			// Columns with no source in the record are set to 0.
			row["POST"] = 0;
			row["GRAPHIC"] = 0;
			row["ACCEXPENSES"] = 0;
			row["RISEMINZP"] = 0;
			row["CATPENS"] = 0;
			row["RANK"] = 0;
			row["CDVO"] = 0;
			row["INVALID"] = 0;
			row["TITLE"] = 0;

			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_PHYSPERSONS_ID");
			// Kept so that a following tPersExp record links to this person.
			_LastPHYSPERSONSCode = Convert.ToInt64(tbl.Rows[0]["CODE"]);
			tbl.Dispose();
		}

		/// <summary>
		/// Links the experience row to the last uploaded person. Dates of 100 or less are treated
		/// as absent and left null.
		/// </summary>
		private void RestorePersExp()
		{
			if (_PersExp == null)
				return;

			if (BudgetConfiguration)
				return;
			
			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "PHYSPERSONSEXP");
			DataRow row = tbl.NewRow();

			row["PERSCODE"] = _LastPHYSPERSONSCode;
			row["PFUEXPCODE"] = _PersExp.PFUEXPCODE;

			if (_PersExp.DATEBEG > 100)
				row["DATEBEG"] = DateTime.FromOADate(_PersExp.DATEBEG);
			if (_PersExp.DATEEND > 100)
				row["DATEEND"] = DateTime.FromOADate(_PersExp.DATEEND);
			if (_PersExp.DT_NAK > 100)
				row["DT_NAK"] = DateTime.FromOADate(_PersExp.DT_NAK);
			row["NUM_NAK"] = _PersExp.NUM_NAK;

			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_PHYSPERSONSEXP_ID");
			tbl.Dispose();
		}

		/// <summary>
		/// Parses the certificate file with the crypto wrapper and adds it to CERTIF, with the raw
		/// file in CERTIFBLOB. It does nothing when parsing returns non-zero or when a signing
		/// certificate with the same subject key id exists.
		/// </summary>
		private void RestoreCertificate()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "CERTIF");
			DataTable blobTbl = uobj.BuildTable(_UpSession, "CERTIFBLOB");

			ICert cert = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ICert)) as ICert;

			UAExtCertInfo info = default(UAExtCertInfo);
			int lRet = UniCryptWrapper.UCL_Cert_GetExtStructB(_CertFile, ref info);
			if (lRet != 0)
				return;

			if (cert.GetCertBySerial(info.subjectKeyIdentifier, CertAppointment.Sign).Rows.Count > 0)
				return;

			DataRow row = tbl.NewRow();
			int acskid = UniCryptWrapper.GetCertACSK(info.authorityKeyIdentifier);

			// Any exception while the rows are filled or uploaded is swallowed, so one bad
			// certificate does not stop the restore.
			try
			{
				row["CERTBLOCK"] = 0; // Цифровой файл сертификата открытого ключа в TLV является частью закодированного пакета (UAKeyMgmtProtocol::Data с тегом 0x92)
				row["SERIAL"] = info.subjectKeyIdentifier; // Идентификатор владельца ключа (UAKeyIdentifier)
				row["DTFROM"] = info.GetDateBeg; // Дата начала срока действия
				row["DTEND"] = info.GetDateEnd; // Дата окончания срока действия
				row["DTIMP"] = DateTime.Now.Date; // Дата добавления в справочник
				row["EDRPOU"] = info.EDRPOU; // код ЕГРПОУ/ЕДРПОУ владельца ключа
				row["SN"] = info.serialNumber; // Серийный номер сертификата открыто ключа
				if ((info.KeyUsage & KeyUsage.Use) != 0)
					row["FORCRYPT"] = 1; // признак сертификата открытого ключа, предназначенного для шифрования и расшифрования информации и для выработки общих для них ключей
				else
					row["FORCRYPT"] = 0;
				if ((info.KeyUsage & KeyUsage.DigSign) != 0)
					row["FORSIGN"] = 1; // признак сертификата открытого ключа, предназначенного для электронного цифрового подписывания
				else
					row["FORSIGN"] = 0;
				row["DRFO"] = string.IsNullOrEmpty(info.DRFO) ? info.EDRPOU : info.DRFO;
				row["ISNAME"] = info.Name; // Полное имя субъекта
				row["ISSUERNAME"] = info.issuer; // Уникальное имя субъекта сертификата открытого ключа
				
				// With authority id 0, the level comes from the certificate. Otherwise it is 2
				// when DRFO equals EDRPOU, which includes a certificate without DRFO, and -1 in
				// other cases.
				row["CERTTYPE"] = acskid;
				if (acskid == 0)
					row["SIGNLEVEL"] = info.Type; // SIGNLEVEL
				else
					if (row["DRFO"].ToString() == info.EDRPOU) 
						row["SIGNLEVEL"] = 2;
					else
						row["SIGNLEVEL"] = -1;
				tbl.Rows.Add(row);
				tbl = uobj.UploadTableAndCommit(_UpSession, ref tbl, "CODE", "GEN_CERTIF_ID");
				// The generated CODE read back from the row is used as the key of the blob row.
				long certCode = Convert.ToInt64(row["CODE"]);
				row = blobTbl.NewRow();
				row["CODE"] = certCode;
				row["CERTDATA"] = _CertFile;
				blobTbl.Rows.Add(row);
				blobTbl = uobj.UploadTableAndCommit(_UpSession, ref blobTbl, null, null);
			}
			catch { }
		}
		private void RestoreCardJournal()
		{
		}

		/// <summary>
		/// Collects one CARDJOURNALOPER row per operation record. Nothing is uploaded until
		/// RestoreCardJOAndDocSign runs, and CARDCODE holds the source document id until then.
		/// </summary>
		private void RestoreCardJournalOper()
		{
			if (_TabCardJrnOp == null)
			{
				ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
				_TabCardJrnOp = uobj.BuildTable(_UpSession, "CARDJOURNALOPER");
			}
			DataRow row = _TabCardJrnOp.NewRow();

			row["FILENAME"] = _CardJournalOper.FileName.Trim();
			row["FILETYPE"] = _CardJournalOper.FileType;
			row["OPERTYPE"] = _CardJournalOper.OperType;
			row["OPERDATE"] = DateTime.FromOADate(_CardJournalOper.OperDate);
			// The text blob, when present, replaces the data blob in DATAFILE.
			if (_CardJournalOperText == null || _CardJournalOperText.Length == 0)
				row["DATAFILE"] = _CardJournalOperData;
			else
				row["DATAFILE"] = _CardJournalOperText;
			row["USERNAME"] = _CardJournalOper.UserName;
			row["NOTES"] = _CardJournalOper.Notes;
			row["KVTNUM"] = _CardJournalOper.KvtNum;
			row["STATUS"] = _CardJournalOper.KvtStt;
			row["RCVTYPE"] = 1;

			// Needs a tJrnlData2 record read before the first operation. The document id is taken
			// from the first four bytes of res when any of its first five bytes is non-zero; res
			// starting 0x2A,0,0,0 gives 42 on a little-endian machine.
			if (_CardJournal2.res != null)
			{
				bool b = false;
				for (int i = 0; i < _CardJournal2.res.Length; i++)
					if (b || (i > 4))
						break;
					else
						if (_CardJournal2.res[i] != 0)
							b = true;

				if (b)
					row["CARDCODE"] = BitConverter.ToInt32(_CardJournal2.res, 0);
			}
			_TabCardJrnOp.Rows.Add(row);
		}

		/// <summary>
		/// Maps a journal file type to an extension. Types 8 and 10 share .PFZ, and any unlisted
		/// type gives .XML.
		/// </summary>
		private string GetCardJournalFileExtension(int plusFileType)
		{
			string extension = ".XML";
			switch (plusFileType)
			{
				case 1:
					extension = ".PCK";
					break;
				case 2:
					extension = ".XML";
					break;
				case 3:
					extension = ".ZVB";
					break;
				case 8:
				case 10:
					extension = ".PFZ";
					break;
				case 9:
					extension = ".FSS";
					break;
			}
			return extension;
		}

		/// <summary>
		/// Collects one DOCSIGN row per signature record. CARDCODE stays the source document id
		/// until RestoreCardJOAndDocSign maps it, and CODE counts down from 0 so the collected rows
		/// have distinct keys.
		/// </summary>
		private void RestoreDocSign()
		{
			if (_TabDocSign == null)
			{
				_TabDocSign = new ZvitData.RepDS.DOCSIGNDataTable();
				_TabDocSign.Columns["CODE"].AutoIncrement = true;
				_TabDocSign.Columns["CODE"].AutoIncrementSeed = 0;
				_TabDocSign.Columns["CODE"].AutoIncrementStep = -1;
			}
			DataRow row = _TabDocSign.NewRow();

			if (_DocSign.DocID > 0)
				row["CARDCODE"] = _DocSign.DocID;
			row["FILENAME"] = _DocSign.FILENAME.Trim();
			row["SIGNTYPE"] = 0;
			// The stored state is one higher than the value written, and 0 stays 0.
			if (_DocSign.STATE != 0)
				row["STATE"] = _DocSign.STATE - 1;
			else
				row["STATE"] = 0;
			row["SIGNFILE"] = _DocSignFileSign;
			_TabDocSign.Rows.Add(row);
		}

		/// <summary>
		/// Links the address to the last uploaded partner and keeps the address code for the
		/// telephone rows that follow.
		/// </summary>
		private void RestoreHBPartnerAdr()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "HBPARTNERADR");
			DataRow row = tbl.NewRow();
			row["IDPARTNER"] = _HBPartnerCode;
			row["COUNTRY"] = _HBPartnerAdr.Country;
			row["REGION"] = _HBPartnerAdr.Region;
			row["ZIP"] = _HBPartnerAdr.ZIP;
			row["ADDADDRESS"] = _HBPartnerAdr.AddAddress;
			row["WWW"] = _HBPartnerAdr.WWW;
			row["EMAIL"] = _HBPartnerAdr.Email;
			row["JUR"] = _HBPartnerAdr.Jur;
			row["COMMENTS"] = _HBPartnerAdrComment;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_HBPARTNERADR_ID");
			_HBPartnerAdrCode = Convert.ToInt64(tbl.Rows[0]["CODE"]);
		}

		/// <summary>
		/// Links the history entry to the last uploaded partner.
		/// </summary>
		private void RestoreHBPartnerHistory()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "HBPARTNERHISTORY");
			DataRow row = tbl.NewRow();
			row["IDPARTNER"] = _HBPartnerCode;
			row["HISTORYDATE"] = DateTime.FromOADate(_HBPartnerHistory.HistoryDate);
			row["HISTORYTEXT"] = _HBPartnerHistoryText;
			row["COMMENTS"] = _HBPartnerHistoryComment;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_HBPARTNERHISTORY_ID");
		}

		/// <summary>
		/// Writes the partner into the last uploaded group and keeps its code as the parent for
		/// later address, history and bank rows.
		/// </summary>
		private void RestoreHBPartner()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "HBPARTNER");
			DataRow row = tbl.NewRow();
			row["IDPARTNERGRP"] = _HBPartnerGrpCode;
			row["NUM"] = _HBPartner.Num;
			row["NAME"] = _HBPartner.Name;
			row["SHORTNAME"] = _HBPartner.Name;
			row["INDTAXNUM"] = _HBPartner.IndTaxNum;
			row["CODENDS"] = _HBPartner.CodeNDS;
			row["CALCCONTROL"] = _HBPartner.CalcControl;
			// NREZ is 1 only when Flg is exactly 1; Flg 3 gives 0.
			if ((_HBPartner.Flg & 1) != 0 && (_HBPartner.Flg ^ 1) == 0)
				row["NREZ"] = 1;
			else
				row["NREZ"] = 0;

			// _DRAGMET must not be null here; a preceding group record sets it to an empty string.
			// The column is written only if the schema has it.
			if (_DRAGMET.Length != 0)
			{
				if (tbl.Columns.Contains("DRAGMET"))
					row["DRAGMET"] = _DRAGMET;
			}
			_DRAGMET = "";

			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_HBPARTNER_ID");
			_HBPartnerCode = Convert.ToInt64(tbl.Rows[0]["CODE"]);
		}

		private void RestoreHBPartnerGrp()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "HBPARTNERGRP");
			DataRow row = tbl.NewRow();
			row["IDORG"] = _DstFirmCode;
			row["NUM"] = _HBPartnerGrp.Num;
			row["NAME"] = _HBPartnerGrp.Name;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_HBPARTNERGRP_ID");
			_HBPartnerGrpCode = Convert.ToInt64(tbl.Rows[0]["CODE"]);
		}

		private void RestoreHBPartnerBnk()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "HBPARTNERBNK");
			DataRow row = tbl.NewRow();
			row["IDPARTNER"] = _HBPartnerCode;
			row["MAIN"] = _HBPartnerBnk.Main;
			row["BANK"] = _HBPartnerBnk.Bank;
			row["ACCNUM"] = _HBPartnerBnk.AccNum;
			row["ACCTYPE"] = _HBPartnerBnk.AccType;
			row["CURR"] = _HBPartnerBnk.Curr;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_HBPARTNERBNK_ID");
		}

		private void RestoreHBPartnerAdrTel()
		{
			if (BudgetConfiguration)
				return;

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;

			DataTable tbl = uobj.BuildTable(_UpSession, "HBPARTNERADRTEL");
			DataRow row = tbl.NewRow();
			row["PARTNERADR"] = _HBPartnerAdrCode;
			row["TELNUM"] = _HBPartnerAdrTel.TelNum;
			row["FAX"] = _HBPartnerAdrTel.Fax;
			row["CITYCODE"] = _HBPartnerAdrTel.CityCode;
			tbl.Rows.Add(row);
			tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_HBPARTNERADRTEL_ID");
		}

		/// <summary>
		/// Runs after all records are read. It translates source document ids in journal operations
		/// and signatures into card codes, derives each signed document's state from its journal
		/// and saves it, then uploads the signatures and operations. param must not be null when
		/// either table has rows, since progress is written to it.
		/// </summary>
		private void RestoreCardJOAndDocSign(ThRestoreParams param)
		{
			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IReps reps = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IReps)) as IReps;
			if (_TabCardJrnOp != null && _TabCardJrnOp.Rows.Count > 0)
			{
				// Signature rows are synthesised below even when the archive contained none.
				if (_TabDocSign == null)
				{
					_TabDocSign = new ZvitData.RepDS.DOCSIGNDataTable();
					_TabDocSign.Columns["CODE"].AutoIncrement = true;
					_TabDocSign.Columns["CODE"].AutoIncrementSeed = 0;
					_TabDocSign.Columns["CODE"].AutoIncrementStep = -1;
				}
				param.SecondProgressMax = _TabCardJrnOp.Rows.Count;
				param.SecondProgressCur = 0;
				OnProgress(param.ProgressMax, param.ProgressCur, param);
				// First pass: each operation with a document id is pointed at its card. A document
				// without a signature row gets one, named after the operation file plus its type's
				// extension and with state 12. Operations of documents that were not restored lose
				// their id.
				foreach (DataRow rw in _TabCardJrnOp.Rows)
				{
					if (rw["CARDCODE"] != null && rw["CARDCODE"] != DBNull.Value)
					{
						long lngDocID = Convert.ToInt64(rw["CARDCODE"].ToString());
						if (DocIDCardCodeCompatibility.ContainsKey(lngDocID))
						{
							long lngCardCode = DocIDCardCodeCompatibility[lngDocID];
							rw["CARDCODE"] = lngCardCode;
							//Вкладки подпись 
							if (_TabDocSign.Select(string.Format("CARDCODE={0}", lngDocID)).Length == 0)
							{
								// Signature rows still hold source ids at this stage, so the
								// lookup above uses lngDocID and the new row does too.
								DataRow rDocSign = _TabDocSign.NewRow();
								rDocSign["CARDCODE"] = lngDocID;
								rDocSign["FILENAME"] = rw["FILENAME"]?.ToString() + GetCardJournalFileExtension(Convert.ToInt32(rw["FILETYPE"]));
								rDocSign["SIGNTYPE"] = 0;
								DataRow[] rowsByFileName = _TabCardJrnOp.Select(string.Format("FILENAME ='{0}'", rw["FILENAME"]));
								byte[] accAginBytes = null, resendBytes = null, lastSignBytes = null;
								// Among operations on the same file, a key signature's data is
								// preferred over an accountant signature's, which is preferred
								// over a director signature's. For each kind, the last row wins.
								foreach (DataRow rowByFileName in rowsByFileName)
								{
									DocSendStt? stt = GetDocSendSttByJrnlOpRow(rowByFileName);
									if (stt.HasValue)
									{
										if (stt.Value == DocSendStt.SignByDirector && rowByFileName["DATAFILE"] != DBNull.Value)
											accAginBytes = rowByFileName["DATAFILE"] as byte[];
										else if (stt.Value == DocSendStt.SignByBuhAndDirector && rowByFileName["DATAFILE"] != DBNull.Value)
											resendBytes = rowByFileName["DATAFILE"] as byte[];
										else if (stt.Value == DocSendStt.SignByKeyBuhAndKeyDirector && rowByFileName["DATAFILE"] != DBNull.Value)
											lastSignBytes = rowByFileName["DATAFILE"] as byte[];
									}
								}

								rDocSign["STATE"] = 12;
								
								if (lastSignBytes != null)
									rDocSign["SIGNFILE"] = lastSignBytes;
								else if (resendBytes != null)
									rDocSign["SIGNFILE"] = resendBytes;
								else if (accAginBytes != null)
									rDocSign["SIGNFILE"] = accAginBytes;

								_TabDocSign.Rows.Add(rDocSign);
							}
						}
						else
						{
							rw["CARDCODE"] = DBNull.Value;
						}
						param.SecondProgressCur++;
						OnProgress(param.ProgressMax, param.ProgressCur, param);
					}
				}
			}
			// Second pass: each signature with a document id and a file name is pointed at its
			// card. It is matched to operations by file name without extension, or by card code
			// when none match, ordered by KVTNUM and then OPERDATE.
			if (_TabDocSign != null && _TabDocSign.Rows.Count > 0)
			{
				param.SecondProgressMax = _TabDocSign.Rows.Count;
				param.SecondProgressCur = 0;
				OnProgress(param.ProgressMax, param.ProgressCur, param);
				foreach (DataRow rw in _TabDocSign.Rows)
				{
					if (rw["CARDCODE"] != null && rw["CARDCODE"] != DBNull.Value && !string.IsNullOrEmpty(rw["FILENAME"].ToString()))
					{
						long lngDocID = Convert.ToInt64(rw["CARDCODE"].ToString());
						string str = rw["FILENAME"].ToString();
						if (rw["FILENAME"].ToString().LastIndexOf('.') != -1)
							str = rw["FILENAME"].ToString().Remove(rw["FILENAME"].ToString().LastIndexOf('.'));
						if (DocIDCardCodeCompatibility.ContainsKey(lngDocID))
						{
							long lngCardCode = DocIDCardCodeCompatibility[lngDocID];
							rw["CARDCODE"] = lngCardCode;
							DocSendStt? ds = null;

							DataRow modifiedRow = null;
							DataRow[] rowsByFileName = new DataRow[0];
							if (_TabCardJrnOp != null && _TabCardJrnOp.Rows.Count > 0)
							{
								rowsByFileName = _TabCardJrnOp.Select(string.Format("FILENAME ='{0}'", str), "KVTNUM,OPERDATE");
								if (rowsByFileName.Length == 0)
								{
									rowsByFileName = _TabCardJrnOp.Select(string.Format("CARDCODE={0}", lngCardCode), "KVTNUM,OPERDATE");
								}
							}

							rw["FILENAME"] = rw["FILENAME"].ToString().ToUpper();

							// A document without matching operations gets state 12 in both the
							// signature and the document.
							if (rowsByFileName.Length == 0)
							{
								rw["STATE"] = 12;
								reps.SaveDocSTT(lngCardCode, 12);
								continue;
							}
							else
							{
								foreach (DataRow rowByFileName in rowsByFileName)
								{
									if (rowByFileName["CARDCODE"] == DBNull.Value)
									{
										rowByFileName["CARDCODE"] = lngCardCode;
									}
									// Matched operations take the signature's upper-cased file
									// name, extension included. Their OPERTYPE is rewritten to the
									// derived status.
									rowByFileName["FILENAME"] = rw["FILENAME"].ToString();

									DocSendStt? stt = GetDocSendSttByJrnlOpRow(rowByFileName);
									if (stt.HasValue)
									{
										rowByFileName["OPERTYPE"] = (int)stt.Value;
										// A government receipt status replaces the chosen status
										// only when it is greater, while any other status replaces
										// it unconditionally. So a later non-receipt row in the
										// ordering overrides a higher receipt.
										if (stt.Value == DocSendStt.GOVMsg ||
										stt.Value == DocSendStt.GOVFirstKvt ||
										stt.Value == DocSendStt.GOVSecondKvt ||
										stt.Value == DocSendStt.GOVThirdKvt)
										{
											if (ds.HasValue && !(ds < stt))
												continue;
											ds = stt;
											modifiedRow = rowByFileName;
										}
										else
										{
											ds = stt;
											modifiedRow = rowByFileName;
										}
									}
								}
								if (ds.HasValue)
								{
									// For example, a chosen 8 or 35 with receipt status 0 becomes
									// 9, and 6, 7, 8 or 35 with receipt status 1 becomes 10; a 9
									// is not checked again. The signature keeps the unadjusted
									// value, while the document gets the adjusted one.
									int newValue = (int)ds.Value;
									short kvtStatus = modifiedRow["STATUS"] == DBNull.Value ? (short)0 : Convert.ToInt16(modifiedRow["STATUS"].ToString());
									rw["STATE"] = newValue;
									if (newValue == 8 || newValue == 35)
									{
										if (kvtStatus == 0) newValue = 9;
									}
									if (newValue == 6 || newValue == 7 || newValue == 8 || newValue == 35)
									{
										if (kvtStatus == 1) newValue = 10;
									}
									// A 9 or 10 adds a journal operation that copies the chosen
									// one, with that value as its type.
									if (newValue == 9 || newValue == 10)
									{
										DataRow rw1 = _TabCardJrnOp.NewRow();
										rw1["FILENAME"] = modifiedRow["FILENAME"];
										rw1["FILETYPE"] = 0;
										rw1["OPERTYPE"] = newValue;
										rw1["OPERDATE"] = modifiedRow["OPERDATE"];
										rw1["USERNAME"] = modifiedRow["USERNAME"];
										rw1["KVTNUM"] = modifiedRow["KVTNUM"];
										rw1["STATUS"] = modifiedRow["STATUS"];
										rw1["CARDCODE"] = modifiedRow["CARDCODE"];
										rw1["RCVTYPE"] = 1;
										_TabCardJrnOp.Rows.Add(rw1);
									}

									reps.SaveDocSTT(lngCardCode, newValue);
								}
							}
						}
						else
						{
							rw["CARDCODE"] = DBNull.Value;
						}
						param.SecondProgressCur++;
						OnProgress(param.ProgressMax, param.ProgressCur, param);
					}
				}
				// All operation rows get file type 0 before upload, but only when signatures
				// exist.
				if ((_TabCardJrnOp != null) && (_TabCardJrnOp.Rows.Count != 0))
					foreach (DataRow row in _TabCardJrnOp.Rows)
						row["FILETYPE"] = 0;

				// Uploaded tables are cleared, disposed and nulled, so a later Dispose has nothing
				// left to release.
				_TabDocSign = uobj.UploadTable(_UpSession, ref _TabDocSign, "CODE", "GEN_DOCSIGN_ID");
				_TabDocSign.Clear();
				_TabDocSign.Dispose();
				_TabDocSign = null;
			}
			if (_TabCardJrnOp != null && _TabCardJrnOp.Rows.Count != 0)
			{
				_TabCardJrnOp = uobj.UploadTable(_UpSession, ref _TabCardJrnOp, "CODE", "GEN_CARDJOURNALOPER_ID");
				_TabCardJrnOp.Clear();
				_TabCardJrnOp.Dispose();
				_TabCardJrnOp = null;
			}
		}

		/// <summary>
		/// Derives a send status from an operation row. Type 1 uses keywords in NOTES, checked
		/// director, then accountant, then key, with the first match kept. Type 2 is file exchange.
		/// Type 3 uses KVTNUM 1, 2, 3 or above, or NOTES keywords when KVTNUM is 0 or missing.
		/// Types 4 and 5 are fixed, and anything else gives null. E.g. type 3 with KVTNUM 5 gives
		/// the third receipt.
		/// </summary>
		private DocSendStt? GetDocSendSttByJrnlOpRow(DataRow jrnlOpRow)
		{
			if (jrnlOpRow["OPERTYPE"] == DBNull.Value)
				return null;

			short operType = Convert.ToInt16(jrnlOpRow["OPERTYPE"]);

			switch (operType)
			{
				case 1: // "Подписано ... "
					string strType = jrnlOpRow["NOTES"].ToString();
					if (string.IsNullOrEmpty(strType))
						return null;
					if (strType.IndexOf("директор", StringComparison.InvariantCultureIgnoreCase) != -1)
						return DocSendStt.SignByDirector;
					else if (strType.IndexOf("бухгалтер", StringComparison.InvariantCultureIgnoreCase) != -1)
						return DocSendStt.SignByBuhAndDirector;
					else if (strType.IndexOf("ключем", StringComparison.InvariantCultureIgnoreCase) != -1)
						return DocSendStt.SignByKeyBuhAndKeyDirector;
					break;
				case 2:// "Файловый обмен ..."
					return DocSendStt.FileExchangeTrans;
				case 3:

					// A missing or zero receipt number falls back to the receipt keywords in
					// NOTES.
					if (jrnlOpRow["KVTNUM"] == DBNull.Value || ((Convert.ToInt16(jrnlOpRow["KVTNUM"]) == 0)))
					{
						strType = jrnlOpRow["NOTES"].ToString();
						if (string.IsNullOrEmpty(strType))
							return null;
						if (strType.IndexOf("квитанція №1", StringComparison.InvariantCultureIgnoreCase) != -1)
							return DocSendStt.GOVFirstKvt;// "Квитанція № 1"
						else if (strType.IndexOf("квитанція №2", StringComparison.InvariantCultureIgnoreCase) != -1)
							return DocSendStt.GOVSecondKvt;// "Квитанція № 2"
						else if (strType.IndexOf("квитанція №3", StringComparison.InvariantCultureIgnoreCase) != -1)
							return DocSendStt.GOVThirdKvt;//"Квитанція № 3";
						else if (strType.IndexOf("повідомлення", StringComparison.InvariantCultureIgnoreCase) != -1)
							return DocSendStt.GOVMsg;
					}
					else
					{
						short num = Convert.ToInt16(jrnlOpRow["KVTNUM"]);
						switch (num)
						{
							case 1:
								return DocSendStt.GOVMsg;
							case 2:
								return DocSendStt.GOVFirstKvt;
							case 3:
								return DocSendStt.GOVSecondKvt;
							default:
								if (num > 3)
									return DocSendStt.GOVThirdKvt;
								break;
						}
					}
					break;
				case 4:
					return DocSendStt.GOVAnswer; // "Відповідь ДПС України."
				case 5://"Документ імпортирован из ZVB 16"
					return DocSendStt.IMPORTEDFROMZVB;
			}
			return null;
		}
		/// <summary>
		/// Writes known archived tables: mail server settings through IZMail, and an export counter
		/// or HBVO row through the session. Other names are ignored. Each blob decodes to at most
		/// one row, and a blob without a row writes nothing.
		/// </summary>
		private void RestoreTable(string _ArcTableName, byte[] _ArcTableData)
		{
			if (BudgetConfiguration)
				return;

			if (_ArcTableName == "MailServers")
			{
				DataTable tbl = new DataTable();
				tbl.Columns.Add(new DataColumn("SMTP_Server", typeof(string)));
				tbl.Columns.Add(new DataColumn("SMTP_Port", typeof(int)));
				tbl.Columns.Add(new DataColumn("SMTP_Login", typeof(string)));
				tbl.Columns.Add(new DataColumn("SMTP_Pass", typeof(string)));
				tbl.Columns.Add(new DataColumn("SMTP_Auth", typeof(int)));
				tbl.Columns.Add(new DataColumn("SMTP_SSL", typeof(int)));
				tbl.Columns.Add(new DataColumn("POP3_Server", typeof(string)));
				tbl.Columns.Add(new DataColumn("POP3_Port", typeof(int)));
				tbl.Columns.Add(new DataColumn("POP3_Login", typeof(string)));
				tbl.Columns.Add(new DataColumn("POP3_Pass", typeof(string)));
				tbl.Columns.Add(new DataColumn("POP3_Auth", typeof(int)));
				tbl.Columns.Add(new DataColumn("POP3_SSL", typeof(string)));
				tbl.Columns.Add(new DataColumn("Default", typeof(string)));
				tbl.Columns.Add(new DataColumn("EMail", typeof(string)));

				FillFieldsFromBlob(tbl, _ArcTableData);

				DataRow r = tbl.Rows.Count == 0 ? null : tbl.Rows[0];
				if (r == null)
				{
					tbl.Dispose();
					return;
				}
				ZvitInterface.IZMail zmail = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IZMail)) as ZvitInterface.IZMail;

				ZvitData.MailAddrBookDS.MAILSERVERSDataTable dt = new ZvitData.MailAddrBookDS.MAILSERVERSDataTable();
				ZvitData.MailAddrBookDS.MAILSERVERSRow row = dt.NewMAILSERVERSRow();
				row.CODE = 0;
				row.IDORG = _DstFirmCode;
				row["SMTP_SERVER"] = r["SMTP_Server"];
				row["SMTP_PORT"] = r["SMTP_Port"];
				row["SMTP_LOGIN"] = r["SMTP_Login"];
				row["SMTP_PASS"] = r["SMTP_Pass"];
				row["SMTP_AUTH"] = r["SMTP_Auth"];
				row["SMTP_SSL"] = r["SMTP_SSL"];

				row["POP3_SERVER"] = r["POP3_Server"];
				row["POP3_PORT"] = r["POP3_Port"];
				row["POP3_LOGIN"] = r["POP3_Login"];
				row["POP3_PASS"] = r["POP3_Pass"];
				row["POP3_AUTH"] = r["SMTP_Auth"];
				row["POP3_SSL"] = r["POP3_SSL"];

				row["EMAIL"] = r["EMail"];

				dt.AddMAILSERVERSRow(row);
				zmail.SaveMailSettings(dt);
				dt.Dispose();

				tbl.Dispose();
				return;
			}

			if (_ArcTableName == "EXPDOCCOUNTER")
			{
				DataTable tbl = new DataTable("EXPDOCCOUNTER");
				tbl.Columns.Add(new DataColumn("CODE", typeof(long)));
				tbl.Columns.Add(new DataColumn("FORM", typeof(int)));
				tbl.Columns.Add(new DataColumn("PERDATE", typeof(DateTime)));
				tbl.Columns.Add(new DataColumn("PERTYPE", typeof(short)));
				tbl.Columns.Add(new DataColumn("IDORG", typeof(int)));
				tbl.Columns.Add(new DataColumn("CDOCTYPE", typeof(int)));
				tbl.Columns.Add(new DataColumn("CDOCCNT", typeof(short)));

				FillFieldsFromBlob(tbl, _ArcTableData);

				DataRow r = tbl.Rows.Count == 0 ? null : tbl.Rows[0];
				if (r == null)
				{
					tbl.Dispose();
					return;
				}

				// The archived organisation and key are replaced before upload; IDORG becomes the
				// target organisation.
				r["IDORG"] = _DstFirmCode;
				r["CODE"] = -1;

				ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
				tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_EXPDOCCOUNTER_ID");
				tbl.Dispose();
				return;
			}

			if (_ArcTableName == "HBVO")
			{
				DataTable tbl = new DataTable("HBVO");
				tbl.Columns.Add(new DataColumn("CODE", typeof(long)));
				tbl.Columns.Add(new DataColumn("IDORG", typeof(long)));
				tbl.Columns.Add(new DataColumn("NUM", typeof(string)));
				tbl.Columns.Add(new DataColumn("LASTNAME", typeof(string)));
				tbl.Columns.Add(new DataColumn("FIRSTNAME", typeof(string)));
				tbl.Columns.Add(new DataColumn("MIDDLENAME", typeof(string)));
				tbl.Columns.Add(new DataColumn("POSTNAME", typeof(string)));
				tbl.Columns.Add(new DataColumn("TELNUM", typeof(string)));
				tbl.Columns.Add(new DataColumn("EMAIL", typeof(string)));
				tbl.Columns.Add(new DataColumn("NAME", typeof(string)));

				FillFieldsFromBlob(tbl, _ArcTableData);

				DataRow r = tbl.Rows.Count == 0 ? null : tbl.Rows[0];
				if (r == null)
				{
					tbl.Dispose();
					return;
				}
				r["IDORG"] = _DstFirmCode;
				r["CODE"] = -1;

				ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
				tbl = uobj.UploadTable(_UpSession, ref tbl, "CODE", "GEN_HBVO_ID");
				tbl.Dispose();
			}
		}

		/// <summary>
		/// Decodes the extra organisation fields, writes them onto the target ORG row by CODE, then
		/// copies the e-mail and web address onto the organisation's restored addresses.
		/// </summary>
		private void RestoreOrgDop(byte[] data)
		{
			if (BudgetConfiguration)
				return;

			var src = new DataTable();
			var org = new DataTable("ORG");

			// Column order is the mapping. After the e-mail and web columns are removed, source
			// column n fills ORG column n+1, e.g. sOrgF_KolP goes to ENTQTY and sOrgF_TOrNm to
			// ISSUES. Adding or reordering a column in either table shifts every later field.
			src.Columns.Add(new DataColumn("sOrgF_KolP", typeof(int)));
			src.Columns.Add(new DataColumn("sOrgF_SPATO", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_Water", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_NumSB", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_NumSF", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_NumSS", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_Email", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_WWW", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_TOrNm", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_NRegStrh", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_KvedCd", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_GovPart", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_KVK", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_PFUCD", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_CatPlat", typeof(int)));
			src.Columns.Add(new DataColumn("sOrgF_PFUDEPT", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_PFUOTV", typeof(int)));
			src.Columns.Add(new DataColumn("sOrgF_DRAGMET", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_DRAGMETDATE", typeof(DateTime)));
			src.Columns.Add(new DataColumn("sOrgF_STATCD", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_DCZNUM", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_OSONUM", typeof(long)));
			src.Columns.Add(new DataColumn("sOrgF_GovRegNum", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_PFUPilg", typeof(short)));
			src.Columns.Add(new DataColumn("sOrgF_FSSNUM", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_BROSPNUM", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_PROF_RISK", typeof(string)));
			src.Columns.Add(new DataColumn("sOrgF_ORG_TYPE_PFU", typeof(int)));

			org.Columns.Add(new DataColumn("CODE", typeof(int)));
			org.Columns.Add(new DataColumn("ENTQTY", typeof(int)));
			org.Columns.Add(new DataColumn("KOATYY", typeof(string)));
			org.Columns.Add(new DataColumn("WATER", typeof(string)));
			org.Columns.Add(new DataColumn("UNEMPNUM", typeof(string)));
			org.Columns.Add(new DataColumn("INSURFNDNUM", typeof(string)));
			org.Columns.Add(new DataColumn("INSURNUM", typeof(string)));
			org.Columns.Add(new DataColumn("ISSUES", typeof(string)));
			org.Columns.Add(new DataColumn("INSURFNDACCNUM", typeof(string)));
			org.Columns.Add(new DataColumn("KVED", typeof(string)));
			org.Columns.Add(new DataColumn("GOVPART", typeof(string)));
			org.Columns.Add(new DataColumn("KVK", typeof(string)));
			org.Columns.Add(new DataColumn("PFUNUM", typeof(string)));
			org.Columns.Add(new DataColumn("CATPLATNUM", typeof(int)));
			org.Columns.Add(new DataColumn("PFUDEPT", typeof(string)));
			org.Columns.Add(new DataColumn("PFURESP", typeof(int)));
			org.Columns.Add(new DataColumn("DRAGMET", typeof(string)));
			org.Columns.Add(new DataColumn("DRAGMETDATE", typeof(DateTime)));
			org.Columns.Add(new DataColumn("TCDNUM", typeof(string)));
			org.Columns.Add(new DataColumn("DCZNUM", typeof(string)));
			org.Columns.Add(new DataColumn("OSONUM", typeof(long)));
			org.Columns.Add(new DataColumn("GOVREGNUM", typeof(string)));
			org.Columns.Add(new DataColumn("PFUPILG", typeof(short)));
			org.Columns.Add(new DataColumn("FSSNUM", typeof(string)));
			org.Columns.Add(new DataColumn("BROSPNUM", typeof(string)));
			org.Columns.Add(new DataColumn("PROF_RISK", typeof(string)));
			org.Columns.Add(new DataColumn("ORG_TYPE_PFU", typeof(int)));

			ZvitInterface.IUpgFromPrev uobj = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IUpgFromPrev)) as ZvitInterface.IUpgFromPrev;
			IRefBook refBook = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IRefBook)) as IRefBook;

			FillFieldsFromBlob(src, data);

			// пользуемся тем, что в файле только ОДНА запись!
			string email, www;
			// The file holds a single row, so only the first row's e-mail and web address are
			// kept.
			if (src.Rows.Count > 0)
			{
				object val = src.Rows[0]["sOrgF_Email"];
				email = (val == DBNull.Value) ? string.Empty : val.ToString();
				val = src.Rows[0]["sOrgF_WWW"];
				www = (val == DBNull.Value) ? string.Empty : val.ToString();
			}
			else
			{
				email = string.Empty;
				www = string.Empty;
			}

			// Меняем имена полей так, чтобы соотвествовали бд
			// $"В начале следует удалить лишние поля. Цикл по полям".
			src.Columns.Remove("sOrgF_Email");
			src.Columns.Remove("sOrgF_WWW");

			foreach (DataRow r in src.Rows)
			{
				DataRow row = org.NewRow();
				// The first ORG column, CODE, receives the target organisation so that UpdateTable
				// finds its row.
				row[0] = _DstFirmCode;
				foreach (DataColumn dc in src.Columns)
				{
					row[dc.Ordinal + 1] = r[dc.Ordinal];
				}

				// KVED arrives as a number and is turned into a code; ISSUES arrives as a name and
				// is turned into a NUM.
				if (!row.IsNull("KVED"))
					row["KVED"] = GetSprCodeByNum(refBook, "HBKved", row["KVED"].ToString(), "KVED");
				if (!row.IsNull("ISSUES"))
					row["ISSUES"] = GetSprNumByName(refBook, "HBISSUES", row["ISSUES"].ToString(), "ISSUES");
				if (row["PFURESP"] == DBNull.Value) row["PFURESP"] = 0;
				org.Rows.Add(row);
			}
			uobj.UpdateTable(_UpSession, org, "CODE");

			// The e-mail and web address go to the juridical addresses if any exist. Otherwise
			// they go only to the first address restored.
			if ((org.Rows.Count > 0) && (_OrgAdrWWW != null) && (_OrgAdrWWW.Rows.Count != 0))
			{
				DataRow[] rJur = _OrgAdrWWW.Select("JUR <> 0 ");
				if (rJur.Length != 0)
				{
					List<int> codes = new List<int>();
					foreach (DataRow rw in rJur)
						codes.Add(Convert.ToInt32(rw["CODE"]));
					// Each scan removes one non-juridical row and restarts, until only juridical
					// rows remain.
					while (_OrgAdrWWW.Rows.Count != rJur.Length)
						foreach (DataRow rw in _OrgAdrWWW.Rows)
						{
							if (codes.IndexOf(Convert.ToInt32(rw["CODE"])) < 0)
							{
								_OrgAdrWWW.Rows.Remove(rw);
								break;
							}
						}
				}
				else
				{
					while (_OrgAdrWWW.Rows.Count > 1)
					{
						_OrgAdrWWW.Rows.RemoveAt(_OrgAdrWWW.Rows.Count - 1);
					}//На всякий случай
				}
				if (_OrgAdrWWW.Rows.Count != 0)
				{
					foreach (DataRow rw in _OrgAdrWWW.Rows)
					{
						rw["EMAIL"] = email;
						rw["WWW"] = www;
					}
					uobj.UpdateTable(_UpSession, _OrgAdrWWW, "CODE");
				}
			}
		}

		/// <summary>
		/// Decodes a key/value blob into one new row of Tbl. Each entry is a NUL-terminated 866
		/// key, a one-byte length and that many value bytes, and a NUL where a key would start ends
		/// the data. A leading '^' marks LZMA-packed data. Values go only into existing columns,
		/// excluding FIRM_EDRPOU, and a value that fails conversion is dropped. An empty blob or a
		/// failed unpack adds no row.
		/// </summary>
		private void FillFieldsFromBlob(DataTable Tbl, byte[] Blob)
		{
			bool isZip = false;
			if (Blob.Length == 0)
				return;

			if (Blob[0] == Encoding.ASCII.GetBytes("^")[0])
				isZip = true;

			byte[] buffer = null;
			if (isZip)
			{
				if (!ZipPacker.UnpackXmlLZMA(Blob, ref buffer))
					return;
			}
			else
			{
				buffer = new byte[Blob.Length];
				Blob.CopyTo(buffer, 0);
			}
			BinaryReader stream = new BinaryReader(new MemoryStream(buffer), Encoding.GetEncoding(866));

			DataRow crRow = Tbl.NewRow();
			while ((stream.BaseStream.Position < stream.BaseStream.Length) && (stream.PeekChar() != 0))
			{
				StringBuilder key = new StringBuilder();
				while (stream.BaseStream.Position < stream.BaseStream.Length)
				{
					if (stream.PeekChar() == 0)
					{
						stream.ReadByte();
						break;
					}
					key.Append(stream.ReadChar());
				}
				// A zero length means no value bytes follow, so the field stays null.
				byte byteLength = stream.ReadByte();
				if (byteLength != 0)
				{
					string value = Encoding.GetEncoding(866).GetString(stream.ReadBytes(byteLength));

					if (Tbl.Columns.Contains(key.ToString()) && key.ToString() != "FIRM_EDRPOU")
					{
						DataColumn dc = Tbl.Columns[key.ToString()];
						try
						{
							// Date columns take a stored day count; a count of 0 or less leaves
							// the field null.
							if (dc.DataType == typeof(DateTime))
							{
								int days = Convert.ToInt32(value);
								if (days > 0)
									crRow[dc.ColumnName] = DateTime.FromOADate(days - STAYDATE_DIFF);
							}
							else if (dc.DataType == typeof(string))
							{
								crRow[dc.ColumnName] = UkrTransform.Transform(value);
							}
							else
							{
								// Other columns: true and false become 1 and 0, a comma becomes
								// the decimal point, and text with a point is stored as a double,
								// otherwise as Int64. E.g. "12,5" gives 12.5 and "15" gives 15.
								if (value != string.Empty)
								{
									//гады уже в bool перешли
									if (value == "true")
										value = "1";
									else if (value == "false")
										value = "0";
									else if (value.IndexOf(',') >= 0)
										value = value.Replace(',', System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0]);
									if (value.IndexOf(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0]) >= 0)
										crRow[dc.ColumnName] = Convert.ToDouble(value);
									else
										crRow[dc.ColumnName] = Convert.ToInt64(value);
								}
							}
						}
						catch { }
					}
				}
			}
			// The row is added even when no entry matched a column.
			Tbl.Rows.Add(crRow);
		}


		/// <summary>
		/// Writes a user event with the restore message and, when a firm was read, its EDRPOU,
		/// department and name in padded columns.
		/// </summary>
		private void LogEvent(ZvitInterface.LogEnum logEnum)
		{
			
			StringBuilder s = new StringBuilder();
			if (logEnum == ZvitInterface.LogEnum.Restore)
				s.Append(Resource.LogEnumMessRst);
			s.AppendLine(_Firm == null ? string.Empty : string.Format("[{0,-10} {1,-4}\t{2}]", _Firm.EDRPOU, _Firm.DEPT, _Firm.Nm));
			Globals.CurrentUserEvent(logEnum, s.ToString());
		}
	}
}
