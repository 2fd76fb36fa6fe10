/*
 * Holds the client's process-wide state as static members: the signed-in user, the current
 * organization and the codes derived from it, proxy settings, UI and printing preferences, and
 * folders under the user's application-data directory. Most getters either pass straight through
 * to services resolved from DMFEnvironment (IGlobalConfig, IOrg, IProtect and others) or cache the
 * first answer in a nullable or sentinel field. LoadOrgParams switches the current organization,
 * resets several per-firm caches and ends with LoadSettings, whose stored keys depend on the firm
 * code and EDRPOU. Preference setters persist through SaveSettings when the value changes.
 * DemoMode readers block until SetLicInfoWaitEvent signals that license information is ready.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DMF.Common;
using DMF.Config;
using DMF.Sink.Client;
using ZvitInterface;
using ZvitInterface.Cert;
using ZvitInterface.ExeCryptor;
using ZvitInterface.MessageParsingData;
using ZvitInterface.Utl;
using ZvitShared.Helpers;

namespace ZvitClientInterface.Client
{
    /// <summary>
    /// All members are static, so every form and thread in the process shares one copy of this
    /// state; most fields are read and written without locking, apart from the signer-check caches.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Fallback source for MainForm when no form was assigned directly.
        /// </summary>
        public static IMainWindow MainWindow = null;
        private static Form _MainForm;

        /// <summary>
        /// Callback shape for OnConnectionLost; the bool result lets the handler report whether it
        /// dealt with the lost connection.
        /// </summary>
        public delegate bool FailableMethodInvoker();

        /// <summary>
        /// Starts unsignaled; as a manual-reset event it stays signaled after Set, so every later
        /// WaitOne returns at once instead of consuming the signal.
        /// </summary>
        private static ManualResetEvent _LicInfoWait = new ManualResetEvent(false);

        public const int REPRSTFULLCNT = 500;
        public const int BLINK_INTERVAL = 800;

        /// <summary>
        /// Deny-list used only in PFUArm mode: IsSubSystemEnabled reports any subsystem not listed
        /// here as enabled.
        /// </summary>
        static ZvitInterface.SubSystems[] PFUARM_DISABLED = new ZvitInterface.SubSystems[]{
                    ZvitInterface.SubSystems.Regform,
                    ZvitInterface.SubSystems.Zp,
                    ZvitInterface.SubSystems.Nal,
                    ZvitInterface.SubSystems.Zup,
                    ZvitInterface.SubSystems.Doverenosti,
                    ZvitInterface.SubSystems.Import,
                    ZvitInterface.SubSystems.Pib,
                    ZvitInterface.SubSystems.Notisec,
                    ZvitInterface.SubSystems.SrvSign,
                    ZvitInterface.SubSystems.SrvNal,
                    ZvitInterface.SubSystems.SrvServerNal
            };
        /// <summary>
        /// Releases every thread blocked in WaitLicInfoWaitEvent or the DemoMode getter, now and
        /// for the rest of the process.
        /// </summary>
        public static void SetLicInfoWaitEvent()
        {
            _LicInfoWait.Set();
        }
        /// <summary>
        /// Blocks with no timeout until SetLicInfoWaitEvent has been called at least once.
        /// </summary>
        public static void WaitLicInfoWaitEvent()
        {
            _LicInfoWait.WaitOne();
        }

        /// <summary>
        /// In PFUArm mode only the deny-list counts, so IND or BALANCE are enabled whatever the
        /// firm type. Otherwise the per-firm cases apply and every unlisted subsystem is enabled.
        /// Example: PFUArm false and IsCurrFirmJur false gives IND false, BALANCE false and
        /// BALANCEFOP true.
        /// </summary>
        public static bool IsSubSystemEnabled(ZvitInterface.SubSystems ss)
        {
            if (PFUArm)
                return Array.IndexOf(PFUARM_DISABLED, ss) < 0;
            else
                switch (ss)
                {
                    case ZvitInterface.SubSystems.IND:
                    case ZvitInterface.SubSystems.PFU_EPZ:
                    case ZvitInterface.SubSystems.PFU_ZVIT:
                    case ZvitInterface.SubSystems.BALANCE:
                        // The firm's legal-entity flag is fetched from IOrg on each call, so the
                        // answer follows CurrentFirm without caching.
                        return IsCurrFirmJur;
                    case ZvitInterface.SubSystems.BALANCEFOP:
                        // BALANCE and BALANCEFOP are complementary, so exactly one of them is
                        // enabled outside PFUArm mode.
                        return !IsCurrFirmJur;
                    case ZvitInterface.SubSystems.Regform:
                        return InZvit;
                    case ZvitInterface.SubSystems.Pay:
                        return IsPaySubSystemEnabled;
                }

            return true;
        }

       
        /// <summary>
        /// Constant, so outside PFUArm mode the Pay subsystem always reports enabled.
        /// </summary>
        private static bool IsPaySubSystemEnabled => true;

        private static bool _DemoMode;
        /// <summary>
        /// The getter waits on the license event before reading, so a thread that reads DemoMode
        /// before SetLicInfoWaitEvent runs stays blocked; the setter does not signal the event
        /// itself.
        /// </summary>
        public static bool DemoMode
        {
            get
            {
                _LicInfoWait.WaitOne();
                return _DemoMode;
            }
            set
            {
                _DemoMode = value;
            }
        }

        private static bool _UseSpecOP;
        public static bool UseSpecOP
        {
            get { return _UseSpecOP; }
            set { _UseSpecOP = value; }
        }

        /// <summary>
        /// Asks IProtect on each read whether the current firm may run the module; nothing is
        /// cached, so the result tracks CurrentFirm changes. The next two properties follow the
        /// same pattern for other subsystems.
        /// </summary>
        public static bool CanUseBankStatementsFeatures
        {
            get
            {
                return DMF.Config.DMFEnvironment.GetObject<IProtect>().CanRunModule(Globals.CurrentFirm, ZvitInterface.SubSystems.OMB);
            }
        }
        
        public static bool CanUseMOZ
        {
            get
            {
                return DMF.Config.DMFEnvironment.GetObject<IProtect>().CanRunModule(Globals.CurrentFirm, ZvitInterface.SubSystems.CashRegisters);
            }
        }

        public static bool CanUseSevOvv
        {
            get
            {
                return DMF.Config.DMFEnvironment.GetObject<IProtect>().CanRunModule(Globals.CurrentFirm, ZvitInterface.SubSystems.RepsUSCOff);
            }
        }

        private static int? _GrpContextRes;
        /// <summary>
        /// Measures DpiX once through a Graphics made from a 1x1 bitmap and keeps the integer in
        /// the nullable field; later reads return the cached number even if the display settings
        /// change.
        /// </summary>
        public static int GrpContextRes
        {
            get
            {
                if(_GrpContextRes == null)
                {
                    Graphics g = Graphics.FromImage(new Bitmap(1, 1));
                    _GrpContextRes = (int)g.DpiX;
                    g.Dispose();
                }

                return _GrpContextRes.Value;
            }
        }

        private static bool printDocRek = false;

        /// <summary>
        /// Persists only on an actual change, so assigning the same value does not rewrite the user
        /// configuration; the same guard appears on the other setters that call SaveSettings.
        /// </summary>
        public static bool PrintDocRek
        {
            get
            {
                return printDocRek;
            }
            set
            {
                if (printDocRek != value)
                {
                    printDocRek = value;
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Reads and writes go straight to the global configuration on every access; no local copy
        /// is kept.
        /// </summary>
        public static bool СheckUsrLoginProcess    // процесс проверки подписи при входе 
        {
            get { return GetGCfg().GetCheckUsrLoginProc(); }
            set { GetGCfg().SaveCheckUsrLoginProc(value); }
        }

        private static int _Port = 0;
        
        /// <summary>
        /// Порт для локального взаимодействия
        /// </summary>
        public static int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        private static Guid _PermanentStationId = Guid.Empty;
        /// <summary>
        /// Идентификатор станции. Назначается при запуске программы как станция.
        /// </summary>
        public static Guid PermanentStationId
        {
            get { return _PermanentStationId; }
            set { _PermanentStationId = value; }
        }

        private static bool _DedicatedServiceStarted = false;
        /// <summary>
        /// Была ли запущена в процессе работы программы служба по расписанию.
        /// </summary>
        public static bool DedicatedServiceStarted
        {
            get
            {
                return _DedicatedServiceStarted;
            }
            set
            {
                _DedicatedServiceStarted = value;
            }
        }

        /// <summary>
        /// Backed by the global configuration object rather than the per-user settings written by
        /// SaveSettings.
        /// </summary>
        public static bool NeedSaveBackup
        {
            get
            {
                return GetGCfg().SaveBackup;
            }
            set
            {
                GetGCfg().SaveBackup = value;
            }
        }

        /// <summary>
        /// These four receive flags are plain static fields with no locking; callers coordinate
        /// their use between the interactive and automatic mail-receiving paths.
        /// </summary>
        private static bool _NeedStopRcvMail = false;
        public static bool NeedStopRcvMail
        {
            get { return Globals._NeedStopRcvMail; }
            set { Globals._NeedStopRcvMail = value; }
        }

        private static bool _NeedStopAutoRcvMail = false;
        public static bool NeedStopAutoRcvMail
        {
            get { return Globals._NeedStopAutoRcvMail; }
            set { Globals._NeedStopAutoRcvMail = value; }
        }

        private static bool _InRcvMail = false;
        public static bool InRcvMail
        {
            get { return Globals._InRcvMail; }
            set { Globals._InRcvMail = value; }
        }

        private static bool _InAutoRcvMail = false;
        public static bool InAutoRcvMail
        {
            get { return Globals._InAutoRcvMail; }
            set { Globals._InAutoRcvMail = value; }
        }

        private static bool _OrgHistoryDataReceived = false;
        public static bool OrgHistoryDataReceived
        {
            get { return _OrgHistoryDataReceived; }
            set { _OrgHistoryDataReceived = value; }
        }

        private static bool _ShowNakl = true;
        /// <summary>
        /// Read-only view of a field initialized to true; this class exposes no way to change it.
        /// </summary>
        public static bool ShowNewNakl
        {
            get { return _ShowNakl; }
        }

        /// <summary>
        /// Путь к директории резервного копирования
        /// </summary>
        public static string BackupDir
        {
            // Stored in the global configuration rather than in the per-user settings.
            get
            {
                return GetGCfg().BackupDir;
            }

            set
            {
                GetGCfg().BackupDir = value;
            }
        }

        /// <summary>
        /// Имя основного потока
        /// </summary>
        public static string MainThreadName
        {
            // Set by the startup code; nothing here derives it.
            get;
            set;
        }

        private static int docStateUpdateInterval = 0;

        /// <summary>
        /// ms.
        /// </summary>
        public static int DocStateUpdateInterval
        {
            // Interval in milliseconds; the field starts at 0.
            get { return docStateUpdateInterval; }
            set { docStateUpdateInterval = value; }
        }

        private static string skeyPath = null;

        /// <summary>
        /// The getter turns null into an empty string, but the setter compares against the raw
        /// field, so assigning "" while the field is null counts as a change and triggers
        /// SaveSettings. The value is stored under a key that includes CurrentFirm.
        /// </summary>
        public static string SkeyPath
        {
            get { return skeyPath == null ? string.Empty : skeyPath; }
            set
            {
                if (skeyPath != value)
                {
                    skeyPath = value;
                    SaveSettings();
                }
            }
        }

        private static bool _SaveSignKeyPwd = false;
        public static bool SaveSignKeyPwd
        {
            get { return _SaveSignKeyPwd; }
            set { _SaveSignKeyPwd = value; }
        }

        private static bool hasUpdaterTimer = false;
        public static bool HasUpdaterTimer
        {
            get { return hasUpdaterTimer; }
            set
            {
                if (hasUpdaterTimer != value)
                {
                    hasUpdaterTimer = value;
                    SaveSettings();
                }
            }
        }

        private static bool showGridGroupBy = false;
        public static bool ShowGridGroupBy
        {
            get { return showGridGroupBy; }
            set
            {
                if (showGridGroupBy != value)
                {
                    showGridGroupBy = value;
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Вышел ли пользователь под станцией 
        /// например справочник станцию отправки создает автоматом
        /// нужно для подтверждения документов макетов справочников , чтобы не создавался акт
        /// </summary>
        public static bool IsStation
        {
            get;
            set;
        }

        private static string applicationName;
        public static string ApplicationName
        {
            get { return Globals.applicationName; }
            set { Globals.applicationName = value; }
        }

        private static string docZoomKey;
        /// <summary>
        /// Используется для синхронизации масштабирования во время просмотра файла
        /// </summary>
        public static string DocZoomKey
        {
            get { return Globals.docZoomKey; }
            set { Globals.docZoomKey = value; }
        }

        private static bool _StartRcvMail = false;
        /// <summary>
        /// Если задана последняя дата приема – принимались не исходящие (КВТН) отчетов
        /// </summary>
        public static bool StartRcvMail
        {
            // Plain flag with no persistence; its meaning is set by the code that assigns it.
            get
            {
                return _StartRcvMail;
            }
            set
            {
                _StartRcvMail = value;
            }
        }
        /// <summary>
        /// Отправлять отчеты в бухгалтерию
        /// </summary>
        public static bool SendRepsToMain
        {
            // Each of these main-organization properties calls GetMainOrgParams(CurrentFirm) again
            // on every read, so they always reflect the current firm and cost one service call
            // each.
            get { return DMFEnvironment.GetObject<IOrg>().GetMainOrgParams(CurrentFirm).SendToMain; }
        }

        /// <summary>
        /// Идентификатор почтового обработчика основной организации
        /// </summary>
        public static int MainOrgMailAddr
        {
            get { return DMFEnvironment.GetObject<IOrg>().GetMainOrgParams(CurrentFirm).MainMailAddr; }
        }

        /// <summary>
        /// Подпись - коммуникационный сертификат основной организации
        /// </summary>
        public static string MainOrgXchgCert
        {
            get { return DMFEnvironment.GetObject<IOrg>().GetMainOrgParams(CurrentFirm).XchgCert; }
        }
        
        /// <summary>
        /// Код отдела по зарплате
        /// </summary>
        public static string CurDeptPdr
        {
            get { return DMFEnvironment.GetObject<IOrg>().GetMainOrgParams(CurrentFirm).DeptPdr; }
        }

        /// <summary>
        /// Название отдела по зарплате
        /// </summary>
        public static string CurDeptPdrName
        {
            // Returns an empty string when the department code is empty, when the lookup yields no
            // table or no rows, or when the first row's NAME is null.
            get
            {
                if (!string.IsNullOrEmpty(CurDeptPdr))
                {
                    DataTable dt = DMFEnvironment.GetObject<IRefBook>().GetDictionaryRowHBDEPART(CurrentFirm, CurDeptPdr);
                    if (dt != null && dt.Rows.Count > 0 && !dt.Rows[0].IsNull("NAME"))
                        return dt.Rows[0]["NAME"].ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Отправлять кавытови в бухгалтерию.
        /// </summary>
        public static bool SendKvtToMain
        {
            // Bit 2 of the flags LoadOrgParams reads from CHILDORGSEND. Example: flags 3 makes
            // both this and RcvRepsFromChild true; flags 2 makes only this true.
            get { return (_MainOrgFlags & 2) != 0; }
        }

        /// <summary>
        /// Принимать отчеты от синхронизированных предприятий.
        /// </summary>
        public static bool RcvRepsFromChild
        {
            // Bit 1 of the same flags; with flags 0, or before LoadOrgParams has run, both
            // properties are false.
            get { return (_MainOrgFlags & 1) != 0; }
        }

        public static bool ShowNewRepsInRst
        {
            get
            {
                // Tests one bit of the organization flags fetched anew for the current firm on
                // each read.
                return ((int)DMFEnvironment.GetObject<IOrg>().GetOrgFlags(CurrentFirm) & (int)ZvitInterface.OrgFlags.ShowNewRepsInRst) != 0;
            }
            set
            {
                // Read-modify-write: fetches the current flags, sets or clears only the
                // ShowNewRepsInRst bit and writes the whole set back, so other bits are preserved.
                IOrg io = DMFEnvironment.GetObject<IOrg>();
                ZvitInterface.OrgFlags orf = io.GetOrgFlags(CurrentFirm);
                if (value)
                    orf |= ZvitInterface.OrgFlags.ShowNewRepsInRst;
                else
                    orf &= ~ZvitInterface.OrgFlags.ShowNewRepsInRst;

                io.SetOrgFlags(CurrentFirm, orf);
            }
        }

        private static bool _showchildInPacks = false;
        public static bool ShowChildInPacks
        {
            get { return _showchildInPacks; }
            // Only updates the in-memory field; unlike the neighbouring preferences it is not
            // persisted by SaveSettings and is reloaded per firm in LoadOrgParams.
            set
            {
                if (_showchildInPacks != value)
                    _showchildInPacks = value;
            }
        }

        private static bool fillSigner = false;
        public static bool FillSigner
        {
            get { return fillSigner; }
            set
            {
                if (fillSigner != value)
                {
                    fillSigner = value;
                    SaveSettings();
                }
            }
        }

        private static bool showSigner = false;
        public static bool ShowSigner
        {
            get { return showSigner; }
            set
            {
                if (showSigner != value)
                {
                    showSigner = value;
                    SaveSettings();
                }
            }
        }

        public static Form MainForm
        {
            // Prefers an explicitly assigned form; otherwise falls back to the main window's
            // Win32Window, which yields null through the 'as' cast if that object is not a Form.
            get
            {
                if (_MainForm != null) return _MainForm;
                if (MainWindow != null)
                    return MainWindow.Win32Window as Form;
                return null;
            }
            set { _MainForm = value; }
        }

        /// <summary>
        /// Обработчик события, когда пропадает соединение с сервером БД
        /// </summary>
        public static FailableMethodInvoker OnConnectionLost {get;set;}

        /// <summary>
        /// Обработчик события, когда необходимо снять блокировки
        /// </summary>
        public static System.Windows.Forms.MethodInvoker OnTerminate { get; set; }

        private static string _UserLogin;
        public static string UserLogin
        {
            get { return _UserLogin; }
            set { _UserLogin = value; }
        }

        private static string _UserPwd;
        public static string UserPwd
        {
            get { return _UserPwd; }
            set { _UserPwd = value; }
        }

        private static long _UserID;
        public static long UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        

        private static string _RemoteServer;
        public static string RemoteServer
        {
            get { return _RemoteServer; }
            set { _RemoteServer = value; }
        }

        private static long _CurrentFirm;
        public static long CurrentFirm
        {
            get { return _CurrentFirm; }
            // Resetting the resolved code to -1 makes CurrentFirmResolved fall back to the new
            // firm until someone assigns a resolved code again.
            set
            {
                _CurrentFirm = value;
                _CurrentFirmResolved = -1;
            }
        }

        private static string _CurrentFirmEDRPOU;
        public static string CurrentFirmEDRPOU
        {
            get { return _CurrentFirmEDRPOU; }
            // Action is cleared before the new EDRPOU is stored, so the Action setter snapshots
            // the previous EDRPOU. When the EDRPOU changes, IsActionForCurrentFirm therefore
            // returns false until Action is assigned again.
            set
            {
                Action = "";
                _CurrentFirmEDRPOU = value;
            }
        }

        private static string _CurrentFirmDept;
        public static string CurrentFirmDept
        {
            get { return _CurrentFirmDept; }
            set { _CurrentFirmDept = value; }
        }

        private static string _CurrentFirmName;
        public static string CurrentFirmName
        {
            get { return _CurrentFirmName; }
            set { _CurrentFirmName = value; }
        }

        private static bool _UseShortCurrency;
        public static bool UseShortCurrency
        {
            get { return _UseShortCurrency; }
            set { _UseShortCurrency = value; }
        }

        private static Guid _blockUserID = Guid.Empty;
        public static Guid BlockUserID
        {
            get { return _blockUserID; }
            set { _blockUserID = value; }
        }

        public static bool UseAutoProcPathsDefinedInAppConfig
        {
            get;
            set;
        }

        private static bool? _MergedRstRestrictions;

        /// <summary>
        /// Ограничения действий с обобщенными бланками
        /// значение true отмена отправки для обобщенных бланков
        /// </summary>
        public static bool MergedRstRestrictions
        {
            // The cache holds the inverse of the global MergedDocumentsEditAllow flag: editing
            // allowed means no restrictions.
            get
            {
                if (_MergedRstRestrictions == null)
                {
                    _MergedRstRestrictions = !ObjHelper.GetGlobalConfig.MergedDocumentsEditAllow;
                }

                return _MergedRstRestrictions.Value;
            }
            // Writes the inverted value back to the global configuration and updates the cache
            // together, so the next read does not consult the configuration.
            set
            {
                ObjHelper.GetGlobalConfig.MergedDocumentsEditAllow = !value;
                _MergedRstRestrictions = value;
            }
        }

        private static bool _DelayedRefreshing = false;
        /// <summary>
        /// Включить отложенное обновление в журнале документов
        /// используется при пакетной подписи и пакетной отправке
        /// </summary>
        public static bool DelayedRefreshing
        {
            get { return _DelayedRefreshing; }
            set { _DelayedRefreshing = value; }
        }

        private static long _CurrentFirmResolved = -1;
        /// <summary>
        /// Код организации с учетом связи с основной фирмой (если есть)
        /// </summary>
        public static long CurrentFirmResolved
        {
            // Any value of 0 or below means "not resolved", so the plain CurrentFirm is returned;
            // -1 is the value the CurrentFirm setter leaves behind. Example: resolved 0 and
            // CurrentFirm 12 gives 12.
            get
            {
                if (_CurrentFirmResolved <= 0)
                    return _CurrentFirm;
                return _CurrentFirmResolved;
            }
            set
            {
                _CurrentFirmResolved = value;
            }
        }

        private static List<long> _MainAndChildOrgCodes;
        private static long _LastUsedMainOrgCode = -1;
        /// <summary>
        /// Коды основного и синхронизированных предприятий
        /// </summary>
        public static List<long> MainAndChildOrgCodes
        {
            // The list is rebuilt only when CurrentFirmResolved differs from the code it was last
            // built for, and the cached instance itself is returned to callers.
            get
            {
                if (_LastUsedMainOrgCode != CurrentFirmResolved)
                {
                    // Dictionary keys are organization codes; negative keys are skipped as they
                    // are not organizations to include.
                    Dictionary<int, string> d = DMFEnvironment.GetObject<ZvitInterface.DocFlow.IDFDocParams>().GetSprValues("DEPTS", (int)CurrentFirmResolved);
                    List<long> sl = new List<long>();
                    if (d != null)
                    {
                        foreach (KeyValuePair<int, string> en in d)
                        {
                            if (en.Key < 0)
                                continue;

                            sl.Add(en.Key);
                        }
                    }

                    // Guarantees that the resolved firm, and the current firm when it differs, are
                    // always in the list. Example: keys {-1, 5, 7}, resolved 5, current 9 gives
                    // [5, 7, 9].
                    if (!sl.Contains(CurrentFirmResolved))
                        sl.Add(CurrentFirmResolved);

                    if (CurrentFirm != CurrentFirmResolved && !sl.Contains(CurrentFirm))
                        sl.Add(CurrentFirm);

                    // Recorded after the list is built so the cache key and list stay paired.
                    _LastUsedMainOrgCode = CurrentFirmResolved;

                    _MainAndChildOrgCodes = sl;
                }

                return _MainAndChildOrgCodes;
            }
        }

        public static int SwitchNaklRouteInterval
        {
            get { return _Ctx.SwitchNaklRouteInterval; }
        }

        public static bool SwitchNaklRoute
        {
            get { return _Ctx.SwitchNaklRoute; }
        }

        public static bool AutoProcMailReceiving
        {
            get
            {
                return ((ZvitInterface.CtxBase)_Ctx).AutoProcMailReceiving;
            }
            set
            {
                ((ZvitInterface.CtxBase)_Ctx).AutoProcMailReceiving = value;
            }
        }

        private static bool _ProcPtaxMessages = false;
        public static bool ProcPtaxMessages
        {
            get
            {
                return _ProcPtaxMessages;
            }
            set
            {
                _ProcPtaxMessages = value;
            }
        }

        /// <summary>
        /// Bit flags from the organization row; read by SendKvtToMain and RcvRepsFromChild.
        /// </summary>
        private static short _MainOrgFlags;

        private static ZvitShared.Helpers.Ctx _Ctx;
        public static ZvitShared.Helpers.Ctx Ctx
        {
            get { return _Ctx; }
            set { _Ctx = value; }
        }

        public static bool UseProfiler { get; set; }

        /// <summary>
        /// Тип клиента {Торгова / казна /...}
        /// </summary>
        public static GlobalCfgPrgType PrgType { get { return GetGCfg().PrgType; } }

        private static CfgLang? _Lang;
        /// <summary>
        /// Выбор языка
        /// </summary>
        public static CfgLang Lang
        {
            // Cached on first read and never reset here; when no global configuration is available
            // it defaults to cfgUA.
            get
            {
                if (_Lang == null)
                {
                    if (GetGCfg() != null)
                    {
                        _Lang = GetGCfg().Lang;
                    }
                    else
                    {
                        _Lang = CfgLang.cfgUA;
                    }
                }

                return _Lang.Value;
            }
        }

        /// <summary>
        /// Закон (нормативная база) {Реформа / России / ...}
        /// </summary>
        public static CfgLaw Law { get { return GetGCfg().Law; } }

        public static string GetBuhINN { get { return GetGCfg().BuhINN(_CurrentFirm); } }

        public static bool IsCurrFirmJur
        {
            get
            {
                return ((DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IOrg)) as IOrg).IsOrgJur(CurrentFirm));
            }
        }

        /// <summary>
        /// True only when the INDFOP column converts to exactly 1; null, DBNull or any other number
        /// gives false.
        /// </summary>
        public static bool IsIndFOP
        {
            get
            {
                bool result = false;
                object objIndFOP = (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IOrg)) as IOrg).GetColValueByOrgID("INDFOP", CurrentFirm);
                if (objIndFOP != null && objIndFOP != DBNull.Value)
                {
                    result = Convert.ToInt32(objIndFOP) == 1;
                }
                return result;
            }
        }

        /// <summary>
        /// The only case that returns false is PFUArm mode.
        /// </summary>
        public static bool IsCurrFirmMultisend
        {
            get
            {
                if (PFUArm) return false;
                return true;
            }
        }

        public static int OrgFormPackage
        {
            get { return (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IOrg)) as IOrg).OrgFormPackage(CurrentFirm); }
        }

        public static string GetDirINN { get { return GetGCfg().DirINN(_CurrentFirm); } }

        public static ZvitInterface.ACSKType SignKeyType
        {
            get
            {
                // An Undefined key type stored for the firm is reported as DstU, so callers never
                // see Undefined.
                ZvitInterface.ACSKType acsk_t = GetGCfg().SighKeyType(CurrentFirm);
                if (acsk_t == ZvitInterface.ACSKType.Undefined)
                    acsk_t = ZvitInterface.ACSKType.DstU;
                return acsk_t;
            }
            set
            {
                // Compares against the effective value, so assigning DstU while the stored type is
                // Undefined is treated as no change and nothing is saved.
                if (SignKeyType != value)
                    GetGCfg().SaveKeyType(value, _CurrentFirm);
            }
        }

        public static bool UseOCSP_TSP
        {
            get { return ObjHelper.GetGlobalConfig.UseOcspTsp; }
        }

        public static bool UseGovTSP
        {
            get { return ObjHelper.GetGlobalConfig.GovUseTsp(UserID); }
        }

        public static string TmplDir
        {
            get { return GetGCfg().TmplDir; }
        }

        public static string SVNTmplDir
        {
            get { return GetGCfg().SVNTmplDir; }
        }

        /// <summary>
        /// Куда сохранять фоновые картинки для графиков
        /// </summary>
        public static string GetTempDir
        {
            get
            {
                return System.IO.Path.GetTempPath();
            }
        }

        public static string GetTempFileName
        {
            get
            {
                return System.IO.Path.GetTempFileName();
            }
        }

        /// <summary>
        /// Returns the megabytes available to the calling user, or 0 when the Win32 call fails.
        /// Integer division floors: 5,368,709,120 bytes gives 5120, and 1,572,863 bytes gives 1.
        /// </summary>
        public static UInt64 GetDiskFreeMB(string path)
        {
            UInt64 theBytesAvailable;
            UInt64 u2;
            UInt64 u3;
            if (!WinApi.GetDiskFreeSpaceEx(path, out theBytesAvailable, out u2, out u3))
                return 0;

            return Convert.ToUInt64(theBytesAvailable / (ulong)(1024 * 1024));
        }

        /// <summary>
        /// Разрешено ли редактирование форм в сервере целевых репортов
        /// </summary>
        public static bool EditForm
        {
            get { return GetGCfg().EditForm; }
        }

        public static int WaitCount
        {
            get;
            set;
        }

        public static string SDOCertInn
        {
            get { return GetGCfg().SDOCertInn; }
        }

        public static string SDOAddr
        {
            get { return GetGCfg().SDOAddr; }
        }

        public static string SDOEMail
        {
            get { return GetGCfg().SDOEMail; }
        }

        public static bool UseSdo2
        {
            // Constant true whatever SaveSdo2 stores.
            get { return true; }
        }

        public static void SaveSdo2(bool use)
        {
            GetGCfg().SaveSdo2(use);
        }

        public static bool UseDirectRoute
        {
            get { return GetGCfg().UseDirectRoute; }
        }

        static private string _localstorageDir;
        /// <summary>
        /// Builds a per-installation folder: the assembly path is uppercased, MD5-hashed and
        /// written as 32 hex characters, then appended to the application-data path under
        /// zvit9\localstorage. Uppercasing maps paths that differ only in case to the same folder.
        /// The result is cached after the first call.
        /// </summary>
        static private string GetlocalstorageDir()
        {
            if (string.IsNullOrEmpty(_localstorageDir))
            {
                string directory;
                StringBuilder sb = new StringBuilder();
                Assembly obj = typeof(Globals).Assembly;
                foreach (byte b in ZvitMD5.ComputeHash(Encoding.UTF8.GetBytes(obj.Location.ToUpper())))
                    sb.Append(b.ToString("X2"));
                directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"zvit9\localstorage");
                directory = Path.Combine(directory, sb.ToString());
                // If the folder cannot be created, the user is told and Application.Exit is
                // requested, but execution continues afterward, so the path is still cached and
                // returned.
                try
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", directory) + "\n Відкрийте доступ або змініть користувача на адміністратора \n");

                    System.Windows.Forms.Application.Exit();

                }

                _localstorageDir = directory;
            }

            return _localstorageDir;
        }

        static public string GetLocalStoragePath()
        {
            return GetlocalstorageDir();
        }

        /// <summary>
        /// Subfolder for grid view data; created on demand with the same message-and-exit handling
        /// as the base folder.
        /// </summary>
        static public string GetGridLocalPath()
        {
            string directory = Path.Combine(GetlocalstorageDir(), @"gridview");
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", directory) + "\n Відкрийте доступ або змініть користувача на адміністратора \n");

                System.Windows.Forms.Application.Exit();

            }

            return directory;
        }

        /// <summary>
        /// Subfolder for form view data, with the same on-demand creation and failure handling.
        /// </summary>
        static public string GetFormLocalPath()
        {
            string directory = Path.Combine(GetlocalstorageDir(), @"formview");
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", directory) + "\n Відкрийте доступ або змініть користувача на адміністратора \n");

                System.Windows.Forms.Application.Exit();

            }
            return directory;
        }

        /// <summary>
        /// Settings subfolder; unlike the two above, the existence check sits outside the try, so
        /// only the creation step is guarded.
        /// </summary>
        static public string GetSettingsLocalPath()
        {
            string directory = Path.Combine(GetlocalstorageDir(), @"settings");
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", directory) + "\n Відкрийте доступ або змініть користувача на адміністратора \n");

                    System.Windows.Forms.Application.Exit();

                }

            }


            return directory;
        }

        /// <summary>
        /// Loads the current "Globals" configuration dictionary, overwrites these keys and saves
        /// it, so keys not written here survive. The key path includes the firm code and the
        /// OCSP/TSP flag includes the user ID. Example: firm 42 and user 7 give "SKEYPATH@42" and
        /// "USEOCSP_TSP7".
        /// </summary>
        static public void SaveSettings()
        {
            Dictionary<string, string> nc = UserConfig.GetConfig(typeof(Globals).Name);
            UserConfig.SetParam(nc, "HASUPDATERTIMER", HasUpdaterTimer);
            UserConfig.SetParam(nc, "PRINTDOCREK", PrintDocRek);
            UserConfig.SetParam(nc, "SHOWGRIDGROUPBY", ShowGridGroupBy);
            UserConfig.SetParam(nc, "SKEYPATH" + "@" + CurrentFirm.ToString(), SkeyPath);
            // The value comes from the global configuration, so this records the current setting
            // per user; LoadSettings does not read it back.
            UserConfig.SetParam(nc, "USEOCSP_TSP" + UserID.ToString(), UseOCSP_TSP);

            UserConfig.SetParam(nc, "FILLSIGNER", FillSigner);
            UserConfig.SetParam(nc, "SHOWSIGNER", ShowSigner);

            UserConfig.SetParam(nc, "USESOUND", useSound);

            UserConfig.SaveConfig(typeof(Globals).Name, nc);
        }

        /// <summary>
        /// Reads back the keys SaveSettings writes. Boolean keys use Convert.ToBoolean, which
        /// throws FormatException on text that is not "True" or "False". Because the key path uses
        /// CurrentFirm and CurrentFirmEDRPOU, this runs after LoadOrgParams has set them.
        /// </summary>
        static public void LoadSettings()
        {
            Dictionary<string, string> nc = UserConfig.GetConfig(typeof(Globals).Name);
            string strVal;

            UserConfig.GetParam(nc, "HASUPDATERTIMER", out strVal);
            if (!string.IsNullOrEmpty(strVal))
            {
                hasUpdaterTimer = Convert.ToBoolean(strVal);
            }
            else
            {
                // With no stored value, the updater timer defaults to on except when InZvit is
                // true; in that case the field keeps whatever it held before.
                if (!InZvit)
                {
                    hasUpdaterTimer = true;
                }
            }

            UserConfig.GetParam(nc, "PRINTDOCREK", out strVal);
            if (!string.IsNullOrEmpty(strVal))
            {
                printDocRek = Convert.ToBoolean(strVal);
            }

            UserConfig.GetParam(nc, "SHOWGRIDGROUPBY", out strVal);
            if (!string.IsNullOrEmpty(strVal))
            {
                showGridGroupBy = Convert.ToBoolean(strVal);
            }

            // Tries the firm-code key first and falls back to the older key built from "SKEYPATH"
            // plus EDRPOU with no separator. A path that is found is assigned to the field
            // directly, so no save is triggered; an empty result leaves the previous path
            // unchanged.
            UserConfig.GetParam(nc, "SKEYPATH" + "@" + CurrentFirm.ToString(), out strVal);

            if (string.IsNullOrEmpty(strVal) && !string.IsNullOrEmpty(CurrentFirmEDRPOU))
            {
                UserConfig.GetParam(nc, "SKEYPATH" + CurrentFirmEDRPOU, out strVal);
            }

            if (!string.IsNullOrEmpty(strVal))
            {
                skeyPath = strVal;
            }

            // The stored ShowSigner text is captured before FillSigner is assigned, because that
            // setter may call SaveSettings, which writes the in-memory ShowSigner value back to
            // the store.
            string showSigner;
            UserConfig.GetParam(nc, "SHOWSIGNER", out showSigner);
            UserConfig.GetParam(nc, "FILLSIGNER", out strVal);
            if (!string.IsNullOrEmpty(strVal))
            {
                // FillSigner and ShowSigner go through their property setters, so loading a value
                // different from the in-memory one immediately saves the settings again; a missing
                // key resets them to false.
                FillSigner = Convert.ToBoolean(strVal);
            }
            else
            {
                FillSigner = false;
            }
            if (!string.IsNullOrEmpty(showSigner))
            {
                ShowSigner = Convert.ToBoolean(showSigner);
            }
            else
            {
                ShowSigner = false;
            }

            bool l;
            // Applied only when the key exists and parses; otherwise the in-memory UseSound stays
            // as it was.
            if (UserConfig.GetParam(nc, "USESOUND", out strVal) && bool.TryParse(strVal, out l))
			{
                useSound = l;
            }
        }

        static IGlobalConfig _GlobalConfig = null;
        /// <summary>
        /// Resolves the service from the provider on every call and also stores it in the field;
        /// the 'as' cast gives null when the service is absent or of another type, which Lang and
        /// InteropMode check for.
        /// </summary>
        static private IGlobalConfig GetGCfg()
        {
            _GlobalConfig = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(ZvitInterface.IGlobalConfig)) as IGlobalConfig;
            return _GlobalConfig;
        }

        public static DateTime WorkDateBeg
        {
            get
            {
                return GetGCfg().GetWorkDateBeg(CurrentFirm);
            }
        }

        public static int FetchRowCntRNN
        {
            get
            {
                return ObjHelper.GetNakl.GetFetchRowCntRNN(CurrentFirm);
            }
        }

        /// <summary>
        /// Outside InZvit this is always false. Otherwise send_partner_ifreg must be present as a
        /// single non-null value greater than 0.
        /// </summary>
        public static bool SendPartnerIfReg
        {
            get
            {
                if (!InZvit) return false;

                bool result = false;
                object[] retval = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "send_partner_ifreg" });
                if (retval != null && retval.Length == 1 && retval[0] != null && retval[0] != DBNull.Value)
                {
                    result = Convert.ToInt32(retval[0]) > 0;
                }

                return result;
            }
        }

        public static bool PrintSignImages
        {
            get { return GetCheckerField("PRINTIMGSIGN"); }
        }

        public static bool PrintStampImages
        {
            get { return GetCheckerField("PRINTIMGSTAMP"); }
        }

        public static bool PrintNamePartner
        {
            get { return GetCheckerField("PRINTNAMEPARTNER"); }
        }

        /// <summary>
        /// Reads one organization field for the current firm; any nonzero number means true and
        /// DBNull means false. The three print-image properties above share it.
        /// </summary>
        private static bool GetCheckerField(string fieldName)
        {
            object[] localOrgParams =
                ObjHelper.GetOrg.GetOrgFieldsByCode(
                CurrentFirm,
                new string[] { fieldName });

            bool result = false;
            if ((localOrgParams[0] != DBNull.Value) && (Convert.ToInt16(localOrgParams[0]) != 0))
            {
                result = true;
            }

            return result;
        }

        public static bool AllowGrpReject
        {
            get
            {
                object[] o = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "ALLOWGRPREJECT" });
                // Also treats a null or empty result array as false.
                return (o != null && o.Length > 0 && o[0] != DBNull.Value && Convert.ToInt16(o[0]) != 0);
            }
        }

        private static bool? _LowEDKPriority;
        public static bool LowEDKPriority
        {
            // Loaded once and not keyed to the firm, so changing CurrentFirm does not refresh it;
            // the setter replaces the cached value directly.
            get
            {
                if(_LowEDKPriority == null)
                {
                    _LowEDKPriority = ObjHelper.GetOrg.CanEditExternallySyncedPartner(CurrentFirm);
                }

                return _LowEDKPriority.Value;
            }
            set
            {
                _LowEDKPriority = value;
            }
        }

        /// <summary>
        /// Cache for NNCheckSigner keyed by firm code: the flag, the firm it was computed for, and
        /// the main-organization code and EDRPOU that SignerChecker passes on.
        /// </summary>
        private static bool _NNCheckSignerVal;
        private static long _NNCheckSignerOrg = 0;
        private static long _NNCheckSignerIdOrgMain;
        private static string _NNCheckSignerEDRPOUOrgMain;

        public static bool NNCheckSigner
        {
            get
            {
                // Double-checked: the cheap comparison skips the lock on the usual path, and the
                // second comparison inside the lock stops two threads from loading the same firm
                // twice.
                if (_NNCheckSignerOrg != CurrentFirm)
                {
                    lock (typeof(Globals))
                    {
                        if (_NNCheckSignerOrg != CurrentFirm)
                        {
                            object[] oy = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "NNSIGNERCHECK" });//CF

                            if (oy[0] != DBNull.Value && Convert.ToInt16(oy[0]) != 0)
                            {
                                _NNCheckSignerVal = true;
                            }
                            else
                            {
                                _NNCheckSignerVal = false;
                            }

                            // The current firm is the default signer identity, replaced below only
                            // when ORGMAIN points at an organization with a non-empty EDRPOU.
                            _NNCheckSignerIdOrgMain = CurrentFirm;//CF
                            _NNCheckSignerEDRPOUOrgMain = CurrentFirmEDRPOU;//CF

                            // Example: firm 10 whose ORGMAIN is 3, and organization 3 has an
                            // EDRPOU, leaves code 3 and that EDRPOU in the cache; if organization
                            // 3 has no EDRPOU, firm 10 and its own EDRPOU remain.
                            object[] orm = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "ORGMAIN" });//CF
                            if (orm != null && orm.Length > 0 && orm[0] != null && orm[0] != DBNull.Value)
                            {
                                long mc = Convert.ToInt64(orm[0]);
                                orm = ObjHelper.GetOrg.GetOrgFieldsByCode(mc, new string[] { "EDRPOU" });
                                if (orm != null && orm.Length > 0 && orm[0] != null && orm[0] != DBNull.Value && orm[0].ToString().Length > 0)
                                {
                                    _NNCheckSignerIdOrgMain = mc;
                                    _NNCheckSignerEDRPOUOrgMain = orm[0].ToString();
                                }
                            }

                            // The firm key is written last, so the outer check only matches once
                            // all the cached values above belong to this firm.
                            _NNCheckSignerOrg = CurrentFirm;
                        }
                    }
                }
                return _NNCheckSignerVal;
            }
        }

        private static bool _RTFSignerVal;
        private static long _RTFCheckSignerOrg = 0;
        public static bool RTFCheckSigner
        {
            get
            {
                // The check and load happen inside one lock without a second check, so concurrent
                // first reads may each load the value; the setter pins a value to the current firm
                // until CurrentFirm changes.
                if (_RTFCheckSignerOrg != CurrentFirm)
                {
                    lock (typeof(Globals))
                    {
                        object[] oy = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "RTFSIGNERCHECK" });
                        _RTFSignerVal = (oy[0] != DBNull.Value && Convert.ToInt16(oy[0]) != 0) ? true : false;
                        _RTFCheckSignerOrg = CurrentFirm;
                    }
                }
                return _RTFSignerVal;
            }

            set
            {
                lock (typeof(Globals))
                {
                    _RTFSignerVal = value;
                    _RTFCheckSignerOrg = CurrentFirm;
                }
            }
        }

        private static bool _RROSignerVal;
        private static long _RROCheckSignerOrg = 0;
        public static bool RROCheckSigner
        {
            get
            {
                // Same per-firm caching as RTFCheckSigner, using the RROSIGNERCHECK field.
                if (_RROCheckSignerOrg != CurrentFirm)
                {
                    lock (typeof(Globals))
                    {
                        object[] oy = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "RROSIGNERCHECK" });//CF
                        _RROSignerVal = (oy[0] != DBNull.Value && Convert.ToInt16(oy[0]) != 0) ? true : false;
                        _RROCheckSignerOrg = CurrentFirm;//CF
                    }
                }

                return _RROSignerVal;
            }

            set
            {
                lock (typeof(Globals))
                {
                    _RROSignerVal = value;
                    _RROCheckSignerOrg = CurrentFirm;
                }
            }
        }

        public static ZvitInterface.SignerChecker SignerChecker
        {
            get
            {
                // Reading NNCheckSigner first also refreshes the cached main-organization code and
                // EDRPOU used by the constructor call below; null means no signer check applies.
                if (NNCheckSigner == false) return null;
                return new ZvitInterface.SignerChecker(_NNCheckSignerIdOrgMain, _NNCheckSignerEDRPOUOrgMain);
            }
        }

        public static bool AutoImportRTFTmpl
        {
            get
            {
                bool result = false;
                object[] retval = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "RTFTMPLAUTOIMP" });
                // True only when exactly one non-null value greater than 0 comes back.
                if (retval != null && retval.Length == 1 && retval[0] != null && retval[0] != DBNull.Value)
                {
                    result = Convert.ToInt32(retval[0]) > 0;
                }

                return result;
            }
        }

        public static bool BinarizeSignImages
        {
            get
            {
                object[] oy = ObjHelper.GetOrg.GetOrgFieldsByCode(CurrentFirm, new string[] { "BINARIZEIMG" });
                // Only the value 1 turns binarization on; for example 2 gives false even though it
                // is nonzero.
                return (oy != null && oy.Length > 0 && oy[0] != DBNull.Value && Convert.ToInt16(oy[0]) == 1) ? true : false;
            }
        }

        public static bool UseDirectConnection
        {
            get
            {
                return GetGCfg().UseDirectConnection;
            }
        }

        private static int _DMODE = -1;
        public static bool DMODE
        {
            get
            {
                // Tri-state cache: -1 means not computed, 1 true and 0 false. It is true when the
                // firm's enabled modules include SrvServerNal or the interop mode is im1C.
                if (_DMODE == -1)
                {
                    if ((DMFEnvironment.GetObject<IProtect>().GetEnabledModules(CurrentFirm).Contains((int)ZvitInterface.SubSystems.SrvServerNal)) || InteropMode == PrgInteropMode.im1C)
                    {
                        _DMODE = 1;
                    }
                    else
                    {
                        _DMODE = 0;
                    }
                }
                return _DMODE==1;
            }

            set
            {
                // Assigning false only clears the cache so the next read recomputes; assigning
                // true has no effect. LoadOrgParams uses this to force a recompute for the new
                // firm.
                if (!value) _DMODE = -1;
            }
        }

        private static bool? _inZvit;
        /// <summary>
        /// Cached after the first successful evaluation. A RetryException passes through and a
        /// socket error is wrapped in RetryException, so callers can retry. Any other exception
        /// leaves the cache empty, this call returns false, and the next read tries again.
        /// </summary>
        public static bool InZvit
        {
            get
            {
                if (_inZvit != null && null != _inZvit)
                {
                    return _inZvit.Value;
                }

                try
                {
                    // Depends on DMODE, but the cached answer is not cleared when LoadOrgParams
                    // resets DMODE.
                    _inZvit = GetGCfg().InZvit && DMODE;
                }
                catch (RetryException)
                {
                    throw;
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    throw new RetryException(ex);
                }
                catch (Exception)
                {
                }

                if (_inZvit==null || null == _inZvit)
                {
                    return false;
                }

                return _inZvit.Value;
            }
        }

        public static bool NewDocExchangeRules
        {
            get
            {
                return false;
            }
        }

        public static bool EnableDesign
        {
            get
            {
                return GetGCfg().EnableDesign;
            }
        }

        private static PrgInteropMode? _InteropMode;
        /// <summary>
        /// Режим взаимодействия с клиентом
        /// </summary>
        public static PrgInteropMode InteropMode
        {
            // Unified auto-processing forces imMedoc regardless of the cache; otherwise the first
            // successful result is cached for later reads.
            get
            {

                if (Ctx != null && Ctx.IsUnifiedAutoProc)
                {
                    return PrgInteropMode.imMedoc;
                }

                if (_InteropMode != null)
                {
                    return _InteropMode.Value;
                }

                try
                {
                    // Placeholder set before the configuration is read; if that read throws
                    // anything other than a RetryException or socket error, the placeholder im1C
                    // stays cached and is returned.
                    _InteropMode = PrgInteropMode.im1C;

                    if (GetGCfg() == null)
                    {
                        _InteropMode = PrgInteropMode.imMedoc;
                        return PrgInteropMode.imMedoc;
                    }

                    _InteropMode = GetGCfg().InteropMode;

                }
                catch (Exception e)
                {
                    if (e is RetryException)
                        throw e;

                    // On a socket error the mode is taken from the local client configuration's
                    // 'mode' setting: "1C" in any letter case gives im1C, and anything else,
                    // including a missing node, gives imMedoc.
                    if (e is System.Net.Sockets.SocketException)
                    {
                        try
                        {
                            XmlNode xn = ZvitConfig.GetEzvitClientConfig().SelectSingleNode(@"//setting[@name='mode']/value");
                            string strVal = xn?.InnerText;
                            if (!string.IsNullOrEmpty(strVal) && strVal.ToUpper() == "1C")
                            {
                                _InteropMode = PrgInteropMode.im1C;
                            }
                            else
                            {
                                _InteropMode = PrgInteropMode.imMedoc;
                            }

                        }
                        catch (Exception x)
                        {
                           Console.WriteLine(x);
                           throw;
                        }
                    }

                }

                return _InteropMode.Value;
            }

            set
            {
                _InteropMode = value;
            }
        }

        public static string PrgName
        {
            get
            {
                // The unified auto-processing name takes precedence over both the configured name
                // and the PFU caption.
                if (Ctx != null && Ctx.IsUnifiedAutoProc)
                {
                    return "MEDOC";
                }
                else if (!PFUArm)
                    return GetGCfg().PrgName;
                else
                    return PrgResource.PFUArmCaption;
            }
        }

        public static string PrgNameEng
        {
            get
            {
                // The inner else pairs with the InteropMode test: outside PFUArm, im1C gives the
                // Zvit resource and any other mode gives Medoc; PFUArm always gives the PFUArm
                // resource.
                if (!PFUArm)
                    if (InteropMode != PrgInteropMode.im1C)
                        return PrgResource.Medoc;
                    else
                        return PrgResource.Zvit;
                else
                    return PrgResource.PFUArm;
            }
        }

        public static string PrgNameWithVersion
        {
            get
            {
                // ARArm is checked before PFUArm, so an office-mode install shows its caption even
                // if PFUArm is also set.
                if (ARArm)
                    return PrgResource.ARArmCaption;

                if (!PFUArm)
                    return GetGCfg().PrgNameWithVersion;
                else
                    return PrgResource.PFUArmCaption + " " + GetGCfg().Version;
            }
        }

        private static string _prgVer = null;
        public static string PrgVersion
        {
            get
            {
                // Both version strings are cached on first read for the rest of the process.
                if (_prgVer == null)
                {
                    _prgVer = GetGCfg().Version;
                }
                return _prgVer;
            }
        }

        private static string _prgVerRaw = null;
        public static string PrgVersionRaw
        {
            get
            {
                if (_prgVerRaw == null)
                {
                    _prgVerRaw = GetGCfg().VersionRaw;
                }
                return _prgVerRaw;
            }
        }

        public static string DBVersionRaw
        {
            get
            {
                return GetGCfg().DBVersionRaw;
            }
        }

        public static bool CheckVersion
        {
            get
            {
                // Returns true when either side is empty after trimming; otherwise compares
                // ordinally and exactly. Example: "1.2 " against "1.2" matches, while "1.2"
                // against "1.20" does not.
                string knownPrg = PrgVersionRaw.Trim();
                string knownDB = DBVersionRaw.Trim();
                if (string.IsNullOrEmpty(knownPrg) || string.IsNullOrEmpty(knownDB))
                {
                    return true;
                }
                return string.CompareOrdinal(knownPrg, knownDB) == 0;
            }
        }

        /// <summary>
        /// Logs a document-copy event for the source card. The text joins the period name,
        /// character code, document or form name and card number and date, separated by two spaces.
        /// Any failure while building the text leaves it empty, but the event is still logged.
        /// </summary>
        static public void CopyEventDoc(long cardCodeSrcDoc)
        {
            IJournalEvents _journalEventsApi =
                 (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IJournalEvents)) as IJournalEvents);

            string contentstr = string.Empty;

            try
            {
                ZvitData.RepDS.CARDFULLRow dr = ObjHelper.GetReps.GetCardByCardId(cardCodeSrcDoc, false)[0];
                string chrcode = string.Empty;
                // Cards with FORM equal to 0 take their character code from the RTF service; all
                // others use the reports service.
                if (!dr.IsFORMNull() && dr.FORM == 0)
                {
                    chrcode = ObjHelper.GetRTFs.GetCharcodeByCardcode(cardCodeSrcDoc);
                }
                else
                {
                    chrcode = ObjHelper.GetReps.GetCHARCODEByCardCode(cardCodeSrcDoc);
                }
                string body = string.Empty;
                // DOCNAME wins; the form's NAME is looked up only when DOCNAME is null and FORM is
                // set.
                if (!dr.IsDOCNAMENull())
                {
                    body = dr.DOCNAME;
                }
                else if (!dr.IsFORMNull())
                {
                    DataTable ft = ObjHelper.GetReps.GetFormByCODE((int)dr.FORM);

                    if (ft != null && ft.Rows.Count > 0 && !ft.Rows[0].IsNull("NAME"))
                        body = ft.Rows[0]["NAME"].ToString();
                }

                contentstr = PeriodInfo.GetPeriodAnsiName(dr.PERDATE, (ZvitInterface.EPeriodType)dr.PERTYPE, true) + "  " + chrcode + "  " + body + "  " + ObjHelper.GetRTFs.GetRDCardNumDate(cardCodeSrcDoc);
            }
            catch
            {
                contentstr = string.Empty;
            }

            _journalEventsApi.CurrentEvent(LogEnum.reDocCopy, contentstr, Globals.UserID, Environment.MachineName, Globals.CurrentFirm, null);

        }

        /// <summary>
        /// These helpers log through IJournalEvents with the current user and machine name; this
        /// overload attaches the current firm and no card.
        /// </summary>
        static public void CurrentEvent(LogEnum evenType, string evenText)
        {
            IJournalEvents journalEventsApi = (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IJournalEvents)) as IJournalEvents);
            journalEventsApi.CurrentEvent(evenType, evenText, _UserID, Environment.MachineName, _CurrentFirm, null);

        }

        static public void CurrentEvent(LogEnum evenType, string evenText, long cardCode)
        {
            IJournalEvents journalEventsApi = (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IJournalEvents)) as IJournalEvents);
            journalEventsApi.CurrentEvent(evenType, evenText, _UserID, Environment.MachineName, _CurrentFirm, cardCode);
        }


        /// <summary>
        /// Passes null for the firm so the event is tied to the user only.
        /// </summary>
        static public void CurrentUserEvent(LogEnum evenType, string evenText)
        {
            IJournalEvents journalEventsApi = (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IJournalEvents)) as IJournalEvents);
            journalEventsApi.CurrentEvent(evenType, evenText, _UserID, Environment.MachineName, null, null);
        }

        /// <summary>
        /// Keeps a local copy of a help file in the "help" folder beside the assembly. The local
        /// creation time and size, both null when the file is absent, are sent to the configuration
        /// service. When content comes back, the file is overwritten and its creation time set to
        /// the returned time; the full local path is returned in every case.
        /// </summary>
        public static string RequestHelpFile(string fileName)
        {
            DateTime?
              localFileCreationTime =
                null;

            long?
               localFileSize = null;

            fileName = Path.Combine(
                Path.Combine(Path.GetDirectoryName(typeof(Globals).Assembly.Location), "help"), fileName);

            if (File.Exists(fileName))
            {
                FileInfo fi = new FileInfo(fileName);
                localFileCreationTime = fi.CreationTime;
                localFileSize = fi.Length;
            }

            byte[] fileContent = null;
            (fileContent, localFileCreationTime) 
                = (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IGlobalConfig)) as IGlobalConfig)
                .RequestHelpFile(fileName, ref localFileCreationTime, localFileSize);

            if (fileContent != null)
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    fs.Write(fileContent, 0, fileContent.Length);
                }

                System.IO.File.SetCreationTime(fileName, localFileCreationTime.Value);
            }

            return fileName;
        }

        /// <summary>
        /// Looks up the home address of the "Main" window type in the freshly requested help file
        /// and cuts it just after its last colon. Example: "…help.chm::/index.htm" becomes
        /// "…help.chm::". A home string whose only colon is its first character, or that has none,
        /// is returned unchanged.
        /// </summary>
        public static string RequestHelpFileUrl(string fileName)
        {
            string result = string.Empty;
            fileName = RequestHelpFile(fileName);

            HHInterop.HH_WINTYPE HHWinType = default(HHInterop.HH_WINTYPE);
            HHInterop.HtmlHelp_GetWinType(0, fileName + ">Main", ref HHWinType);

            int n1 = HHWinType.pszHome.LastIndexOf(':');
            if (n1 > 0)
            {
                if (HHWinType.pszHome[n1 + 1] == ':')
                    n1 = n1 + 1;
                result = HHWinType.pszHome.Substring(0, n1 + 1);
            }
            else
                result = HHWinType.pszHome;

            return result;
        }

        private static bool? _ModernView;
        public static bool ModernView
        {
            // Cached on first read: it needs the configuration flag, no PFUArm mode, and an
            // interop mode other than im1C.
            get
            {
                if (_ModernView == null)
                {
                    IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                    _ModernView = globalConfig.ModernView && !PFUArm && !(InteropMode == PrgInteropMode.im1C);
                }

                return _ModernView.Value;
            }
        }

        private static bool? _pfuArm;
        public static bool PFUArm
        {
            // Read once from the global configuration and kept for the process lifetime; many
            // other members branch on it.
            get
            {
                if (_pfuArm == null)
                {
                    IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                    _pfuArm = globalConfig.PFUArm;
                }

                return _pfuArm.Value;
            }
        }

        public static bool ARArm
        {
            // Not cached; a missing global configuration counts as false.
            get
            {
                IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                if (globalConfig == null || !globalConfig.IsUSCCertReqOffice)
                    return false;

                return true;
            }
        }

        private static string _ProxyLogin;
        public static string ProxyLogin
        {
            get { return _ProxyLogin; }
            set { _ProxyLogin = value; }
        }

        private static string _ProxyPwd;
        public static string ProxyPwd
        {
            get { return _ProxyPwd; }
            set { _ProxyPwd = value; }
        }

        private static string _ProxyDomain;
        public static string ProxyDomain
        {
            get { return _ProxyDomain; }
            set { _ProxyDomain = value; }
        }

        private static bool _IsSplitLogin = false;
        /// <summary>
        /// Используем ли в Proxy пользователь разделить на домен и логин
        /// </summary>
        public static bool IsSplitLogin
        {
            get { return _IsSplitLogin; }
            set { _IsSplitLogin = value; }
        }

        private static bool? _ShowAllUsersEventsInJournal;
        public static bool ShowAllUsersEventsInJournal
        {
            get
            {
                // Cached for the user ID current at first read; true only when a user row exists
                // and SHOWALLEVENTS is non-null and nonzero.
                if (_ShowAllUsersEventsInJournal == null)
                {
                    ZvitData.UsersDS.UserDataTable dt = ObjHelper.GetUser.GetUserData((int)_UserID);
                    _ShowAllUsersEventsInJournal = dt.Count > 0 && !dt[0].IsSHOWALLEVENTSNull() && dt[0].SHOWALLEVENTS != 0;
                }

                return _ShowAllUsersEventsInJournal.Value;
            }

            set
            {
                _ShowAllUsersEventsInJournal = value;
            }
        }
        private static ZvitInterface.ProxyUsageVariant _UseProxy;
        public static ZvitInterface.ProxyUsageVariant UseProxy
        {
            get { return _UseProxy; }
            set { _UseProxy = value; }
        }

        private static string _ProxyUrl;
        public static string ProxyUrl
        {
            get { return _ProxyUrl; }
            set { _ProxyUrl = value; }
        }

        public static string ProxyAuthDomain
        {
            // Returns the domain part that Utils splits out of the proxy login, or null when the
            // login cannot be split.
            get
            {
                string login, domain;
                if (Utils.GetDomainUserLoginPair(_ProxyLogin, out login, out domain))
                    return domain;

                return null;
            }
        }

        private static ZvitInterface.ProxyAuthType _ProxyAuthType;
        public static ZvitInterface.ProxyAuthType ProxyAuthType
        {
            get { return _ProxyAuthType; }
            set { _ProxyAuthType = value; }
        }

        public static string SMSGateEMail
        {
            get { return "_sms_@sms-gateway.example"; }
        }

        /// <summary>
        /// запись информации по фирме
        /// </summary>
        /// <param name="orgCode">код фирмы</param>
        static public void LoadOrgParams(long orgCode)
        {
            // Switches the current organization: clears the main-organization cache, reads the org
            // row, sets CurrentFirm (which resets the resolved code) and EDRPOU (which clears
            // Action), and loads flags, the proxy settings from the user row and display options.
            // LoadSettings runs last because its keys depend on the new firm code and EDRPOU.
            IOrg localOrg = DMFEnvironment.GetObject<IOrg>();
            _MainOrg = null;
            ZvitData.OrgDS.ORGRow ordr = localOrg.GetOrgByCode(orgCode).ORG[0];

            CurrentFirm = orgCode;

            CurrentFirmEDRPOU = ordr.IsEDRPOUNull() ? string.Empty : ordr.EDRPOU;
            CurrentFirmDept = ordr.IsDEPTNull() ? string.Empty : ordr.DEPT;
            CurrentFirmName = ordr.IsSHORTNAMENull() ? string.Empty : ordr.SHORTNAME;

            // SHORTNAME is preferred; the full NAME is used only when the short one is null or
            // empty.
            if (string.IsNullOrEmpty(CurrentFirmName))
            {
                CurrentFirmName = ordr.IsNAMENull() ? string.Empty : ordr.NAME;
            }

            _MainOrgFlags = ordr.IsCHILDORGSENDNull() ? (short)0 : ordr.CHILDORGSEND;
            _ProcPtaxMessages = ordr.IsPROCPTAXNull() || ordr.PROCPTAX == 0 ? false : true;

            // Clears the DMODE cache so it is recomputed for the new firm's modules.
            DMODE = false;

            if (!PFUArm)
            {
                SaveSignKeyPwd = ZvitInterface.ObjHelper.GetOrg.CheckSavePwdForEnciph(CurrentFirm, UserID);
            }

            ShowChildInPacks = ZvitInterface.ObjHelper.GetOrg.GetShowChildInPacks(CurrentFirm, UserID);

            // When the column is null, UseShortCurrency keeps the value left by the previous
            // organization.
            if (!ordr.IsUSESHORTCURRENCYNull())
                UseShortCurrency = ordr.USESHORTCURRENCY >= 1;

           ZvitData.UsersDS.UserDataTable usertableAdapter = DMFEnvironment.GetObject<IUser>().GetUserData((int)_UserID);
            if (usertableAdapter != null && usertableAdapter.Rows.Count > 0)
            {
                if (!usertableAdapter[0].IsPXURLNull())
                    _ProxyUrl = usertableAdapter[0].PXURL;
                else
                    _ProxyUrl = null;

                // Without an explicit PX value, having a proxy URL selects Global usage and no URL
                // selects DoNotUse.
                if (usertableAdapter[0].IsPXNull())
                {
                    _UseProxy = string.IsNullOrEmpty(_ProxyUrl) ?
                        ZvitInterface.ProxyUsageVariant.DoNotUse : ZvitInterface.ProxyUsageVariant.Global;
                }
                else
                    _UseProxy = (ZvitInterface.ProxyUsageVariant)usertableAdapter[0].PX;

                if (!usertableAdapter[0].IsPXLOGINNull())
                    _ProxyLogin = usertableAdapter[0].PXLOGIN;
                else
                    _ProxyLogin = string.Empty;

                if (!usertableAdapter[0].IsPXPWDNull())
                    _ProxyPwd = usertableAdapter[0].PXPWD;
                else
                    _ProxyPwd = string.Empty;

                if (usertableAdapter[0].IsPXDOMAINNull())
                {
                    _ProxyDomain = string.Empty;
                }
                else
                {
                    _ProxyDomain = usertableAdapter[0].PXDOMAIN;
                }

                // A null SPLITLOGIN counts as splitting, just like the value 1.
                _IsSplitLogin = usertableAdapter[0].IsSPLITLOGINNull() ||
                   usertableAdapter[0].SPLITLOGIN == 1;

                if (!usertableAdapter[0].IsAUTHTYPENull())
                {
                    try
                    {
                        _ProxyAuthType = (ZvitInterface.ProxyAuthType)usertableAdapter[0].AUTHTYPE;
                    }
                    catch
                    {
                        _ProxyAuthType = ZvitInterface.ProxyAuthType.Auto;
                    }
                }
                else
                {
                    _ProxyAuthType = ZvitInterface.ProxyAuthType.Auto;
                }
            }
            else
            {
                _ProxyUrl = null;
                _ProxyLogin = string.Empty;
                _ProxyPwd = string.Empty;
            }

            // Stored as "hide" flags, so they are inverted: null or 0 shows the element and any
            // nonzero value hides it.
            ShowRegLimit = !ordr.IsREGLIMITHIDENull() && ordr.REGLIMITHIDE != 0 ? false : true;
            ShowExciseSpoiler = !ordr.IsEXCISESPOILERHIDENull() && ordr.EXCISESPOILERHIDE != 0 ? false : true;

            LoadSettings();
        }

        /// <summary>
        /// Publishes the user's proxy settings to a named shared-memory block. The layout is a
        /// 4-byte length of the payload, then URL, login and password each as a 2-byte length
        /// followed by Windows-1251 bytes, then one byte for the usage variant. Example: only a URL
        /// "abc" gives a 10-byte payload and 14 bytes in all.
        /// </summary>
        public static void WriteUserProxyToSHMem(string shName)
        {
            byte[] result;
            ZvitInterface.UserProxyDesc upd = ZvitInterface.ObjHelper.GetUser.GetUserProxy(Globals.UserID);
            using (MemoryStream ms = new MemoryStream())
            {
                short strLen = 0;

                if (upd != null && !string.IsNullOrEmpty(upd.Url))
                {
                    byte[] buffer;
                    buffer = Encoding.GetEncoding(1251).GetBytes(upd.Url);
                    // The length is stored as a 16-bit value, so each encoded string has to stay
                    // below 32768 bytes for the prefix to match the bytes written.
                    strLen = (short)buffer.Length;
                    ms.Write(BitConverter.GetBytes(strLen), 0, 2);
                    ms.Write(buffer, 0, strLen);
                }
                else
                {
                    // An empty or absent field is written as a zero length with no bytes, so the
                    // reader always finds three length prefixes.
                    ms.Write(BitConverter.GetBytes(strLen), 0, 2);
                }

                strLen = 0;
                if (upd != null && !string.IsNullOrEmpty(upd.Login))
                {
                    byte[] buffer;
                    buffer = Encoding.GetEncoding(1251).GetBytes(upd.Login);
                    strLen = (short)buffer.Length;
                    ms.Write(BitConverter.GetBytes(strLen), 0, 2);
                    ms.Write(buffer, 0, strLen);
                }
                else
                {
                    ms.Write(BitConverter.GetBytes(strLen), 0, 2);
                }

                strLen = 0;
                if (upd != null && !string.IsNullOrEmpty(upd.Pass))
                {
                    byte[] buffer;
                    buffer = Encoding.GetEncoding(1251).GetBytes(upd.Pass);
                    strLen = (short)buffer.Length;
                    ms.Write(BitConverter.GetBytes(strLen), 0, 2);
                    ms.Write(buffer, 0, strLen);
                }
                else
                {
                    ms.Write(BitConverter.GetBytes(strLen), 0, 2);
                }
                if (upd != null)
                {
                    ms.WriteByte((byte)upd.UseProxyVar);
                }
                else
                {
                    // With no proxy description the usage byte is 0.
                    ms.WriteByte((byte)0);
                }

                byte[] proxyInfo = ms.ToArray();
                // BitConverter uses the machine's byte order for both the 4-byte total and the
                // 2-byte field lengths, so the reader has to use the same order.
                byte[] lenBuffer = BitConverter.GetBytes(proxyInfo.Length);
                result = new byte[proxyInfo.Length + lenBuffer.Length];

                Array.Copy(lenBuffer, result, lenBuffer.Length);
                Array.Copy(proxyInfo, 0, result, lenBuffer.Length, proxyInfo.Length);
            }

            // The shared-memory block is sized to exactly the prefixed payload.
            DMF.Common.SharedMemory sm = new SharedMemory(shName, (uint)result.Length);
            sm.Write(result);
        }

        public static bool IsSubSysModEnabled(ZvitInterface.SubSystems subSystem, ZvitInterface.SubSystemMods modId)
        {
            return DMFEnvironment.GetObject<IGlobalConfig>().IsSubSysModEnabled(subSystem, modId);
        }

        private static bool? isUSCCertReqOffice;
        public static bool IsUSCCertReqOffice
        {
            get
            {
                if (isUSCCertReqOffice == null)
                {
                    IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                    isUSCCertReqOffice = globalConfig.IsUSCCertReqOffice;
                }

                return isUSCCertReqOffice.Value;
            }
        }

        public static bool IsUSCCertAutoProlong
        {
            get
            {
                IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                return globalConfig.IsUSCCertAutoProlong;
            }
        }

        public static bool XmlDataFilter
        {
            get
            {
                IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                return globalConfig.XmlDataFilter;
            }

            set
            {
                IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                globalConfig.XmlDataFilter = value;
            }
        }

        /// <summary>
        /// Returns false when the user-management service is unavailable.
        /// </summary>
        public static bool IsInRole(string roleName)
        {
            IManageUsersData manageUsersData = DMFEnvironment.GetObject<IManageUsersData>();
            if (manageUsersData == null)
                return false;

            return manageUsersData.IsInRole(_UserID, roleName);
        }

        public static bool IsAdministrator()
        {
            return ObjHelper.GetUser.CheckUserAdministrator(_UserID);
        }

        /// <summary>
        /// A separate flag is needed because null is a valid cached interval and cannot mark "not
        /// yet loaded"; it is volatile so other threads see it after the interval has been stored.
        /// </summary>
        static private volatile bool _WebGtIntervalInited = false;
        static private int? _CheckWebGtInterval;
        static public int? CheckWebGtInterval
        {
            get
            {
                IGlobalConfig globalConfig = DMFEnvironment.GetObject<IGlobalConfig>();
                if (!_WebGtIntervalInited)
                {
                    _CheckWebGtInterval = globalConfig.CheckWebGtInterval;
                    _WebGtIntervalInited = true;
                }
                return _CheckWebGtInterval;
            }
        }

        private static SignCheckParams _SignCheckParams;
        public static SignCheckParams SignCheckParams
        {
            // Loaded on first use for the current firm's signing-key type and kept until
            // ResetSignCheckParams clears it.
            get
            {
                if (_SignCheckParams == null)
                {
                    IDocSignStatus chkParamsProvider = DMFEnvironment.GetObject<IDocSignStatus>();
                    ZvitInterface.ACSKType acskType = Globals.SignKeyType;
                    _SignCheckParams = chkParamsProvider.LoadChkParams((int)acskType);
                }

                return _SignCheckParams;
            }
        }

        /// <summary>
        /// Clears the sign-check parameters, forces NNCheckSigner to reload on its next read, drops
        /// the cached main organization and clears the detached context cache.
        /// </summary>
        public static void ResetSignCheckParams()
        {
            _SignCheckParams = null;
            _NNCheckSignerOrg = -1;
            _MainOrg = null;
            CtxDetached.ClearCache();
        }

        static private bool isZrpInit;
        public static bool IsZrpInit
        {
            get
            {
                return isZrpInit;
            }

            set
            { isZrpInit = value; }
        }

        public static bool NewPDocXchg
        {
            get
            {
                return DMFEnvironment.GetObject<IGlobalConfig>().NewPDocXchg;
            }
        }

        public static bool UseOldPDImportAutoproc
        {
            get
            {
                return DMFEnvironment.GetObject<IGlobalConfig>().UseOldImportApproach;
            }
        }

        private static bool? _esv_new;
        public static bool ESV_NEW_09_13
        {
            get
            {
                // Cached once from the global configuration.
                if (_esv_new == null)
                {
                    _esv_new = GetGCfg().ESV_NEW_09_13;
                }
                return _esv_new.Value;
            }
        }

        private static bool _isUniCryptHDInit;
        public static bool IsUniCryptHDInit
        {
            get { return _isUniCryptHDInit; }
            set { _isUniCryptHDInit = value; }
        }

        public static void FillFirmDefaultValues()
        {
            GetGCfg().FillFirmDefaultValues();
        }

        private static ZvitInterface.PdfExportStatus _PdfExportState;

        public static bool UsePostConnection
        {
            get
            {
                return GetGCfg().UsePostConnection;
            }
        }

        public static ZvitInterface.PdfExportStatus PdfExportState
        {
            get { return _PdfExportState; }
            // Logs a journal event only on a transition into pdfRunning; setting pdfRunning again
            // while it is already running logs nothing.
            set
            {
                if ((_PdfExportState != value) && value == ZvitInterface.PdfExportStatus.pdfRunning)
                {
                    CurrentEvent(LogEnum.PdfExport, "Розпочато автоматичний експорт в PDF");
                }
                _PdfExportState = value;
            }
        }

        private static bool _ShowRegLimit = false;
        public static bool ShowRegLimit
        {
            get { return _ShowRegLimit; }
            set { _ShowRegLimit = value; }
        }

        private static bool _showExciseSpoiler = false;
        public static bool ShowExciseSpoiler
        {
            get { return _showExciseSpoiler; }
            set { _showExciseSpoiler = value; }
        }

        /// <summary>
        /// Получить коды адресата "от имени"
        /// </summary>
        public static ZvitInterface.MailAddrType AddrTypeForNaklAdd2
        {
            // Resolved from the global configuration for the current firm on every read.
            get { return GetGCfg().GetAddrTypeForNaklAdd2(Globals.CurrentFirm); }
        }

        private static LicTypeClients _LIC_TYPECLIENTS;
        public static LicTypeClients LIC_TYPECLIENTS
        {
            get { return _LIC_TYPECLIENTS; }
            set { _LIC_TYPECLIENTS = value; }
        }

        public static ZvitInterface.UserInfo GetUserInfo()
        {
            return Ctx.GetUserInfo();
        }

        private static long? _MainOrg;
        public static long MainOrg
        {
            get
            {
                // Cached ORGMAIN of the current firm, with -1 when it is absent; LoadOrgParams and
                // ResetSignCheckParams clear it so the next read queries again.
                if (_MainOrg == null)
                {
                    object[] o = ZvitInterface.ObjHelper.GetOrg.GetOrgFieldsByCode(Globals.CurrentFirm, new string[] { "ORGMAIN" });//CF
                    if (o != null && o.Length > 0 && o[0] != null && o[0] != DBNull.Value)
                    {
                        _MainOrg = Convert.ToInt64(o[0]);
                    }
                    else
                    {
                        _MainOrg = -1;
                    }
                }
                return _MainOrg.Value;
            }
            set { _MainOrg = value; }
        }

        private static string _Action;
        public static string Action
        {
            get
            {
                return _Action;
            }
            // Each assignment snapshots the current firm code and EDRPOU so IsActionForCurrentFirm
            // can later tell whether the action still applies.
            set
            {
                _Action = value;
                _ActionFirm = _CurrentFirm;
                _ActionFirmEDRPOU = _CurrentFirmEDRPOU;
            }
        }

        static long _ActionFirm = -1;
        static string _ActionFirmEDRPOU;

        /// <summary>
        /// Null EDRPOUs on either side compare as empty, so a null snapshot matches an empty
        /// current EDRPOU. Example: an action set for firm 5 returns false after CurrentFirm
        /// becomes 6.
        /// </summary>
        public static bool IsActionForCurrentFirm()
        {
            return (_ActionFirm == _CurrentFirm) && string.Equals(_ActionFirmEDRPOU ?? string.Empty, _CurrentFirmEDRPOU ?? string.Empty, StringComparison.Ordinal);
        }

        public static bool NeedBanner10p { get; set; }
        public static bool StyleHasBeenApplied { get; set; }

        /// <summary>
        /// Отдельное окно запроса сертификата открывать в Зваите, а не только в АРМ ЦЗО
        /// </summary>
        public static bool ShowCertReqExt
        {
            // Mirrors InZvit, including its caching and retry exceptions.
            get 
            {
                return InZvit; 
            }
        }

        public static bool CertExtAvailable { get; set; }
        private static CertExtInfo _CertExtInfo;
        public static CertExtInfo CertExtInfo
        {
            get 
            { 
                // Created on first read, so the getter never returns null unless null was assigned
                // through the setter.
                if (_CertExtInfo == null)
                    _CertExtInfo = new CertExtInfo();

                return _CertExtInfo; 
            }
            set { _CertExtInfo = value; }
        }

        private static string _MyDocuments;
        public static string MyDocuments
        {
            get
            {
                // Resolved once from the Personal special folder and cached.
                if (_MyDocuments == null)
                {
                    _MyDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                return _MyDocuments;
            }
        }

        /// <summary>
        /// Разрешено ли редактирование Fast Reports в сервере целевых репортов
        /// </summary>
        public static bool EditFastReport
        {
            get
            {
                return GetGCfg().EditFastReport;
            }
        }

        private static bool useSound = false;
        /// <summary>
        /// Saved under the USESOUND key when it changes; LoadSettings applies a stored value only
        /// if it parses as a boolean.
        /// </summary>
        public static bool UseSound
        {
            get { return useSound; }
            set
            {
                if (useSound != value)
                {
                    useSound = value;
                    SaveSettings();
                }
            }
        }
    }
}
