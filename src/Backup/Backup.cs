/*
 * Backs up and restores the application database through the IBackup service resolved from the DMF
 * environment provider. To create a backup, CreateInThread checks free disk space, marks the
 * chosen organizations and starts a worker thread. On that thread Prepare prunes old archives and
 * Create copies a server-built temporary stream into the target file. Meanwhile the UI thread
 * polls progress and handles cancellation. Restore reads the archive header with GetBakInfo,
 * builds empty tables from the "schema" entry, clears existing rows per firm and lets
 * UploadTablesData decode, re-key and upload records one by one or in batches. RestoreAll instead
 * clears every table of the configured tree and hands each table's zip entry to the service whole;
 * both paths pause a running planner and resume it in a finally block.
 */
using System;
using System.Text;
using System.IO;
using DMF.Config;
using System.Data;
using ZvitInterface;
using ZvitInterface.Backup;
using ZvitClientInterface.Client;
using System.Collections.Generic;
using ZipWrapper;
using System.Threading;
using DevExpress.XtraEditors;
using ZvitInterface.Utl;
using ZvitShared;
using ZvitShared.Client;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.Xml;
using ZvitData;
using TreeNode = ZvitInterface.Backup.TreeNode;

namespace ZvitClientInterface.Backup
{
  /// <summary>
  /// The fields below are shared by every operation run on one instance: InfoHdr is written by
  /// Restore and RestoreAll and read by LoadValues and UploadTablesData, and the progress counters
  /// are written by UploadTablesData and the progress helpers.
  /// </summary>
  public class Backup
  {
    /// <summary>
    /// Archive header filled by GetBakInfo at the start of Restore or RestoreAll. Its Version is
    /// briefly set to 1 for the CanRestore check and then put back, and LoadValues later reads it
    /// to pick the old Double encoding.
    /// </summary>
    private Header InfoHdr;

    /// <summary>
    /// Accumulates the ORG rows returned by the service during UploadTablesData, through
    /// DataTable.Merge; Restore also hands it to FillRDINPROC.
    /// </summary>
    public DataTable OrgTable { get { return _OrgTable; } }
    /// <summary>
    /// Overwritten on every uploaded ORG record, so it holds the EDRPOU of the most recent one,
    /// followed by ":" and DEPT when DEPT is not empty.
    /// </summary>
    public string RestoredFirmEdrpou { get { return _FirstRestoredEdrpou; } }
    /// <summary>
    /// Null until a header has been read by Restore or RestoreAll.
    /// </summary>
    public Version BackupVersion { get { return InfoHdr?.BackupVersion; } }

    /// <summary>
    /// Chunk size of 1 MB, used for copying streams and as the step when a large record is spooled
    /// to a temporary file.
    /// </summary>
    private const int MAX_BUFF = 1024 * 1024;
    /// <summary>
    /// Records larger than 50 MB are spooled to a temporary file instead of memory and never enter
    /// the batching path of UploadTablesData.
    /// </summary>
    private const int MAX_BLOB_SIZE = 50 * 1024 * 1024;
    private const int ZRP_TABLE_COUNT = 84;
    /// <summary>
    /// When the bytes read since the last flush exceed this limit, UploadTablesData sends the
    /// pending batch even if the table has not changed.
    /// </summary>
    private const int MAX_READ_BYTES_PORTION = 1000000;
    /// <summary>
    /// The data phase of Restore reports at most 100 units and the two NextProgress calls add two
    /// more, which gives a scale of 102. In modes other than ENTdesk the scale starts at 204, and
    /// Restore lowers it to 102 when the archive has no "tree_zrp" entry.
    /// </summary>
    private const int RESTORE_ITERATION = 102;
    private const LogLevel TRACEMSGLEVEL = LogLevel.Trace;
    /// <summary>
    /// PrgsMax/PrgsCur drive the main progress bar and SecPrgsMax/SecPrgsCur the secondary one; all
    /// four are passed to the OnProgressHandler callback.
    /// </summary>
    private int PrgsMax;
    private int PrgsCur;
    private int SecPrgsMax;
    private int SecPrgsCur;
    /// <summary>
    /// Set from the progress window's cancel button on the UI thread and read by the polling loop
    /// in CreateInThread; the loop clears it only when the user declines the confirmation.
    /// </summary>
    private bool _UserCanceledCreateBackup;
    private DataTable _OrgTable;
    private string _FirstRestoredEdrpou;

    /// <summary>
    /// Records of these tables are uploaded one at a time unless the archive's major version is
    /// above 10 and the tree marks the table as Portion; every other table is batched.
    /// </summary>
    private List<string> notPortionTables = new List<string> {"CLASSIF", "ORG", "CARD", "CARDJOURNALOPER", 
      "REPCODE", "GOVQRY", "CERTIF", "HBSIGNSMATRIX", "HBORGSIGNSMATRIX", "FJ1201501_TAB1", "FJ1201501_TAB2" };

    public Backup()
    {
      // Both scales start at one iteration block in ENTdesk mode and at two blocks otherwise.
      PrgsMax = Globals.InteropMode == PrgInteropMode.ENTdesk ? RESTORE_ITERATION : RESTORE_ITERATION * 2;
      SecPrgsMax = Globals.InteropMode == PrgInteropMode.ENTdesk ? RESTORE_ITERATION : RESTORE_ITERATION * 2;
      _OrgTable = new DataTable();
    }

    /// <summary>
    /// Remembers whether the planner was running when an operation started, so that the outer
    /// finally resumes it only in that case.
    /// </summary>
    bool _isRunPlanner;
    /// <summary>
    /// Resolved from the provider on every access, so each call may get a fresh reference.
    /// </summary>
    ZvitInterface.planner.IPlanner iPlanner
    {
      get { return (DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.planner.IPlanner)) as ZvitInterface.planner.IPlanner); }
    }

    /// <summary>
    /// Asks the service to build the backup into a server-side temporary stream and copies that
    /// stream into fileName in 1 MB chunks. The caller's progress cancel ID is checked once after
    /// the build and before every chunk. The temporary stream is deleted and the planner resumed on
    /// every exit. When usePath is true, the directory of fileName is passed to the service;
    /// otherwise null is passed.
    /// </summary>
    public void Create(ref string fileName, BakFirms firms, ZvitInterface.IProgressParam prmsProgress, bool usePath = false)
    {
      try
      {
        // A running planner is told to stop before the backup and is restarted in the outer
        // finally.
        if (iPlanner.IsRun)
        {
          _isRunPlanner = true;
          iPlanner.SendOper(false, Globals.UserLogin, true);
        }
        else
        {
          _isRunPlanner = false;
        }

        IBackup backupIntf = (IBackup)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBackup));
        ICancelThread cancelThread = (ICancelThread)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ICancelThread));

        Guid tmpStreamID = Guid.Empty;
        // Opening the target with FileMode.Create before the server call makes a bad path fail
        // before any server work, and truncates an existing file of the same name.
        FileStream destinationStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        try
        {
          tmpStreamID = backupIntf.CreateBackupOnServer(Globals.UserID, firms, prmsProgress, (usePath) ? Path.GetDirectoryName(fileName) : null);
          // Returning here still runs both finally blocks. The file is left empty, and
          // CreateInThread deletes it because the cancel flag makes the result a failure.
          if (cancelThread.IsDoCancel(prmsProgress.CancelThredID)) return;
          // The server stream is rewound before reading, because it was just written.
          backupIntf.SeekToBegin(tmpStreamID);
          byte[] bs = new byte[MAX_BUFF];
          try
          {
            int readCount;
            // ReadTempFileStream fills bs and returns the byte count; a count of 0 ends the copy.
            while ((readCount = backupIntf.ReadTempFileStream(tmpStreamID, ref bs, bs.Length)) > 0)
            {
              if (cancelThread.IsDoCancel(prmsProgress.CancelThredID)) return;
              destinationStream.Write(bs, 0, readCount);
            }
          }
          catch (Exception ex) { throw new BackupWriteException(ex); }
        }
        catch (BackupWriteException) { throw; }
        catch (Exception ex)
        {
          // For other failures the innermost exception is thrown in place of the wrapper, unless
          // its message is empty.
          Exception inner = ex.GetBaseException();
          if (!string.IsNullOrEmpty(inner.Message)) ex = inner;
          throw ex;
        }
        finally
        {
          destinationStream.Close(); destinationStream.Dispose();
          // Runs even when CreateBackupOnServer threw, in which case tmpStreamID is still
          // Guid.Empty.
          backupIntf.DeleteTempFile(tmpStreamID);
        }
      }
      finally
      {
        if (_isRunPlanner)
        {
          iPlanner.SendOper(true, Globals.UserLogin, true);
        }
      }
    }

    /// <summary>
    /// Only raises the flag; the polling loop in CreateInThread carries out the two-step cancel.
    /// </summary>
    private void CancelButtonClick(object sender, EventArgs e)
    {
      _UserCanceledCreateBackup = true;
    }

    /// <summary>
    /// Перевірка вільного місця на діску, підготовка бекапу
    /// </summary>
    /// <param name="firms"></param>
    /// <param name="fileName"></param>
    /// <param name="prepare"></param>
    public void CreateInThread(BakFirms firms, ref string fileName, bool prepare, bool forOnLine)
    {
      // arch only labels the log entry below.
      string arch = firms != null && firms.FullBackup ? "ZBF" : "ZBK";
      
      // Якщо ім'я файлу бекапа не задано - формування стандартного імені файла:
      if (string.IsNullOrEmpty(fileName))
      {
        BackupConfig backupConfig = new BackupConfig();
        DateTime curDate = DateTime.Now;
        string timeStr = $"{curDate.Year:D4}-{curDate.Month:D2}-{curDate.Day:D2}-{curDate.Hour:D2}-{curDate.Minute:D2}";
        string version = Globals.PrgVersion.Trim();
        fileName = Path.Combine(backupConfig.BackupDir, $"{timeStr}_{version}");

        // The EDRPOU, and DEPT when present, are appended only when the single firm being backed
        // up is the current firm. This gives "<stamp>_<version>_<EDRPOU>_<DEPT>.ZBK", and ".ZBF"
        // for a full backup.
        if (firms.Count == 1 && firms[0].ORGCODE == Globals.CurrentFirm)
          fileName += $"_{firms[0].EDRPOU}" +
            (string.IsNullOrEmpty(firms[0].Dept) ? "" : $"_{firms[0].Dept}");

        if (firms.FullBackup)
          fileName += ".ZBF";
        else
          fileName += ".ZBK";
      }

      // Список ЄДРПОУ, для яких формується бекап:
      string restoringFrimsEdrpou = firms?.Count > 0
          ? string.Join(", ", firms.Where(f => f != null && !string.IsNullOrWhiteSpace(f.EDRPOU)).Select(f => f.EDRPOU.Trim()).Distinct())
          : string.Empty;

      // The placeholder keeps the log line readable when no firm has an EDRPOU.
      if (string.IsNullOrEmpty(restoringFrimsEdrpou))
        restoringFrimsEdrpou = "(порожньо)";

      DMF.Config.Logger.LogTrace("Backup", "Спроба створення резервної копії формату {0}. Файл: {1}. Список ЄДРПОУ: {2}.",
        arch, fileName, restoringFrimsEdrpou);

      // Чи використовувати каталог резервних копій для тимчасових файлів:
      bool usePath = false;

      // Перевірка вільного місця на диску:
      string fileDir = Path.GetDirectoryName(fileName);

      // The first check uses the default temporary directory (usePath false). If it fails and the
      // backup directory is not exactly "C:\", the check is repeated with the backup directory
      // itself used for temporary files.
      if (!CheckFreeSpace(fileDir, firms.FullBackup, usePath))
      {
        // The comparison is against the whole directory string, so only a backup directory that is
        // the root of drive C stops here at once.
        if (fileDir.Equals("C:\\", StringComparison.OrdinalIgnoreCase))
        {
          // На диску С має бути в резерві 500 Mb для коректної роботи операційної системи.
          // Тому при першому ж попередженні просто виходимо.
          MsgBox.Show(Properties.Resource.FreeSpaceWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }
        else
        {
          // This flag travels through ThParams to Prepare and Create, which then pass the backup
          // directory to the service for its temporary files.
          usePath = true;

          DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, "Для тимчасових файлів буде використовуватись каталог \"{0}\".", fileDir);

          if (!CheckFreeSpace(fileDir, firms.FullBackup, usePath))
          {
            MsgBox.Show(Properties.Resource.FreeSpaceWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
          }
        }
      }

      // Opens a cancellable progress window with a maximum of 100 and wires its cancel button to
      // CancelButtonClick.
      object waitCerrent = Client.Globals.MainWindow.ShowProgressCanceled(forOnLine ? "Перехід в MEDOC-Online..." : "Зачекайте, триває створення резервної копії...", 100, CancelButtonClick);

      IProgress intf = (IProgress)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IProgress));
      IProgressParam myProgress = intf.GetProgressParam();
      // The ID is kept apart because th_params.Progress is replaced on each poll, and the finally
      // block must delete this exact progress entry.
      Guid myProgressID = myProgress.Id;
      bool butRes = false;
      string butResText = string.Empty;

      #region Помічання організацій

      // Organizations are marked before the worker starts and released in the finally block,
      // whatever the outcome.
      List<Guid> blockedOrg = BlockOrg(firms);

      #endregion

      ThParams th_params = new ThParams();
      ICancelThread cancelThread = (ICancelThread)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ICancelThread));
      // The cancel ID is stored in the progress parameters; Create polls it with IsDoCancel
      // between chunks.
      Guid thredID = cancelThread.InitNew();

      try
      {
        th_params.FileName = fileName;
        th_params.Firms = firms;
        th_params.Progress = myProgress;
        th_params.Prepare = prepare;
        th_params.UsePath = usePath;
        if (th_params.Progress != null) th_params.Progress.State = ProgressState.Sql;
        th_params.Progress.CancelThredID = thredID;
        // The worker runs CreateThProc while this UI thread stays in the polling loop below.
        Thread t = new Thread(CreateThProc);
        t.Start(th_params);
        // Every 200 ms until the worker ends: fetch the current progress from the service, handle
        // a pending cancel, pump window messages and update the bar.
        while (!t.Join(200))
        {
          if (th_params.Progress != null) th_params.Progress = intf.GetProgressParam(th_params.Progress.Id);
          // Cancel takes two ticks. On the first tick after the click, a running (Sql) state is
          // switched to Canceled and pushed to the service. On a later tick, while Canceled is set
          // but not yet signalled, the user is asked to confirm.
          if (_UserCanceledCreateBackup && th_params.Progress.State == ProgressState.Sql)
          {
            th_params.Progress.State = ProgressState.Canceled;
            intf.SetParam(th_params.Progress.Id, (ProgressParam)th_params.Progress);
          }
          else if (_UserCanceledCreateBackup && th_params.Progress != null && th_params.Progress.State == ProgressState.Canceled && !cancelThread.IsDoCancel(thredID))
          {
            // OK sets Terminated and signals the cancel ID so Create returns at its next check.
            // Cancel restores the Sql state and clears the flag, and the backup continues.
            if (MsgBox.Show("Ви впевнені що бажаєте скасувати створення резервної копії?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
              th_params.Progress.State = ProgressState.Terminated;
              cancelThread.SetCancel(thredID);
              Client.Globals.MainWindow.UpdateWaitCaption(waitCerrent, "Зачекайте, йде скасування процесу створення резервної копії");
            }
            else
            {
              th_params.Progress.State = ProgressState.Sql;
              _UserCanceledCreateBackup = false;
            }
            intf.SetParam(th_params.Progress.Id, (ProgressParam)th_params.Progress);
          }
          // Pumping messages here lets the progress window process the cancel click while this
          // thread is waiting.
          Application.DoEvents();
          // The bar is updated only while the current value does not exceed the maximum.
          if (th_params.Progress.ProgressCur <= th_params.Progress.ProgressMax)
          {
            Client.Globals.MainWindow.UpdateProgress(waitCerrent, th_params.Progress.ProgressMax, th_params.Progress.ProgressCur);
          }
        }
        // A cancel that is still flagged when the worker ends is reported as the progress error,
        // so the run counts as failed.
        if (_UserCanceledCreateBackup) th_params.Progress.Error = "Перервано користувачем";
        // Success requires both the service-side progress error and the worker's own error to be
        // empty. The progress error is preferred as the message text.
        butRes = string.IsNullOrEmpty(th_params.Progress.Error) && string.IsNullOrEmpty(th_params.Error);
        if (!butRes) butResText = !string.IsNullOrEmpty(th_params.Progress.Error) ? th_params.Progress.Error : th_params.Error;
      }
      finally
      {
        // The window, the organization marks, the progress entry and the cancel ID are released
        // before any message is shown.
        Client.Globals.MainWindow.HideProgress(waitCerrent);

        #region Зняття помічання організації

        UnBlockOrg(blockedOrg);

        #endregion

        intf.DelProgressParam(myProgressID);
        cancelThread.Delete(thredID);
      }

      if (butRes)
      {
        MsgBox.Show("Створення резервної копії пройшло успішно", MessageBoxButtons.OK, MessageBoxIcon.Information, 15000);
      }
      else
      {
        // bExist ends up false when the file is missing or has zero length. A failed or cancelled
        // run always removes the file.
        bool bExist = File.Exists(fileName);

        if (File.Exists(fileName)) { using (FileStream fs = File.OpenRead(fileName)) { bExist = fs.Length > 0; } File.Delete(fileName); }

        // The message depends on the cause. A write failure gets the disk-space text, and a cancel
        // gets the cancel text. A corrupt-database marker in the exception text, or an empty or
        // missing file, gets the corruption message. Any other error is only logged.
        if (th_params.Exception is BackupWriteException)
          MsgBox.Show("Помилка запису файлу резервної копії." + Environment.NewLine + "Перевірте наявність вільного місця на диску.", MessageBoxButtons.OK, MessageBoxIcon.Error);
        else if (_UserCanceledCreateBackup)
          MsgBox.Show(butResText, MessageBoxButtons.OK, MessageBoxIcon.Error);
        else if ((!string.IsNullOrEmpty(th_params.Exception.Message) && th_params.Exception.ToString().Contains("database file appears corrupt")) || !bExist)
        {
          MsgBox.Show("Не вдалося створити резервну копію через пошкодження бази даних", MessageBoxButtons.OK, MessageBoxIcon.Error);
          DMF.Config.Logger.LogError("Backup.CreateInThread", butResText);
        }
        else
          DMF.Config.Logger.LogError("Backup.CreateInThread", butResText);
      }
    }

    /// <summary>
    /// Runs on the worker thread. Every exception is stored in th_params rather than rethrown,
    /// because an exception that escapes a thread's start method ends the process and the UI thread
    /// reads the result from th_params.
    /// </summary>
    private void CreateThProc(object p)
    {
      ThParams th_params = (ThParams)p;
      th_params.Error = string.Empty;
      try
      {

        string tmp_fileName = th_params.FileName;

        // Prepare runs first, so old archives are pruned and free space is checked again before
        // the new archive is written.
        if (th_params.Prepare)
          Prepare(th_params.Firms, th_params.UsePath);

        Create(ref tmp_fileName, th_params.Firms, th_params.Progress, th_params.UsePath);

        // Copies the name back in case Create changed it.
        th_params.FileName = tmp_fileName;
      }
      catch (Exception ex)
      {
        th_params.Error = ex.Message;
        th_params.Exception = ex;
      }
    }

    /// <summary>
    /// Only in the network realization: creates an edit-mode organization resource for each firm,
    /// registers it with the client lifetime manager and returns the IDs for UnBlockOrg. Otherwise
    /// the list is empty.
    /// </summary>
    private List<Guid> BlockOrg(BakFirms firms)
    {
      List<Guid> res = new List<Guid>();

      if (ResourceLifeTimeManager.IsNetRealization)
      {
        foreach (BakFirm info in firms)
        {
          Guid resId = ZvitInterface.ObjHelper.GetOrg.CreateOrgResource(
            info.EDRPOU, info.Dept, OrgMode.Edit);

          ResourceLifeTimeManager.ClientLifeTimeResourceInstance.AddClientLifeTimeResource(resId);
          res.Add(resId);
        }
      }

      return res;
    }

    /// <summary>
    /// Releases exactly the resources BlockOrg returned; it does nothing outside the network
    /// realization.
    /// </summary>
    private void UnBlockOrg(List<Guid> blockedOrg)
    {
      if (ResourceLifeTimeManager.IsNetRealization)
      {
        foreach (Guid resId in blockedOrg)
        {
          ResourceLifeTimeManager.ClientLifeTimeResourceInstance.ReleaseResource(resId);
        }
      }
    }

    /// <summary>
    /// Reads the header, the firm list and the remaining header parameters in that order, and
    /// returns the stream position just after them. The stream and reader are always closed, on
    /// failure as well, so the caller cannot reuse backupStream.
    /// </summary>
    public static long GetBakInfo(Stream backupStream, out Header hdr, out BakFirms firms)
    {
      BinaryReader rdr = new BinaryReader(backupStream);

      try
      {
        // The running program's raw version is passed so that Header can judge the archive against
        // it.
        hdr = Header.FromStream(rdr, Convert.ToInt32(Globals.PrgVersionRaw));
        firms = Header.ReadFirms(rdr, hdr.FirmCount);
        hdr = Header.FromStream_OtherParams(rdr, hdr);

        // The position is read before the finally block closes the stream.
        return backupStream.Position;
      }
      finally
      {
        rdr.Close();
        backupStream.Close();
        backupStream.Dispose();
      }
    }

    public static long GetBakInfo(string fileName, out Header hdr, out BakFirms firms)
    {
      // The file stream opened here is closed by the Stream overload.
      return GetBakInfo(new FileStream(fileName, FileMode.Open, FileAccess.Read), out hdr, out firms);
    }

    /// <summary>
    /// Carries the inputs and live progress of RestoreAll. ProgressDivider scales long byte counts
    /// into int range for ProgressCur and ProgressMax, and Error receives failures that RestoreAll
    /// catches instead of throwing.
    /// </summary>
    public class ThRestoreParams
    {
      public Backup Bk { get; set; }
      public BakZvb.ZvbRestore ZvbBk { get; set; }
      public string FileName { get; set; }
      public bool showMsgBox { get; set; }
      public int ProgressCur { get; set; }
      public int ProgressMax { get; set; }
      public int ProgressDivider { get; set; }

      public int SecondProgressCur { get; set; }
      public int SecondProgressMax { get; set; }
      public int Version { get; set; }
      public string Error { get; set; }
      public string SecondProgressText { get; set; }
    }

    /// <summary>
    /// Returns 0 when restore is refused and a message box was shown, 2 when the first zip entry is
    /// not "header", and the header type when it is not 3. Otherwise it returns
    /// InfoHdr.BackupTypeVersion, which HeaderFromStream has set to 3. Failures after the header
    /// are caught into parm.Error, so a return of 3 alone does not mean success.
    /// </summary>
    public int RestoreAll(ThRestoreParams parm)
    {
      try
      {
        if (iPlanner.IsRun)
        {
          _isRunPlanner = true;
          iPlanner.SendOper(false, Globals.UserLogin, true);
        }
        else
        {
          _isRunPlanner = false;
        }

        string fileName = parm.FileName;
        bool showMsgBox = parm.showMsgBox;
        BakFirms firms;

        Dictionary<string, DataTable> dataTables = new Dictionary<string, DataTable>();

        IBackup backupIntf = (IBackup)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBackup));
        // Reads the header and firm list with its own stream, which is closed before the zip
        // reader opens the same file.
        GetBakInfo(fileName, out InfoHdr, out firms);

        // Saved so the Version override used for the CanRestore check below can be undone.
        int iPrefInfoHdrVersion = InfoHdr.Version;

        ZipReader rdr = null;

        // A client in PFUArm mode refuses an archive of version RK_ARM_VERSION or later that is
        // not flagged as PFUArm. The version is shown as Major.Minor(2 digits).Build(3 digits),
        // for example 1.2.3 becomes "1.02.003".
        if (Globals.PFUArm && InfoHdr.Version >= Header.RK_ARM_VERSION && InfoHdr.PFUArm != 1)
        {
          if (showMsgBox)
          {
            Version armVersion = Header.ConvertInt32ToVersion(Header.RK_ARM_VERSION);
            string armVersionStr = string.Format("{0:D}.{1:D2}.{2:D3}", armVersion.Major, armVersion.Minor, armVersion.Build);
            MsgBox.Show(string.Format(Properties.Resource.ZBKNotPFUArm, armVersionStr), MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
          else
            throw new Exception(Properties.Resource.ZBKNotPFUArm);
          return 0;
        }

        // GetLastVer always returns 0, so the service's last-version query is used. When that
        // version is positive and at least the archive's Version, Version is set to 1 for the
        // CanRestore check only.
        if (InfoHdr.BackupVersion.Major > 9 && Globals.InteropMode == PrgInteropMode.ENTdesk)
        {
          int ver = GetLastVer();
          if (ver == 0)
            ver = backupIntf.GetLastMedocVer();
          if (ver > 0 && ver >= InfoHdr.Version) InfoHdr.Version = 1;
        }

        if (!InfoHdr.CanRestore)
        {
          if (showMsgBox)
            MsgBox.SafeMsgBox(string.Format(Properties.Resource.WarnBackupMess, InfoHdr.BackupVersionStr), Globals.PrgName,
              MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
          else
            throw new Exception(string.Format(Properties.Resource.WarnBackupMess, InfoHdr.BackupVersionStr));
          return 0;
        }

        // Version is restored so later steps, such as the SetGrpForUserTmpl check, see the
        // archive's real value.
        InfoHdr.Version = iPrefInfoHdrVersion;

        try
        {
          ZipEntry entry;
          byte[] tmp = new byte[4];
          long dataSize = 0;
          long readSize = 0;
          parm.ProgressDivider = 1;

          rdr = new ZipReader(fileName);

          // The total of all entry lengths sets the progress maximum.
          foreach (ZipEntry e in rdr)
            dataSize += e.Length;

          // Example: 5,000,000,000 bytes gives 5,000,000,000 / 2,147,483,647 = 2, so the divider
          // is 3 and ProgressMax is 1,666,666,666.
          if (dataSize > int.MaxValue)
            parm.ProgressDivider = (int)(dataSize / int.MaxValue) + 1;

          parm.ProgressCur = 0;
          parm.ProgressMax = (int)(dataSize / parm.ProgressDivider);

          entry = rdr.GetNextEntry();
          // A first entry other than "header" is reported with code 2.
          if (entry.Name != "header") { return 2; }
          else
          {
            // Only header type 3 is accepted here. Other values are returned to the caller after
            // the warning is shown or thrown.
            int headerType = HeaderFromStream(InfoHdr, rdr);

            if (headerType != 3)
            {
              if (showMsgBox)
                MsgBox.Show(string.Format(Properties.Resource.WarnBackupMess, InfoHdr.BackupVersionStr), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              else
                throw new Exception(string.Format(Properties.Resource.WarnBackupMess, InfoHdr.BackupVersionStr));

              return headerType;
            }
          }
          readSize += entry.Length; parm.ProgressCur = (int)(readSize / parm.ProgressDivider);

          // The "tree" entry starts with a 4-byte length read with BitConverter, followed by that
          // many bytes of tree data. When the entry length is unknown (-1), the size check falls
          // back to int.MaxValue.
          entry = rdr.GetNextEntry();
          if (entry.Name != "tree") { throw new Exception("Data corrupted!"); }
          rdr.Read(tmp, 0, tmp.Length);
          int nodesLen = BitConverter.ToInt32(tmp, 0);
          CheckSize(nodesLen, entry.Length >= 0 ? entry.Length - tmp.Length : int.MaxValue);
          tmp = new byte[nodesLen];
          rdr.Read(tmp, 0, nodesLen);
          BackTree root = new BackTree(tmp);
          readSize += entry.Length; parm.ProgressCur = (int)(readSize / parm.ProgressDivider);

          entry = rdr.GetNextEntry();
          if (entry.Name != "schema") { throw new Exception("Data corrupted!"); }
          // Fills dataTables with one empty DataTable per schema record, keyed by short name.
          LoadTableSchemas(rdr, entry.Length, dataTables);
          readSize += entry.Length; parm.ProgressCur = (int)(readSize / parm.ProgressDivider);

          DataTable tmpIndexTable = null;
          DataTable tmpForeignTable = null;
          DataTable tmpTrigerTable = null;

          // Empties every table in the configured tree. The index, foreign-key and trigger tables
          // it returns are handed to RestoreIndex after the data is loaded.
          ClearTablesByCurrentTree(out tmpIndexTable, out tmpForeignTable, out tmpTrigerTable);
          // The configured tree, not the archive's tree, decides which tables are restored and in
          // what order.
          PgRestoreTree(new BackTree(BackTree.GetCfgData()), rdr, dataTables, parm);
          backupIntf.RestoreIndex(tmpIndexTable, tmpForeignTable, tmpTrigerTable);

          // Archives with a Version below 1001210 also get SetGrpForUserTmpl.
          if (InfoHdr.Version < 1001210) // оновлення версії
            backupIntf.SetGrpForUserTmpl();

          if (Globals.InteropMode == PrgInteropMode.ENTdesk)
          {
            ISpecOp specop = DMFEnvironment.GetObject<ISpecOp>();
            if (specop != null) specop.RefreshSdoUseSyncAllOrgs();
          }

          // Logs a restore of every organization visible to the login.
          LogEventRestoreAll();
        }
        catch (ICSharpCode.SharpZipLib.Zip.ZipException ex)
        {
          parm.Error = "неправильна структура архіву ";
          // The SharpZipLib message is appended only when Globals.InZvit is set; otherwise just
          // the generic text is stored.
          if (Globals.InZvit)
            parm.Error += ex.Message;
        }
        catch (Exception ex)
        {
          parm.Error = ex.Message;
        }
        finally
        {
          if (rdr != null)
            rdr.Close();
        }

        return InfoHdr.BackupTypeVersion;
      }
      finally
      {
        if (_isRunPlanner)
        {
          iPlanner.SendOper(true, Globals.UserLogin, true);
        }
      }
    }

    /// <summary>
    /// Splits the top-level nodes into those whose table short name does not start with "ZRP"
    /// (nodes without a table included) and those that do. The base group is restored first, then
    /// the ZRP group; both add to the same dataPos for progress.
    /// </summary>
    private void PgRestoreTree(BackTree bakTree, ZipWrapper.ZipReader reader, Dictionary<string, DataTable> dataTables, ThRestoreParams parm)
    {
      var baseTreeTab = bakTree.Nodes.Where(n => n.BackTable == null || !n.BackTable.SName.ToUpper().StartsWith("ZRP"));   // базові таблиці
      var zrpTreeTab = bakTree.Nodes.Where(n => n.BackTable != null && n.BackTable.SName.ToUpper().StartsWith("ZRP"));   // ZPortion таблиці

      long dataPos = 0;
      PgRestoreTreeInternal(baseTreeTab, reader, dataTables, parm, ref dataPos);  // відновлення базових таблиць
      PgRestoreTreeInternal(zrpTreeTab, reader, dataTables, parm, ref dataPos);  // відновлення таблиць порцій
    }

    /// <summary>
    /// Walks the nodes breadth-first, so a whole level is restored before any of its children. For
    /// example, children A and B of the root, with A1 under A, are restored as A, B, A1.
    /// </summary>
    private void PgRestoreTreeInternal(IEnumerable<TreeNode> bakTree, ZipReader reader, Dictionary<string, DataTable> dataTables, ThRestoreParams parm, ref long dataPos)
    {
      List<TreeNode> currTreeNodes = new List<TreeNode>();
      List<TreeNode> nestTreeNodes = new List<TreeNode>();

      currTreeNodes.AddRange(bakTree);

      do
      {
        nestTreeNodes.Clear();

        foreach (TreeNode node in currTreeNodes)
        {
          if (node.BackTable != null)
          {
            PgRestoreTable(reader, dataTables, node.BackTable, ref dataPos, parm);
            parm.ProgressCur = (int)(dataPos / parm.ProgressDivider);
          }


          if (node.Nodes != null)
            nestTreeNodes.AddRange(node.Nodes);
        }

        currTreeNodes.Clear();
        currTreeNodes.AddRange(nestTreeNodes);
      } while (currTreeNodes.Count > 0);
    }
    /// <summary>
    /// Rewinds the zip and scans from the first entry for the one whose trimmed, upper-cased name
    /// equals the table's short name. Only the first match is used. The scan stops at a null entry
    /// or one with length -1, so a table without an entry is silently skipped. Each call rescans
    /// the archive from the start.
    /// </summary>
    private void PgRestoreTable(ZipReader reader, Dictionary<string, DataTable> dataTables, Table bakTable, ref long dataPos, ThRestoreParams parm)
    {
      byte[] buffer = new byte[MAX_BUFF];

      IBackup bakIntf = DMFEnvironment.GetObject<IBackup>();

      DataTable dataTable;

      parm.SecondProgressText = "Відновлення даних";

      string tableName = bakTable.SName.ToUpper().Trim();
      reader.Reset();

      for (ZipEntry entry = reader.GetNextEntry(); entry != null && entry.Length != -1; entry = reader.GetNextEntry())
      {
        if (entry.Name.ToUpper().Trim() != tableName) continue;

        if (tableName != "CLASSIF")
        {
          if (bakTable == null)
            throw new Exception("Table not found in backup tree: " + tableName);

          // Indexing a Dictionary throws KeyNotFoundException when the schema entry had no such
          // table.
          dataTable = dataTables[tableName];

          // The whole entry is copied in 1 MB chunks into a service-side temporary stream, and its
          // size is counted for the secondary progress bar.
          Guid tmpStreamID = bakIntf.CreateTempFileStream();
          int readSize = reader.Read(buffer, 0, MAX_BUFF);
          long singleTableSize = 0;
          while (readSize > 0)
          {
            singleTableSize += readSize;
            bakIntf.WriteBufferToTempFile(tmpStreamID, buffer, readSize);
            readSize = reader.Read(buffer, 0, MAX_BUFF);
          }

          // Example: 250,000 bytes gives 250,000 / 100,000 = 2, so the divider is 3 and
          // SecondProgressMax is 83,333.
          int divider = 1;
          if (singleTableSize > 100000) divider = (int)(singleTableSize / 100000) + 1;

          parm.SecondProgressCur = 0;
          parm.SecondProgressMax = (int)(singleTableSize / divider);

          // The service restores the table on a task while this thread polls the temporary
          // stream's position once a second. Each poll adds the bytes consumed since the last poll
          // to dataPos; failures of the poll itself are ignored.
          using (Task asyncTask = Task.Factory.StartNew(() => { bakIntf.RestoreTableStream(tableName, dataTable, bakTable.Gen, bakTable.Key, tmpStreamID); }))
          {
            long lastPos = 0;
            while (!asyncTask.Wait(1000))
            {
              try
              {
                long tmpPos = bakIntf.GetTempStreamPosition(tmpStreamID);
                dataPos = dataPos + (tmpPos - lastPos);
                lastPos = tmpPos;
                parm.SecondProgressCur = (int)(tmpPos / divider);
              }
              catch { }
            }

            // The remainder up to entry.Length is added once the task ends, so dataPos advances by
            // exactly the entry length per table.
            dataPos = dataPos + (entry.Length - lastPos);
            parm.SecondProgressCur = parm.SecondProgressMax;
          }
        }
        else
        {
          // CLASSIF data is not restored, but its size still counts toward progress.
          dataPos += entry.Length;
        }
        break;
      }
    }
    /// <summary>
    /// Builds a full-backup firm list from every organization visible to the login, so LogEvent
    /// writes the ZBF wording.
    /// </summary>
    private void LogEventRestoreAll()
    {
      OrgDS orgs = DMFEnvironment.GetObject<IOrg>().GetOrgListForLogin();
      BakFirms firms = new BakFirms();
      firms.FullBackup = true;
      foreach (OrgDS.OrgShortListRow row in orgs.OrgShortList)
      {
        firms.Add(new BakFirm()
        {
          EDRPOU = row.EDRPOU,
          Dept = row.IsDEPTNull() ? string.Empty : row.DEPT,
          Name = row.IsNAMENull() ? string.Empty : row.NAME
        });
      }
      LogEvent(LogEnum.RestOk, firms);
    }

    private void ClearTablesByCurrentTree(out DataTable indexTable, out DataTable foreignTable, out DataTable triggerTable)
    {
      ClearTablesByTree(new BackTree(BackTree.GetCfgData()), out indexTable, out foreignTable, out triggerTable);
    }

    /// <summary>
    /// Collects the tree's tables in pre-order and reverses the list, so child tables are cleared
    /// before their parents. CLASSIF is kept, and DOCCRYPTCERT is always added last.
    /// </summary>
    private void ClearTablesByTree(BackTree bakTree, out DataTable indexTable, out DataTable foreignTable, out DataTable triggerTable)
    {
      IBackup backupIntf = DMFEnvironment.GetObject<IBackup>();
      List<Table> tables = new List<Table>();
      R_TreeTableList(tables, bakTree);

      string tableName;
      List<string> tableNames = new List<string>();
      for (int i = tables.Count - 1; i > -1; i--)
      {
        tableName = tables[i].Name.ToUpper().Trim();
        if (tableName == "CLASSIF") continue;
        tableNames.Add(tableName);
      }

      tableNames.Add("DOCCRYPTCERT");
      backupIntf.ClearData(tableNames, out indexTable, out foreignTable, out triggerTable);
    }

    /// <summary>
    /// Restores the chosen firms from an archive whose entries are "tree", "schema" and "data", in
    /// that order. Triggers are off while the archive is read and are turned back on in the finally block.
    /// </summary>
    public void Restore(string fileName, BakFirms firms, RestoreMode restMode, OnProgressHandler progress, SetSecProgressTextHandler SetSecProgrText, bool showMsgBox, out bool ZRPExists)
    {
      try
      {
        // Assigned first because an out parameter must be set before any return.
        ZRPExists = false;
        if (iPlanner.IsRun)
        {
          _isRunPlanner = true;
          iPlanner.SendOper(false, Globals.UserLogin, true);
        }
        else
        {
          _isRunPlanner = false;
        }

        BakFirms bakFirms;
        IBackup backupIntf = (IBackup)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBackup));
        IOrg orgIntf = (IOrg)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IOrg));
        INakl nakIntf = (INakl)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(INakl));
        IUpgFromPrev updIntf = (IUpgFromPrev)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IUpgFromPrev));
        IBlockResource blockResIntf = (IBlockResource)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBlockResource));

        Dictionary<string, DataTable> dataTables = new Dictionary<string, DataTable>();

        // Reads the header and firm list with its own stream, which is closed before the zip
        // reader opens the file.
        GetBakInfo(fileName, out InfoHdr, out bakFirms);

        int iPrefInfoHdrVersion = InfoHdr.Version;

        // Same version override as in RestoreAll: GetLastVer yields 0, so the service's last
        // version decides whether Version becomes 1 for the CanRestore check.
        if (InfoHdr.BackupVersion.Major > 9 && Globals.InteropMode == PrgInteropMode.ENTdesk)
        {
          int ver = GetLastVer();
          if (ver == 0)
            ver = backupIntf.GetLastMedocVer();
          if (ver > 0 && ver >= InfoHdr.Version) InfoHdr.Version = 1;
        }

        if (!InfoHdr.CanRestore)
        {
          if (showMsgBox)
            MsgBox.Show(string.Format(Properties.Resource.WarnBackupMess, InfoHdr.BackupVersionStr), MessageBoxButtons.OK, MessageBoxIcon.Warning);
          else
            throw new Exception(string.Format(Properties.Resource.WarnBackupMess, InfoHdr.BackupVersionStr));
          return;
        }

        // Version is put back because UploadTablesData passes it to BeginUpload and LoadValues
        // uses it to pick an encoding.
        InfoHdr.Version = iPrefInfoHdrVersion;

        // Triggers are switched off only after the header checks pass, so a refused archive leaves
        // them untouched.
        backupIntf.SetTriggersActiveState(false);
        ZipReader rdr = null;
        try
        {
          rdr = new ZipReader(fileName);

          // Only in SPdesktop mode: a failed Seek means there is no "tree_zrp" entry, which lowers
          // PrgsMax to 102. Reset rewinds the reader so the "tree" entry is read next.
          if (Globals.InteropMode == PrgInteropMode.SPdesktop)
          {
            try
            {
              rdr.Seek("tree_zrp");
              ZRPExists = true;
            }
            catch
            {
              ZRPExists = false;
              PrgsMax = Backup.RESTORE_ITERATION;
            }
            rdr.Reset();
          }

          ZipEntry entry;
          BackTree root;
          byte[] tmp = new byte[4];

          // Unlike RestoreAll, this format has no "header" entry: "tree", "schema" and "data" must
          // come first, second and third.
          entry = rdr.GetNextEntry();
          if (entry.Name != "tree") { throw new Exception("Data corrupted!"); }
          rdr.Read(tmp, 0, tmp.Length);
          int nodesLen = BitConverter.ToInt32(tmp, 0);
          CheckSize(nodesLen, entry.Length >= 0 ? entry.Length - tmp.Length : int.MaxValue);
          tmp = new byte[nodesLen];
          rdr.Read(tmp, 0, nodesLen);
          root = new BackTree(tmp);

          entry = rdr.GetNextEntry();
          if (entry.Name != "schema") { throw new Exception("Data corrupted!"); }
          LoadTableSchemas(rdr, entry.Length, dataTables);

          // Each chosen firm receives the CODE of the organization in the login list with the same
          // EDRPOU whose DEPT matches; both DEPTs empty counts as a match. A firm with no match
          // keeps its ORGCODE, and ClearTables skips firms whose ORGCODE is null.
          OrgDS orgs = orgIntf.GetOrgListForLogin();

          foreach (BakFirm fi in firms)
            foreach (OrgDS.OrgShortListRow row in orgs.OrgShortList)
            {
              if (row.EDRPOU == fi.EDRPOU)
              {
                if ((row.IsDEPTNull() || string.IsNullOrEmpty(row.DEPT)) && string.IsNullOrEmpty(fi.Dept))
                  fi.ORGCODE = row.CODE;
                else if ((!row.IsDEPTNull()) && (row.DEPT == fi.Dept))
                  fi.ORGCODE = row.CODE;
              }
            }

          // This flat table list is what TruncTableByRefTables uses to follow reference chains.
          List<Table> tables = new List<Table>();
          R_TreeTableList(tables, root);

          // Existing rows for the chosen firms are removed before any record is uploaded.
          ClearTables(backupIntf, root, firms, restMode, tables);

          entry = rdr.GetNextEntry();
          // A length of -1 is rejected because the entry length drives the record loop in
          // UploadTablesData.
          if (entry.Name != "data" || entry.Length == -1) { throw new Exception("Data corrupted!"); }

          UploadTablesData(firms, restMode, rdr, root, entry.Length, dataTables, progress, SetSecProgrText);

          // Post-processing is skipped in PFUArm mode; NextProgress steps the bar past the 100
          // units used by the data phase.
          if (!Globals.PFUArm)
          {
            NextProgress(progress);

            // The null argument is cast so the overload taking a list of DocClassifItem is called.
            updIntf.UpdateClassifIDParent((List<ZvitInterface.Zvb.DocClassifItem>)null);

            // OrgTable holds the ORG rows restored in this run.
            if (InfoHdr.NeedUpdateRDINPROC())
              FillRDINPROC(updIntf, OrgTable);

            NextProgress(progress);

            // When ZRPExists is true, the bar is left short of its maximum.
            if (!ZRPExists)
              EndProgress(progress);
          }

          ZvitInterface.ObjHelper.GetRefBook.DeleteIncorrectPrefRows();

          ZvitInterface.ObjHelper.GetContribution.LogConvert();

          ZvitInterface.ObjHelper.GetIMail.CorrectUkrNetServers();
        }
        finally
        {
          if (rdr != null)
            rdr.Close();

          // CARD's FK_IDPARENT was disabled by UploadTablesData. If enabling it fails, invalid
          // IDPARENT values are reset and the key enabled again; a second failure propagates out
          // of the finally block.
          try
          {
            backupIntf.EnableForeignKey("CARD", "FK_IDPARENT", true);
          }
          catch
          {
            backupIntf.ResetInvalidIDParent();
            backupIntf.EnableForeignKey("CARD", "FK_IDPARENT", true);
          }
          backupIntf.SetTriggersActiveState(true);

          backupIntf.ClearOrgMain();
          backupIntf.ClearSIGNFILE();
          backupIntf.ClearCasteCerts();
          backupIntf.SetStatisticsIndex();

          if (InfoHdr.Version < 1001210) // оновлення версії
            backupIntf.SetGrpForUserTmpl();

          // Every schema table except ORG's is disposed.
          foreach (KeyValuePair<string, DataTable> item in dataTables)
          {
            if (item.Key == "ORG") continue;
            item.Value.Dispose();
          }

          if (Globals.InteropMode == PrgInteropMode.ENTdesk)
          {
            ISpecOp specop = DMFEnvironment.GetObject<ISpecOp>();
            if (specop != null) specop.RefreshSdoUseSyncAllOrgs();
          }

          // This runs in the finally block, so the restore event is logged on every exit past the
          // header checks.
          LogEvent(LogEnum.RestOk, firms);
          dataTables.Clear();
        }
      }
      finally
      {
        if (_isRunPlanner)
        {
          iPlanner.SendOper(true, Globals.UserLogin, true);
        }
      }
    }
    /// <summary>
    /// The entry is a sequence of records, each a 4-byte length followed by that many bytes of XML
    /// with a table element (name, optional sname) and column elements (name, datatype). A table is
    /// keyed by sname when present, otherwise by name; a repeated key throws from Dictionary.Add. A
    /// datatype without the "System." prefix gets it, so "Int64" becomes "System.Int64".
    /// </summary>
    private void LoadTableSchemas(ZipReader rdr, long dataSize, Dictionary<string, DataTable> tables)
    {
      while (dataSize > 0)
      {
        byte[] bs = new byte[4];
        rdr.Read(bs, 0, 4);
        int size = BitConverter.ToInt32(bs, 0);
        dataSize -= 4;
        // dataSize has already dropped by the 4 prefix bytes, so the XML must fit in what is left
        // of the entry.
        CheckSize(size, dataSize);

        bs = new byte[size];
        rdr.Read(bs, 0, size);
        dataSize -= size;

        XmlDocument doc = XmlUtils.Load(bs);

        XmlNode nodetable = doc.SelectSingleNode("//table");
        if (nodetable == null) { throw new Exception("Data corrupted!"); }

        XmlNode nodetable_name = nodetable.Attributes["name"];
        if (nodetable_name == null || string.IsNullOrEmpty(nodetable_name.Value)) { throw new Exception("Data corrupted!"); }

        DataTable dataTable = new DataTable(nodetable_name.Value);
        string realName = dataTable.TableName;

        nodetable_name = nodetable.Attributes["sname"];
        if (nodetable_name != null && !string.IsNullOrEmpty(nodetable_name.Value))
          realName = nodetable_name.Value;

        XmlNodeList nodes = doc.SelectNodes("//table/column");
        foreach (XmlNode node in nodes)
        {
          nodetable_name = node.Attributes["name"];
          if (nodetable_name == null || string.IsNullOrEmpty(nodetable_name.Value)) { throw new Exception("Data corrupted!"); }

          string columnName = nodetable_name.Value;

          nodetable_name = node.Attributes["datatype"];
          if (nodetable_name == null || string.IsNullOrEmpty(nodetable_name.Value)) { throw new Exception("Data corrupted!"); }

          string colType = nodetable_name.Value;
          if (!colType.StartsWith("System.")) colType = "System." + colType;

          // These two FJ1201002_MAIN columns are always typed Double, matching the text-to-double
          // conversion LoadValues applies to old archives.
          if (dataTable.TableName == "FJ1201002_MAIN")
          {
            if (columnName == "A6_8" || columnName == "A6_9")
              colType = "System.Double";
          }
          dataTable.Columns.Add(new DataColumn(columnName, System.Type.GetType(colType)));
        }

        tables.Add(realName, dataTable);
      }
    }

    /// <summary>
    /// Recurses into children before handling the node itself, so dependent tables are emptied
    /// before their parents. Nodes without a table, FullBak tables, CLASSIF and, outside Full mode,
    /// OnlyNew tables are skipped. ORG rows are removed by CODE for each firm with an ORGCODE, and
    /// tables with references are removed through TruncTableByRefTables. Any other table is left as
    /// is.
    /// </summary>
    public void ClearTables(IBackup bakIntf, TreeNode root, BakFirms firms, RestoreMode restMode, List<Table> backTables)
    {
      foreach (TreeNode node in root.Nodes)
      {
        ClearTables(bakIntf, node, firms, restMode, backTables);
      }

      if (root.BackTable == null) return;

      if (root.BackTable.FullBak) return;

      if (0 == string.Compare("CLASSIF", root.BackTable.Name, true)) return;

      if (restMode != RestoreMode.Full && root.BackTable.OnlyNew)
        return;

      // Outside Full mode, and for ADDRBOOK in Full mode, clearing is done per firm.
      if (restMode != RestoreMode.Full || (restMode == RestoreMode.Full && root.BackTable.Name == "ADDRBOOK"))
      {
        if (root.BackTable.Name == "ORG")
        {
          foreach (BakFirm firm in firms)
          {
            if (firm.ORGCODE == null) continue;

            bakIntf.TruncTableByFirm("ORG", "CODE", (long)firm.ORGCODE);
          }
        }

        else if (root.BackTable.RefsTo != null && root.BackTable.RefsTo.Count > 0)
        {
          foreach (BakFirm firm in firms)
          {
            if (firm.ORGCODE == null) continue;

            bakIntf.TruncTableByRefTables(root.BackTable, backTables, (long)firm.ORGCODE);
          }
        }
      }
      else
      {
        // Reached only in Full mode for tables other than ADDRBOOK. REPCODE is emptied whole, and
        // the remaining tables are cleared per firm as above.
        if (0 == string.Compare("REPCODE", root.BackTable.Name, true))
        {
          bakIntf.TruncREPCODE();
          return;
        }

        if (restMode == RestoreMode.Full)
        {
          if (root.BackTable.Name == "ORG")
          {
            foreach (BakFirm firm in firms)
            {
              if (firm.ORGCODE == null) continue;

              bakIntf.TruncTableByFirm("ORG", "CODE", (long)firm.ORGCODE);
            }
          }
          else if (root.BackTable.RefsTo != null && root.BackTable.RefsTo.Count > 0)
          {
            foreach (BakFirm firm in firms)
            {
              if (firm.ORGCODE == null) continue;

              bakIntf.TruncTableByRefTables(root.BackTable, backTables, (long)firm.ORGCODE);
            }
          }
        }
      }
    }

    /// <summary>
    /// The data entry is a sequence of records, each a 1-byte name length, the UTF-8 table name, a
    /// 4-byte size and the record bytes, decoded by LoadValues into a one-row table. All uploads
    /// share one BeginUpload session. Old-to-new key maps built along the way fix CARD, GOVQRY,
    /// FJ1201501 and cycle references after the last record, and EndUpload closes the session.
    /// </summary>
    private void UploadTablesData(BakFirms firms, RestoreMode restMode, ZipReader rdr, BackTree bakTree, long dataSize, Dictionary<string, DataTable> tables, OnProgressHandler progress, SetSecProgressTextHandler SetSecProgrText)
    {

      // True while the most recent ORG record was not one of the chosen firms. While set, records
      // of tables that lead to ORG are skipped.
      bool firmFoundInBak = false;

      IBackup backupIntf = (IBackup)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBackup));

      Guid sessionID;
      long startDataSize = dataSize;
      long totalRead = 0;

      PrgsCur = 0;

      // Batching state: consecutive records of one batchable table build up in gentab and are sent
      // with UploadManyRecords when the table changes, the byte limit is passed or a non-batched
      // record arrives.
      Table lastBakTable = new Table();
      string lastTableName = string.Empty;
      DataTable gentab = new DataTable();

      int oldProgr = 0;

      // Version 0 is sent when no header has been read.
      sessionID = backupIntf.BeginUpload(InfoHdr == null ? 0 : InfoHdr.Version);

      // Disabled because CARD IDPARENT values are rewritten only after all records are in; Restore
      // enables the key again in its finally block.
      backupIntf.EnableForeignKey("CARD", "FK_IDPARENT", false);

      // CARD: старий код - новий код
      Dictionary<long, long> CRTMODIMPOldNew = new Dictionary<long, long>();
      // CARD: старий код - новий IDPARENT
      Dictionary<long, long> REFOldNew = new Dictionary<long, long>();
      // Запитання
      Dictionary<long, long> QrysOldNew = new Dictionary<long, long>();
      // GOVQRY: старий код - новий IDQRYPARENT
      Dictionary<long, long> QRYOldNew = new Dictionary<long, long>();
      // FJ1201501_TAB1->NAKLCODE
      Dictionary<long, long> TAB1MainOldNew = new Dictionary<long, long>();
      // FJ1201501_TAB2->NAKLCODE
      Dictionary<long, long> TAB2MainOldNew = new Dictionary<long, long>();

      Dictionary<string, RefCompatibility> dictCompatibility = new Dictionary<string, RefCompatibility>();
      // словник по REPCODE
      Dictionary<long, long> dictIDREPCODE = new Dictionary<long, long>();

      // Keyed by the referenced table. When a record of that table is uploaded, its old and new
      // codes are recorded; after the loop the referencing table's column is rewritten with them.
      R_GetDictCompatibility(bakTree, dictCompatibility);

      // Sizes above int.MaxValue are counted in units of 100,000 bytes so that SecPrgsMax fits in
      // an int.
      int divider = dataSize > int.MaxValue ? 100000 : 1;

      SecPrgsMax = Convert.ToInt32(dataSize / divider);

      SetSecProgrText("Відновлення даних");

      while (dataSize > 0)
      {
        string tableName = null;
        byte[] tmp = null;
        int len, singleTableSize;
        long prevDataSize;
        Table bakTable;
        DataTable dataTable;

        prevDataSize = dataSize;

        // PrgsCur is a whole percentage and newProgr the same in hundredths. For example, 250,000
        // of 1,000,000 bytes read gives 25 and 2500. The callback fires only when newProgr
        // changes, with PrgsMax * 100 as the maximum.
        PrgsCur = Convert.ToInt32(Math.Floor((double)((startDataSize - dataSize) * 100) / startDataSize));
        SecPrgsCur = SecPrgsMax - Convert.ToInt32(dataSize / divider);


        int newProgr = Convert.ToInt32(Math.Floor((double)((startDataSize - dataSize) * 10000) / startDataSize));
        if (progress != null && oldProgr != newProgr){
          oldProgr = newProgr;
          try
          {
            // Exceptions from the progress callback are ignored so the restore continues.
            progress(PrgsMax * 100, newProgr, SecPrgsMax, SecPrgsCur);
          }
          catch { }
        }

        // The name length is one byte, so a table name can be at most 255 UTF-8 bytes.
        tmp = new byte[1];
        rdr.Read(tmp, 0, 1);
        len = tmp[0];
        dataSize -= 1;
        tmp = new byte[len];
        rdr.Read(tmp, 0, len);

        tableName = Encoding.UTF8.GetString(tmp);
        dataSize -= len;

        tmp = new byte[4];
        rdr.Read(tmp, 0, 4);
        singleTableSize = BitConverter.ToInt32(tmp, 0);
        dataSize -= 4;
        // The record must fit in what is left of the data entry.
        CheckSize(singleTableSize, dataSize);

        Stream itemsBuffer = null;
        List<IBlobStream> tmpBlobStream = new List<IBlobStream>();
        try
        {
          // Example with 52,500,000 bytes: chunks of 1,048,576 are copied while the copied total
          // is below 51,451,424. That is 50 chunks, 52,428,800 bytes, and the last read takes the
          // remaining 71,200.
          if (singleTableSize > MAX_BLOB_SIZE)
          {

            itemsBuffer = new FileStream(Path.GetTempFileName(), FileMode.Append, FileAccess.Write);
            int runningCount = 0;
            int maxCount = 0;
            tmp = new byte[MAX_BUFF];

            while (maxCount < (singleTableSize - MAX_BUFF) && (runningCount = rdr.Read(tmp, 0, MAX_BUFF)) > 0)
            {
              itemsBuffer.Write(tmp, 0, runningCount);
              maxCount += MAX_BUFF;
            }
            runningCount = singleTableSize - maxCount;
            tmp = new byte[runningCount];
            rdr.Read(tmp, 0, runningCount);
            itemsBuffer.Write(tmp, 0, runningCount);
            itemsBuffer.Flush();

            // The file is reopened for reading under the same name; the finally block closes it
            // and deletes it.
            itemsBuffer.Close();
            itemsBuffer = new FileStream(((FileStream)itemsBuffer).Name, FileMode.Open, FileAccess.Read);
          }
          else
          {
            itemsBuffer = new MemoryStream();
            tmp = new byte[singleTableSize];
            rdr.Read(tmp, 0, singleTableSize);
            itemsBuffer.Write(tmp, 0, singleTableSize);
          }
          // After this, prevDataSize holds the bytes this record used, including its name and size
          // prefix, and they count toward the batch byte limit.
          dataSize = dataSize - singleTableSize;
          prevDataSize = prevDataSize - dataSize;
          totalRead += prevDataSize;

          // The lookup is by short name, the same key LoadTableSchemas used.
          bakTable = R_FindTable(bakTree, tableName);

          if (bakTable == null)
            throw new Exception("Table not found in backup tree: " + tableName);

          // When no schema exists under the short name but the tree's full name differs, the full
          // name's schema is cloned and stored under the short name for later records.
          if (!tables.TryGetValue(tableName, out dataTable))
          {
            bool findTab = false;
            if(bakTable.Name != bakTable.SName)
            {
              if (tables.TryGetValue(bakTable.Name, out dataTable))
              {
                tables[tableName] = dataTable = dataTable.Clone();
                findTab = true;
              }
            }

            if (!findTab)
              throw new Exception("Table not found in data tables: " + tableName);
          }

          // FullBak records are consumed but not uploaded; continue still runs the finally block
          // below.
          if (bakTable.FullBak) continue;

          // Records that lead to ORG are dropped while the current ORG record belongs to a firm
          // that was not chosen.
          if (firmFoundInBak && tableName != "ORG")
          {
            bool skipTable = false;

            if (HasParentOrg(bakTree, bakTable))
              skipTable = true;

            if (skipTable == true) continue;
          }

          // A record is batched only when its table has no cycle reference, it is batchable under
          // the version and Portion rule, and it is smaller than 50 MB.
          if (!dictCompatibility.ContainsKey(tableName))
          {
            if ((InfoHdr.BackupVersion.Major > 10 && bakTable.Portion) || !notPortionTables.Contains(tableName))
            {
              if (singleTableSize < MAX_BLOB_SIZE)
              {
                // A table change, the byte limit or the end of the data starts a new batch; the
                // limit also resets the byte counter.
                bool limitByteReaded = totalRead > MAX_READ_BYTES_PORTION;
                if (lastTableName != tableName || limitByteReaded || dataSize <= 0)
                {
                  if (limitByteReaded)
                    totalRead = 0;

                  // The previous batch is sent, and its result is stored under that table's name,
                  // where LoadParentKeys looks up parent values for later records.
                  if (gentab.Rows.Count > 0 && (lastTableName != string.Empty || limitByteReaded))
                  {
                    tables[lastTableName] = backupIntf.UploadManyRecords(sessionID, gentab, lastBakTable.Key, lastBakTable.Gen, lastBakTable.OnlyNew, lastBakTable.OnlyNewKeys, progress);
                  }

                  lastTableName = tableName;
                  // The new batch starts as an empty copy of this table's schema.
                  dataTable.Rows.Clear();
                  gentab = dataTable.Clone();
                  lastBakTable = bakTable;
                }

                // Without a blob list, byte[] columns are read into the row itself.
                LoadValues(backupIntf, null, itemsBuffer, dataTable);

                // An OnlyNew record missing any of its key values is dropped from the batch.
                if (bakTable.OnlyNew)
                {
                  bool skip = false;
                  foreach (string col in bakTable.OnlyNewKeys)
                  {
                    if (dataTable.Rows[0][col] == null || dataTable.Rows[0][col] == DBNull.Value)
                    {
                      skip = true;
                      break;
                    }
                  }
                  if (skip)
                    continue;
                }

                // lastBakTable is the current table here, because a new batch has just been
                // started for it if needed.
                LoadParentKeys(lastBakTable, dataTable, tables);

                // The row is copied into the batch and the record loop moves on.
                gentab.ImportRow(dataTable.Rows[0]);
                continue;
              }
            }
          }

          // Before a single-record upload, any pending batch is sent so records reach the service
          // in archive order.
          if (!string.IsNullOrEmpty(lastTableName))
          {
            if (gentab.Rows.Count > 0)
            {
              tables[lastTableName] = backupIntf.UploadManyRecords(sessionID, gentab, lastBakTable.Key, lastBakTable.Gen, lastBakTable.OnlyNew, lastBakTable.OnlyNewKeys, progress);
              lastTableName = string.Empty;
              gentab.Rows.Clear();
            }
          }

          // With a blob list, byte[] columns are streamed in chunks into BlobStream objects that
          // UploadRecord sends with the row.
          LoadValues(backupIntf, tmpBlobStream, itemsBuffer, dataTable);
        }
        finally
        {
          // Both buffer kinds are closed here; a spooled temporary file is also deleted, and
          // failures to delete are ignored.
          if (itemsBuffer != null)
          {
            itemsBuffer.Close();
            FileStream itemsBufferFile = itemsBuffer as FileStream;
            if (itemsBufferFile != null)
            {
              try
              {
                File.Delete(itemsBufferFile.Name);
              }
              catch { }
            }
            itemsBuffer.Dispose();
            itemsBuffer = null;
          }
        }

        // The archive's CODE values for CARD, REPCODE and GOVQRY are captured before upload, since
        // the service may return new codes.
        long oldKey = 0;
        if (tableName == "CARD")
          oldKey = Convert.ToInt64(dataTable.Rows[0]["CODE"]);

        // ключ цілого числа таблиці реп
        long oldKeyREP = 0;

        if (tableName == "REPCODE")
          oldKeyREP = Convert.ToInt64(dataTable.Rows[0]["CODE"]);

        long oldKeyQRY = 0;
        if (tableName == "GOVQRY")
          oldKeyQRY = Convert.ToInt64(dataTable.Rows[0]["CODE"]);

        // Each record must decode into exactly one row.
        if (dataTable.Rows.Count != 1)
          throw new Exception("Load record fail! Table: " + tableName + " recods: " + dataTable.Rows.Count);

        // An ORG record is wanted when a chosen firm has the same EDRPOU and either both DEPTs are
        // empty or they are equal. An unwanted one is skipped, and so are the records after it
        // that lead to ORG, until a wanted ORG record appears.
        if (tableName == "ORG")
        {
          string edrpou = dataTable.Rows[0]["EDRPOU"].ToString();
          object dept = dataTable.Rows[0]["DEPT"];

          bool firmFound = false;
          foreach (BakFirm fi in firms)
          {
            if (fi.EDRPOU == edrpou)
            {
              if (string.IsNullOrEmpty(fi.Dept))
              {
                if (!(dept != DBNull.Value && !string.IsNullOrEmpty(dept.ToString())))
                {
                  firmFound = true;
                  break;
                }
              }
              else
              {
                if (dept != DBNull.Value && dept.ToString() == fi.Dept)
                {
                  firmFound = true;
                  break;
                }
              }
            }
          }
          firmFoundInBak = !firmFound;
          if (firmFoundInBak) continue;
        }

        // Foreign keys in the record are replaced with values from the most recently uploaded
        // parent rows.
        LoadParentKeys(bakTable, dataTable, tables);

        // CARD user references are cleared, and IDREPCODE is remapped when the referenced REPCODE
        // received a new code earlier in the stream.
        if (tableName == "CARD")
        {
          dataTable.Rows[0]["MODUSER"] = DBNull.Value;
          dataTable.Rows[0]["CRTUSER"] = DBNull.Value;
          dataTable.Rows[0]["IMPUSER"] = DBNull.Value;
          if (dataTable.Rows[0]["IDREPCODE"] != DBNull.Value)
          {
            long oldValue = Convert.ToInt64(dataTable.Rows[0]["IDREPCODE"]);
            if (dictIDREPCODE.ContainsKey(oldValue))
              dataTable.Rows[0]["IDREPCODE"] = dictIDREPCODE[oldValue];
          }
        }

        if (tableName == "LOGSEVENT")
          dataTable.Rows[0]["IDUSER"] = DBNull.Value;

        // For a table referenced by a cycle reference, the old value of its source field is kept
        // for the old-to-new map.
        long? oldSrcCode = null;
        if (dictCompatibility.ContainsKey(tableName))
        {
          RefCompatibility compatibil = dictCompatibility[tableName];
          string srcField = compatibil.SrcField;
          if (dataTable.Rows[0][srcField] != DBNull.Value)
            oldSrcCode = Convert.ToInt64(dataTable.Rows[0][srcField]);
        }

        // словарь FJ1201_MAIN
        long? oldKeyMainRepCode = null;
        // For the FJ1201501 tables, the archive's CODE and NAKLCODE are kept; after the loop,
        // NAKLCODE is looked up as an old CARD code.
        long? newKeyNaklCode = null;
        if (tableName == "FJ1201501_TAB1" || tableName == "FJ1201501_TAB2")
        {
          if (dataTable.Rows.Count > 0)
          {
            if (dataTable.Columns.Contains("CODE") && dataTable.Rows[0]["CODE"] != DBNull.Value)
              oldKeyMainRepCode = Convert.ToInt64(dataTable.Rows[0]["CODE"]);

            if (dataTable.Columns.Contains("NAKLCODE") && dataTable.Rows[0]["NAKLCODE"] != DBNull.Value)
              newKeyNaklCode = Convert.ToInt64(dataTable.Rows[0]["NAKLCODE"]);
          }
        }

        // The service's result replaces this table's entry, so later child records take their
        // parent keys from the uploaded row.
        tables[tableName] = backupIntf.UploadRecord(sessionID, dataTable, tmpBlobStream, bakTable.Key, bakTable.Gen, bakTable.OnlyNew, bakTable.OnlyNewKeys);

        // словарь FJ1201_MAIN
        if (tableName == "FJ1201501_TAB1" || tableName == "FJ1201501_TAB2")
        {
          // The new row CODE is mapped to the archive's NAKLCODE.
          if (oldKeyMainRepCode != null && newKeyNaklCode != null)
          {
            if (tables[tableName].Rows.Count > 0
                && tables[tableName].Columns.Contains("CODE")
                && tables[tableName].Rows[0]["CODE"] != DBNull.Value)
            {
              long newKeyMainRepCode = Convert.ToInt64(tables[tableName].Rows[0]["CODE"]);
              if (tableName == "FJ1201501_TAB1")
                TAB1MainOldNew[newKeyMainRepCode] = (long)newKeyNaklCode;
              else
                TAB2MainOldNew[newKeyMainRepCode] = (long)newKeyNaklCode;
            }
          }
        }

        // Records the restored firm and adds the uploaded ORG row to OrgTable.
        if (tableName == "ORG")
        {
          _FirstRestoredEdrpou = dataTable.Rows[0]["EDRPOU"].ToString();

          if (!string.IsNullOrEmpty(dataTable.Rows[0]["DEPT"].ToString()))
            _FirstRestoredEdrpou = _FirstRestoredEdrpou + ":" + dataTable.Rows[0]["DEPT"].ToString();

          _OrgTable.Merge(tables[tableName]);
        }

        // Only changed REPCODE codes are mapped; a repeated old code would throw from
        // Dictionary.Add.
        if (tableName == "REPCODE")
        {
          long newKeyREP = Convert.ToInt64(tables[tableName].Rows[0]["CODE"]);
          if (newKeyREP != oldKeyREP)
            dictIDREPCODE.Add(oldKeyREP, newKeyREP);
        }

        // Maps the archive CARD code to its new code, and to the IDPARENT the service returned.
        // The pass after the loop treats that IDPARENT as an old CARD code.
        if (tableName == "CARD")
        {
          DataRow tmprow = tables[tableName].Rows[0];
          long newKey = Convert.ToInt64(tmprow["CODE"]);
          CRTMODIMPOldNew.Add(oldKey, newKey);
          if (tmprow["IDPARENT"] != DBNull.Value)
          {
            long newParent = Convert.ToInt64(tmprow["IDPARENT"]);
            REFOldNew.Add(oldKey, newParent);
          }
        }

        // новий - старий
        if (tableName.ToUpper().Equals("GOVQRY"))
        {
          // Same two maps for GOVQRY, using IDQRYPARENT.
          DataRow tmprow = tables[tableName].Rows[0];
          QrysOldNew.Add(oldKeyQRY, Convert.ToInt64(tmprow["CODE"]));
          if (tmprow["IDQRYPARENT"] != DBNull.Value)
          {
            long newParent = Convert.ToInt64(tmprow["IDQRYPARENT"]);
            QRYOldNew.Add(oldKeyQRY, newParent);
          }
        }

        // Report-card rows that the service inserted by default for this journal record are
        // removed.
        if (tableName == "CARDJOURNALOPER")
        {
          // видалимо REPORTCARD які були вставлені по замовчуванню а в базі є записи по ним
          backupIntf.DeleteCARDUREADInsertedByTrigger(dataTable.Rows[0]["CODE"]);
        }

        // Records the old and new source codes. RefCompatibility is a struct, but its dictionary
        // is a shared reference, so adding through this copy updates the stored entry.
        if (oldSrcCode != null && dictCompatibility.ContainsKey(tableName))
        {
          RefCompatibility compatibil = dictCompatibility[tableName];
          string srcField = compatibil.SrcField;
          if (dataTable.Rows[0][srcField] != DBNull.Value)
          {
            long newSrcCode = Convert.ToInt64(tables[tableName].Rows[0][srcField]);
            compatibil = dictCompatibility[tableName];
            compatibil.OldNewCodes.Add((long)oldSrcCode, newSrcCode);
          }
        }
      }

      // The batch still pending when the data ends is sent as well.
      if (gentab.Rows.Count > 0)
        tables[lastTableName] = backupIntf.UploadManyRecords(sessionID, gentab, lastBakTable.Key, lastBakTable.Gen, lastBakTable.OnlyNew, lastBakTable.OnlyNewKeys, progress);

      // Turns the maps into new code to new parent. Example: card 10 with parent 7, where 10
      // became 110 and 7 became 107, gives 110 → 107. Parents that were not restored are left out.
      Dictionary<long, long> CARDOldParentNew = new Dictionary<long, long>();
      foreach (long r in REFOldNew.Keys)
      {
        long old = REFOldNew[r];
        if (CRTMODIMPOldNew.ContainsKey(old))
        {
          long newr = CRTMODIMPOldNew[old];
          CARDOldParentNew.Add(CRTMODIMPOldNew[r], newr);
        }
      }

      // Same translation for GOVQRY codes and IDQRYPARENT.
      Dictionary<long, long> QRYOldParentNew = new Dictionary<long, long>();
      foreach (long r in QRYOldNew.Keys)
      {
        long old = QRYOldNew[r];
        if (QrysOldNew.ContainsKey(old))
        {
          long newr = QrysOldNew[old];
          QRYOldParentNew.Add(QrysOldNew[r], newr);
        }
      }

      // The service rewrites IDPARENT in CARD rows keyed by CODE using the map.
      backupIntf.UpdateOldNewKeys(sessionID, "CARD", "IDPARENT", "CODE", CARDOldParentNew);


      backupIntf.UpdateOldNewKeys(sessionID, "GOVQRY", "IDQRYPARENT", "CODE", QRYOldParentNew);

      // словарь FJ1201_MAIN
      Dictionary<long, long> TAB1OldNewCode = new Dictionary<long, long>();
      // Maps each new FJ1201501_TAB1 code to the new CARD code of its archive NAKLCODE; codes
      // whose card was not restored are dropped.
      foreach (KeyValuePair<long, long> kv in TAB1MainOldNew)
      {
        long newNaklCode;
        if (CRTMODIMPOldNew.TryGetValue(kv.Value, out newNaklCode))
          TAB1OldNewCode[kv.Key] = newNaklCode;
      }

      Dictionary<long, long> TAB2OldNewCode = new Dictionary<long, long>();
      foreach (KeyValuePair<long, long> kv in TAB2MainOldNew)
      {
        long newNaklCode;
        if (CRTMODIMPOldNew.TryGetValue(kv.Value, out newNaklCode))
          TAB2OldNewCode[kv.Key] = newNaklCode;
      }

      backupIntf.UpdateOldNewKeys(sessionID, "FJ1201501_TAB1", "NAKLCODE", "CODE", TAB1OldNewCode);
      backupIntf.UpdateOldNewKeys(sessionID, "FJ1201501_TAB2", "NAKLCODE", "CODE", TAB2OldNewCode);

      // For each cycle reference, the referencing table's column is rewritten from old to new
      // codes, using that column as both field and key.
      foreach (KeyValuePair<string, RefCompatibility> kv in dictCompatibility)
      {
        backupIntf.UpdateOldNewKeys(sessionID, kv.Value.DstTable, kv.Value.DstField, kv.Value.DstField, kv.Value.OldNewCodes);
      }

      // Closes the upload session opened by BeginUpload.
      backupIntf.EndUpload(sessionID);
    }

    /// <summary>
    /// For a node with a table, only the first cycle reference is registered, keyed by the
    /// referenced table, with the field names swapped. A node without a table passes the search to
    /// its children, so tables below a table node are not examined. A second registration for the
    /// same referenced table throws from Dictionary.Add.
    /// </summary>
    private void R_GetDictCompatibility(TreeNode root, Dictionary<string, RefCompatibility> dict)
    {
      if (root != null && root.BackTable != null)
      {
        foreach (TableRef r in root.BackTable.RefsTo)
        {
          if (r.IsCycleRef)
          {
            dict.Add(r.DstTable, new RefCompatibility()
            {
              SrcField = r.DstField,
              DstField = r.SrcField,
              DstTable = root.BackTable.Name,
              OldNewCodes = new Dictionary<long, long>()
            });
            break;
          }
        }
      }
      else
        foreach (TreeNode node in root.Nodes)
          R_GetDictCompatibility(node, dict);
    }

    /// <summary>
    /// SrcField is read in the referenced table's records, and DstTable/DstField name the
    /// referencing column to rewrite. OldNewCodes is a reference, so copies of the struct share it.
    /// </summary>
    public struct RefCompatibility
    {
      public string SrcField { get; set; }
      public string DstTable { get; set; }
      public string DstField { get; set; }
      public Dictionary<long, long> OldNewCodes { get; set; }
    }

    /// <summary>
    /// True when the table is ORG or any non-cycle reference chain leads to ORG. Referenced tables
    /// are found by short name in the tree.
    /// </summary>
    private bool HasParentOrg(TreeNode bakTree, Table bakTable)
    {
      if (bakTable.RefsTo.Count > 0)
      {
        Table parentTable;
        foreach (TableRef r in bakTable.RefsTo)
        {
          if (!r.IsCycleRef)
          {
            parentTable = R_FindTable(bakTree, r.SDstTable);
            if (HasParentOrg(bakTree, parentTable))
              return true;
          }
        }
      }
      return bakTable.Name == "ORG";
    }

    /// <summary>
    /// For each non-cycle reference, row 0's source column receives the referenced table's row 0
    /// value of the target column. Under AllRows the referenced table must exist, have rows and
    /// have that column, and the copy always happens. Under SequenceNull a missing table is
    /// tolerated, and the value is copied only when the source column is not null.
    /// </summary>
    private void LoadParentKeys(Table bakTable, DataTable dataTable, Dictionary<string, DataTable> tables)
    {
      DataTable refTable = null;
      foreach (TableRef r in bakTable.RefsTo)
      {
        refTable = null;
        if (!r.IsCycleRef)
        {
          if (!tables.TryGetValue(r.SDstTable, out refTable))
            if (bakTable.RefsTo.SearchRefType == TableRefList.ERefType.AllRows)
              throw new Exception("Referenced table unknown: " + r.DstTable);

          if (bakTable.RefsTo.SearchRefType == TableRefList.ERefType.AllRows)
            if (refTable.Rows.Count < 1)
              throw new Exception("Referenced table has no rows: " + r.DstTable);

          if (bakTable.RefsTo.SearchRefType == TableRefList.ERefType.AllRows)
            if (!refTable.Columns.Contains(r.DstField))
              throw new Exception("Referenced column unknown: " + r.DstField + " table: " + r.DstTable);

          if (!dataTable.Columns.Contains(r.SrcField))
            throw new Exception("Table column unknown: " + r.SrcField + " table: " + bakTable.Name);

          if (refTable != null && refTable.Columns.Contains(r.DstField) && refTable.Rows.Count != 0)
            if (bakTable.RefsTo.SearchRefType == TableRefList.ERefType.AllRows || (bakTable.RefsTo.SearchRefType == TableRefList.ERefType.SequenceNull && dataTable.Rows[0][r.SrcField] != DBNull.Value))
              dataTable.Rows[0][r.SrcField] = refTable.Rows[0][r.DstField];
        }
      }
      dataTable.AcceptChanges();
    }

    /// <summary>
    /// Decodes one record into a single new row. Columns are read in schema order, each starting
    /// with a byte where nonzero means null. byte[] and string values are a 4-byte length plus
    /// bytes. Byte, Int16, Int32, Int64 and Double use 1, 2, 4, 8 and 8 bytes, and DateTime an
    /// 8-byte OLE date. An exception while decoding is caught, and the row is added with the
    /// columns read so far.
    /// </summary>
    private void LoadValues(IBackup backIntf, List<IBlobStream> blobStreams, Stream stream, DataTable dataTable)
    {
      DataRow dataRow;
      int readCount = 0;

      // The stream has just been written and is positioned at its end, so it is rewound.
      stream.Position = 0;
      dataTable.Rows.Clear();

      dataRow = dataTable.NewRow();

      BinaryReader br = null;
      try
      {
        br = new BinaryReader(stream);


        foreach (DataColumn col in dataTable.Columns)
        {
          if (stream.ReadByte() != 0)
          {
            dataRow[col] = DBNull.Value;
            continue;
          }
          if (col.DataType == typeof(byte[]))
          {
            Int32 dataSize = br.ReadInt32();
            readCount += 4;
            CheckSize(dataSize, stream.Length - stream.Position);
            // Blobs are passed on in chunks of up to 100 KB. For example, 250,000 bytes go as
            // 102,400, 102,400 and 45,200.
            if (blobStreams != null && backIntf != null)
            {
              int maxBuff = 1024 * 100;
              IBlobStream blobStream;
              blobStream = new BlobStream(col.ColumnName, dataSize);
              blobStreams.Add(blobStream);
              var totalCount = 0;
              while (totalCount < dataSize)
              {
                int currCount;
                if ((dataSize - totalCount) > maxBuff)
                  currCount = maxBuff;
                else
                  currCount = dataSize - totalCount;

                blobStream.WriteChunk(br.ReadBytes(currCount), currCount);
                totalCount += currCount;
                readCount += currCount;
              }
            }
            else
            {
              dataRow[col] = br.ReadBytes(dataSize);
              readCount += dataSize;
            }
            continue;
          }

          TypeCode colTypeCode = Type.GetTypeCode(col.DataType);
          switch (colTypeCode)
          {
            case TypeCode.Byte:
              dataRow[col] = br.ReadByte();
              readCount++;
              break;
            case TypeCode.Int16:
              dataRow[col] = br.ReadInt16();
              readCount += 2;
              break;
            case TypeCode.Int32:
              dataRow[col] = br.ReadInt32();
              readCount += 4;
              break;
            case TypeCode.Int64:
              dataRow[col] = br.ReadInt64();
              readCount += 8;
              break;
            case TypeCode.Double:
              // бекап старих версій
              if (InfoHdr != null && InfoHdr.Version <= 1000222)
              {
                // Archives with Version up to 1000222 store these two FJ1201002_MAIN columns as
                // length-prefixed UTF-8 text, parsed with double.TryParse in the current culture;
                // text that does not parse becomes null.
                if (dataTable.TableName == "FJ1201002_MAIN")
                {
                  if (col.ColumnName == "A6_8" || col.ColumnName == "A6_9")
                  {
                    Int32 dataSize = br.ReadInt32();
                    readCount += 4;
                    CheckSize(dataSize, stream.Length - stream.Position);
                    double d;
                    if (
                      double.TryParse(Encoding.UTF8.GetString(br.ReadBytes(dataSize)), out d)
                      ) dataRow[col] = d;
                    else
                      dataRow[col] = DBNull.Value;
                    readCount += dataSize;
                    continue;
                  }
                }
              }
              {
                dataRow[col] = br.ReadDouble();
                readCount += 8;
              }
              break;
            // A failure to read or convert leaves the column at its default value.
            case TypeCode.DateTime:
              try
              {
                double d = br.ReadDouble();
                readCount += 8;
                dataRow[col] = DateTime.FromOADate(d);
              }
              catch { }
              break;
            case TypeCode.String:
              {
                Int32 dataSize = br.ReadInt32();
                readCount += 4;
                CheckSize(dataSize, stream.Length - stream.Position);
                dataRow[col] = Encoding.UTF8.GetString(br.ReadBytes(dataSize));
                readCount += dataSize;
                break;
              }
            default:
              throw new Exception("Unknown data type: " + col.DataType.Name);
          }
        }
      }
      catch { }
      dataTable.Rows.Add(dataRow);
      dataTable.AcceptChanges();
    }

    /// <summary>
    /// Depth-first, pre-order search by exact, case-sensitive short name; the first match wins.
    /// </summary>
    private Table R_FindTable(TreeNode root, string tableName)
    {
      if (root.BackTable != null && root.BackTable.SName == tableName) return root.BackTable;

      foreach (TreeNode node in root.Nodes)
      {
        Table bakTable = R_FindTable(node, tableName);
        if (bakTable != null) return bakTable;
      }
      return null;
    }

    /// <summary>
    /// A negative size or one larger than the remaining bytes means the archive is damaged.
    /// </summary>
    private static void CheckSize(long size, long available)
    {
      if (size < 0 || size > available)
        throw new Exception("Data corrupted!");
    }

    /// <summary>
    /// Pre-order walk that adds each node's table before its children's.
    /// </summary>
    private void R_TreeTableList(List<Table> list, TreeNode root)
    {
      if (root.BackTable != null) list.Add(root.BackTable);

      foreach (TreeNode node in root.Nodes)
      {
        R_TreeTableList(list, node);
      }
    }

    /// <summary>
    /// Fills an empty list with every organization visible to the login; a list that already has
    /// firms is left unchanged.
    /// </summary>
    public static void CheckLoadFirms(BakFirms firms)
    {
      if (firms.Count == 0)
      {
        IOrg orgIntf = (IOrg)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IOrg));
        OrgDS orgs = orgIntf.GetOrgListForLogin();
        foreach (OrgDS.OrgShortListRow row in orgs.OrgShortList)
        {
          BakFirm firm = new BakFirm();
          firm.EDRPOU = row.EDRPOU;
          firm.Dept = row.IsDEPTNull() ? string.Empty : row.DEPT;
          firm.Name = row.IsNAMENull() ? string.Empty : row.NAME;
          firms.Add(firm);
        }
      }
    }

    /// <summary>
    /// Writes the header for BackOk or RestOk, then each firm in brackets; AppendLine puts a line
    /// break after each firm, so the first firm shares the header's line.
    /// </summary>
    private void LogEvent(LogEnum logEnum, BakFirms firms)
    {
      StringBuilder message = new StringBuilder();
      switch (logEnum)
      {
        case LogEnum.BackOk:
          message.Append("Створення резервної копії " + (firms.FullBackup ? "ZBF" : "ZBK") + " для підприємств:");
          break;
        case LogEnum.RestOk:
          message.Append("Відновлення резервної копії " + (firms.FullBackup ? "ZBF" : "ZBK") + " підприємств:");
          break;
      }
      foreach (BakFirm firm in firms)
        message.AppendLine("[" + firm + "]");
      Client.Globals.CurrentUserEvent(logEnum, message.ToString());
    }

    /// <summary>
    /// Always returns 0, so callers use the service's last version instead.
    /// </summary>
    private int GetLastVer()
    {
      int ver = 0;
      return ver;
    }

    /// <summary>
    /// Looks at the backup directory from BackupConfig, not at the target file's directory. Only
    /// archives of the kind being made are considered: ZBF for a full backup, ZBK otherwise. The
    /// oldest are pruned to StoreOnlyOfFiles, then free space is checked; a failed check shows the
    /// warning and throws, which CreateThProc stores as the error.
    /// </summary>
    public void Prepare(BakFirms back_firms, bool usePath)
    {
      string dirName;
      byte storCount;
      BackupConfig backupConfig = new BackupConfig();
      dirName = backupConfig.BackupDir;

      ZvitDirInfo di = new ZvitDirInfo(dirName);

      List<FileInfo> zbkFilesInfo = new List<FileInfo>();
      List<FileInfo> zbfFilesInfo = new List<FileInfo>();

      FileInfo[] zbkFi = di.GetFiles("*.ZBK", SearchOption.TopDirectoryOnly);
      FileInfo[] zbfFi = di.GetFiles("*.ZBF", SearchOption.TopDirectoryOnly);

      if (zbkFi != null && !back_firms.FullBackup)
      {
        zbkFilesInfo.AddRange(zbkFi);
      }
      if (zbfFi != null && back_firms.FullBackup)
      {
        zbfFilesInfo.AddRange(zbfFi);
      }

      if (zbkFilesInfo.Count == 0 && zbfFilesInfo.Count == 0) return;

      // ознака створення бекапу лише поточного підприємства
      bool filterOrg = false;
      // When only the current firm is backed up, only single-firm archives of that firm are
      // pruned.
      if (back_firms.Count == 1)
        if (back_firms[0].ORGCODE == Globals.CurrentFirm) filterOrg = true;

      storCount = backupConfig.StoreOnlyOfFiles;
      if (zbfFilesInfo.Count > 0) RemoveRedundantBackups(storCount, zbfFilesInfo, dirName, filterOrg);
      if (zbkFilesInfo.Count > 0) RemoveRedundantBackups(storCount, zbkFilesInfo, dirName, filterOrg);

      if (!CheckFreeSpace(dirName, back_firms.FullBackup, usePath))
      {
        MsgBox.Show(Properties.Resource.FreeSpaceWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        throw new Exception("Резервну копію створити не вдалося.");
      }
    }

    /// <summary>
    /// Sorts readable archives by creation time, oldest first, and deletes the oldest count -
    /// storCount + 1, so after the new archive there are storCount. Example: storCount 5 and 7
    /// archives deletes 3. Unreadable headers are skipped; archives sharing a creation time count
    /// once, and storCount 0 deletes nothing.
    /// </summary>
    public static void RemoveRedundantBackups(byte storCount, List<FileInfo> files_info, string dirName, bool isOnlyOneCurFirm)
    {
      SortedList<DateTime, string> sorted = new SortedList<DateTime, string>();
      foreach (FileInfo fiRemove in files_info)
      {
        Header hdr;
        BakFirms firms;
        string backupFile = Path.Combine(dirName, fiRemove.Name);
        try
        {
          Backup.GetBakInfo(backupFile, out hdr, out firms);
        }
        catch
        {
          continue;
        }
        if (isOnlyOneCurFirm)
        {
          if (!((firms.Count == 1) && (firms[0].EDRPOU == Globals.CurrentFirmEDRPOU))) continue;
        }
        if (!sorted.ContainsKey(fiRemove.CreationTime))
          sorted.Add(fiRemove.CreationTime, backupFile);
      }
      int coutnAll = sorted.Count;
      if (coutnAll == 0) return;
      if (storCount > 0 && coutnAll >= storCount)
        for (int i = 0; i < coutnAll - storCount + 1; i++)
        {
          try { File.Delete(sorted.Values[i]); }
          catch { }
        }
    }

    /// <summary>
    /// The space needed is the database size divided by 2 for a full archive and by 6 otherwise;
    /// for example, a size of 1200 needs 600 or 200. Free space reported as 0 is treated as a query
    /// failure. When the archive and temporary directories share a disk (and, for a remote service,
    /// a machine), twice the need must be strictly exceeded: 1200 free against 2 × 600 fails.
    /// </summary>
    public static bool CheckFreeSpace(string path, bool isFullArch, bool usePath = false)
    {
      string errMsgPrefix = "Backup.CheckFreeSpace(): ";
      string msgGetFreeSpaceError = errMsgPrefix +
        "Помилка отримання вільного місця на диску \"{0}\" системною функцією WinApi.GetDiskFreeSpaceEx().";

      string servName = Environment.MachineName;
      string tempPath = usePath ? path : Globals.GetTempDir;

      // к-сть вільного місця в каталозі:
      UInt64 freeMBOnDiskPath = Globals.GetDiskFreeMB(path);
      if (freeMBOnDiskPath == 0)
      {
        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, msgGetFreeSpaceError, Path.GetPathRoot(path));
        return false;
      }

      // розмір бекапу:
      IBackup backupIntf = (IBackup)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBackup));
      UInt64 needMB = (UInt64)backupIntf.GetDBSize() / (UInt64)(isFullArch ? 2 : 6);

      DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, errMsgPrefix +
        "Create archive in folder \"{0}\" on computer \"{1}\". Free space on disk \"{2}\" - {3} Mb. Need free space - {4} Mb",
        path, servName, Path.GetPathRoot(path), freeMBOnDiskPath, needMB);


      // визначення локального/віддаленого сервісу:
      if (System.Runtime.Remoting.RemotingServices.IsObjectOutOfAppDomain(backupIntf) || backupIntf.GetType().Namespace == "Castle.Proxies")
      {
        // віддалений сервіс:
        IGlobalConfig glbConfig = (IGlobalConfig)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IGlobalConfig));

        tempPath = usePath ? path : glbConfig.TempDir;
        string servNameRem = glbConfig.MachineName;

        UInt64 freeMBOnDiskTemp = glbConfig.GetDiskFreeMB(tempPath);

        string logMsgPrefix = errMsgPrefix + "service - REMOTE on computer \"{0}\", temp path - \"{1}\", free space on disk {2} - {3} Mb";

        string remoteServName = ((IDictionary<string, object>)DMF.Config.DMFEnvironment.CurrEnvironment)["remote_server"].ToString();

        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, logMsgPrefix,
          servNameRem, tempPath, Path.GetPathRoot(tempPath), freeMBOnDiskTemp);


        if (servName == servNameRem && Path.GetPathRoot(path).Equals(Path.GetPathRoot(tempPath), StringComparison.OrdinalIgnoreCase))
        {
          // клієнт і сервіс на одному комп'ютері, а temp і каталог резервних копій на одному диску
          DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, errMsgPrefix +
            "     Client and service computer is the SAME computer. Arch and temp dirs is on the SAME disk, so need double free space on disk {0}: 2 * {1} = {2} Mb",
            Path.GetPathRoot(tempPath), needMB, needMB * 2);

          if (freeMBOnDiskPath <= (ulong)(needMB * 2))
          {
            DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, errMsgPrefix +
             "На диску \"{0}\" не вистачає вільного місця ({1} Mb) для створення тимчасового файлу (папка \"{2}\", розмір файлу - {4} Mb) та резервної копії (папка \"{3}\", розмір файлу - {4} Mb).",
              Path.GetPathRoot(path), freeMBOnDiskPath, tempPath, path, needMB);
            return false;
          }
        }
        else if (!CheckFreeSpace(path, freeMBOnDiskPath, tempPath, freeMBOnDiskTemp, needMB, msgGetFreeSpaceError, errMsgPrefix, remoteServName))
          return false;
      }
      else
      {
        // локальний сервіс:
        string logMsgPrefix = errMsgPrefix + "service - LOCAL, temp path - \"{0}\", disk - \"{1}\" ...";

        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, logMsgPrefix,
          tempPath, Path.GetPathRoot(tempPath));


        if (Path.GetPathRoot(path).Equals(Path.GetPathRoot(tempPath), StringComparison.OrdinalIgnoreCase))
        {
          DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, errMsgPrefix +
            "     Arch and temp dirs is on the SAME disk, so need double free space on disk {0}: 2 * {1} = {2} Mb",
            Path.GetPathRoot(tempPath), needMB, needMB * 2);

          if (freeMBOnDiskPath <= (ulong)(needMB * 2))
          {
            DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, errMsgPrefix +
             "На диску \"{0}\" не вистачає вільного місця ({1} Mb) для створення тимчасового файлу (папка \"{2}\", розмір файлу - {4} Mb) та резервної копії (папка \"{3}\", розмір файлу - {4} Mb).",
              Path.GetPathRoot(path), freeMBOnDiskPath, tempPath, path, needMB);
            return false;
          }
        }
        else
        {

          UInt64 freeMBOnDiskTemp = Client.Globals.GetDiskFreeMB(tempPath);

          DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, errMsgPrefix +
            "     temp path - \"{0}\", free space on disk \"{1}\" - {2} Mb",
            tempPath, Path.GetPathRoot(tempPath), freeMBOnDiskTemp);

          if (!CheckFreeSpace(path, freeMBOnDiskPath, tempPath, freeMBOnDiskTemp, needMB, msgGetFreeSpaceError, errMsgPrefix, ""))
            return false;
        }
      }

      return true;
    }
    /// <summary>
    /// Fails when free space on the temporary disk is reported as 0, or when either disk does not
    /// strictly exceed needMB. In messages, the service name is put in front of the temporary path.
    /// </summary>
    private static bool CheckFreeSpace(string path, ulong freeMBOnDiskPath, string tmpDir, ulong freeMBOnDiskTemp, ulong needMB, string apiErrMsgTmpl, string logMsgPrefix, string zvitSrvName)
    {
      if (freeMBOnDiskTemp == 0)
      {
        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, apiErrMsgTmpl, zvitSrvName + @"\" + Path.GetPathRoot(tmpDir));
        return false;
      }

      if (freeMBOnDiskPath <= needMB)
      {
        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, logMsgPrefix + "На диску \"{0}\" не вистачає вільного місця ({1} Mb) для створення резервної копії (розмір файлу - {2} Mb) у папці \"{3}\".",
          Path.GetPathRoot(path), freeMBOnDiskPath, needMB, path);
        return false;
      }
      if (freeMBOnDiskTemp <= needMB)
      {
        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, logMsgPrefix + "На диску \"{0}\" не вистачає вільного місця ({1} Mb) для створення тимчасового файлу (розмір файлу - {2} Mb) у папці \"{3}\".",
          zvitSrvName + @"\" + Path.GetPathRoot(tmpDir), freeMBOnDiskTemp, needMB, zvitSrvName + @"\" + tmpDir);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Перевірка вільного місця на диску для відновлення з файлу резервної копії
    /// </summary>
    public static string CheckFreeSpaceForRestore(string archFile)
    {
      // Returns null when restore may go ahead and an error text otherwise. Only ZBK archives are
      // measured: their unpacked size must fit in the client's temporary directory. For example,
      // 3,500,000,000 bytes is 3337 MB after the two integer divisions. isFullArch affects only
      // the log.
      string errMsgPrefix = "Backup.CheckFreeSpaceForRestore(): ";

      BackupFileType typeArch;
      bool isFullArch;
      string testStrResult;

      try
      {
        typeArch = BakFileExt.GetTypeByFileName(archFile);

        isFullArch = typeArch == BackupFileType.Server || typeArch == BackupFileType.Zbf ||
          typeArch == BackupFileType.Zbk || typeArch == BackupFileType.FZbk;
      }
      catch (Exception ex)
      {
        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, ex.Message);
        return ex.Message;
      }

      DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, errMsgPrefix +
        "Restore archive from file \"" + archFile + "\" (" + (isFullArch ? "full" : "partial") + ") on computer \"" + Environment.MachineName + "\".");

      if (typeArch == BackupFileType.Zbk)
      {
        TestZipArchive archiveCompressor = new ZvitClientInterface.Backup.TestZipArchive(archFile);

        long unpackSize = archiveCompressor.GetUnpackSize();
        // A negative size means the test failed; its results are joined and returned as the
        // message.
        if (unpackSize < 0)
        {
          testStrResult = string.Join("; ", archiveCompressor.TestResList.Cast<string>());

          DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, testStrResult);

          return testStrResult;
        }


        UInt64 expandFileSizeMb = (ulong)unpackSize / 1024 / 1024;

        // к-сть вільного місця в каталозі:
        string tempPath = Client.Globals.GetTempDir;
        UInt64 freeMBOnDiskTemp = Client.Globals.GetDiskFreeMB(tempPath);

        if (freeMBOnDiskTemp == 0)
        {
          testStrResult = errMsgPrefix + "Помилка отримання вільного місця на диску \"" + Path.GetPathRoot(tempPath) + "\" системною функцією WinApi.GetDiskFreeSpaceEx().";
          DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, testStrResult);
          return testStrResult;
        }

        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, string.Format("{0}   " +
         "RESTORE full archive - need free space for unpacked archive in temp dir on the client. Temp dir - \"{1}\", disk \"{2}\" has {3} Mb free space. Unpacked archive size - {4} Mb.",
         errMsgPrefix, tempPath, Path.GetPathRoot(tempPath), freeMBOnDiskTemp, expandFileSizeMb));

        if (freeMBOnDiskTemp <= expandFileSizeMb)
        {
          DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, string.Format("{0}На диску \"{1}\" не вистачає вільного місця ({2} Mb) для створення тимчасового файлу (розмір файлу - {3} Mb) у папці \"{4}\".",
           errMsgPrefix, Path.GetPathRoot(tempPath), freeMBOnDiskTemp, expandFileSizeMb, tempPath));
          return "Для відновлення даних з резервної копії не вистачає вільного місця на диску. Будь ласка звільніть місце для успішного відновлення даних.";
        }
      }

      return null;
    }

    #region Установка прогресса
    /// <summary>
    /// Steps the main counter by one up to PrgsMax, then reports both bars.
    /// </summary>
    private void NextProgress(OnProgressHandler progress)
    {
      if (progress != null && PrgsCur <= PrgsMax)
      {
        if (PrgsCur < PrgsMax) PrgsCur++;
        progress(PrgsMax, PrgsCur, SecPrgsMax, SecPrgsCur);
      }
    }

    /// <summary>
    /// Reports both bars at their maximum.
    /// </summary>
    private void EndProgress(OnProgressHandler progress)
    {
      if (progress != null) progress(PrgsMax, PrgsMax, SecPrgsMax, SecPrgsMax);
    }
    #endregion Установка прогресса

    /// <summary>
    /// Reads OrgTable, which Restore also passes as orgTbl. Every restored ORG row with a CODE is
    /// registered again after the old entries are deleted.
    /// </summary>
    private void FillRDINPROC(IUpgFromPrev intf, DataTable orgTbl)
    {
      intf.DeleteRDINPROC();
      foreach (DataRow r in OrgTable.Rows)
        if (r["CODE"] != DBNull.Value)
          intf.UpdateRDINPROC(Convert.ToInt64(r["CODE"]));
    }

    /// <summary>
    /// Only in the network realization: lists users whose current organization is among those being
    /// processed and returns false with one line per user. With null firms, any organization in the
    /// login list matches by EDRPOU and case-insensitive DEPT, with null treated as empty.
    /// Otherwise EDRPOU and Dept must be exactly equal.
    /// </summary>
    public static bool CheckConnectedOrg(BakFirms firms, out string blockedOrgLst)
    {
      bool res = true;
      blockedOrgLst = string.Empty;

      if (ResourceLifeTimeManager.IsNetRealization)
      {
        IBlockResource blockResIntf = (IBlockResource)DMF.Config.DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBlockResource));

        List<UserInfo> allUsersInfo = blockResIntf.GetAllUserInfo(Globals.BlockUserID);
        List<string> blockedOrgList = new List<string>();

        OrgDS.OrgShortListDataTable dt = ZvitInterface.ObjHelper.GetOrg.GetOrgListForLogin().OrgShortList;

        foreach (UserInfo userInfo in allUsersInfo)
        {
          if (!string.IsNullOrEmpty(userInfo.orgEDRPOU))
          {
            if (firms == null)
            {
              foreach (DataRow dr in dt)
              {
                string dept = dr.IsNull("DEPT") ? null : (string)dr["DEPT"];
                if ((string)dr["EDRPOU"] == userInfo.orgEDRPOU)
                {
                  if (string.Compare(dept ?? string.Empty, userInfo.orgDEPT ?? string.Empty, true) == 0)
                  {
                    blockedOrgList.Add(
                      $"ЄДРПОУ:'{userInfo.orgEDRPOU}' {(string.IsNullOrEmpty(userInfo.orgDEPT) ? string.Empty : $"Філія: '{userInfo.orgDEPT}' ")}Комп’ютер:'{userInfo.computerName}' Користувач:'{userInfo.userName}'");
                  }
                }
              }
            }
            else
            {
              foreach (BakFirm fi in firms)
              {
                if (fi.EDRPOU == userInfo.orgEDRPOU && fi.Dept == userInfo.orgDEPT)
                {
                  blockedOrgList.Add(string.Format("ЄДРПОУ:'{0}' {1}Комп’ютер:'{2}' Користувач:'{3}'",
                  userInfo.orgEDRPOU, string.IsNullOrEmpty(userInfo.orgDEPT) ? string.Empty : string.Format("Філія: '{0}' ", userInfo.orgDEPT), userInfo.computerName, userInfo.userName));
                  break;
                }
              }
            }
          }
        }

        if (blockedOrgList.Count > 0)
        {
          blockedOrgLst = string.Join("\n", blockedOrgList.ToArray());
          res = false;
        }
      }

      return res;
    }

    /// <summary>
    /// Reads the 4-byte type version of the "header" entry, stores it in the header and returns it;
    /// RestoreAll accepts only 3.
    /// </summary>
    public static int HeaderFromStream(Header header, ZipReader rdr)
    {
      byte[] buff = new byte[4];
      rdr.Read(buff, 0, buff.Length);
      header.BackupTypeVersion = System.BitConverter.ToInt32(buff, 0);

      return header.BackupTypeVersion;
    }

    /// <summary>
    /// Counterpart of HeaderFromStream: writes Header.TYPE_VERSION as 4 bytes.
    /// </summary>
    public static void HeaderToStream(ZipWriter wr)
    {
      byte[] obj;
      obj = BitConverter.GetBytes(Header.TYPE_VERSION);
      wr.Write(obj, 0, obj.Length);
    }

  }
}
