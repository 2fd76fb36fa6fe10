// Stand-in for the application server's global configuration service: values from the store's GCFG table.
using System;
using System.Globalization;
using System.IO;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IGlobalConfig
    {
        private T E<T>(string name, T def) where T : struct => Enum.TryParse(Setting(name), out T v) ? v : def;

        public bool SaveBackup { get => Flag("SaveBackup"); set => SetSetting("SaveBackup", value); }
        public string BackupDir { get => Setting("BackupDir") ?? Path.GetTempPath(); set => SetSetting("BackupDir", value); }
        public bool XmlDataFilter { get => Flag("XmlDataFilter"); set => SetSetting("XmlDataFilter", value); }
        public bool MergedDocumentsEditAllow { get => Flag("MergedDocumentsEditAllow"); set => SetSetting("MergedDocumentsEditAllow", value); }
        public bool UseOcspTsp => Flag("UseOcspTsp");
        public bool EditForm => Flag("EditForm");
        public bool UseDirectRoute => Flag("UseDirectRoute");
        public bool UseDirectConnection => Flag("UseDirectConnection");
        public bool InZvit => Flag("InZvit");
        public bool EnableDesign => Flag("EnableDesign");
        public bool ModernView => Flag("ModernView");
        public bool PFUArm => Flag("PFUArm");
        public bool IsUSCCertReqOffice => Flag("IsUSCCertReqOffice");
        public bool IsUSCCertAutoProlong => Flag("IsUSCCertAutoProlong");
        public bool NewPDocXchg => Flag("NewPDocXchg");
        public bool UseOldImportApproach => Flag("UseOldImportApproach");
        public bool ESV_NEW_09_13 => Flag("ESV_NEW_09_13");
        public bool UsePostConnection => Flag("UsePostConnection");
        public bool EditFastReport => Flag("EditFastReport");
        public string TmplDir => Setting("TmplDir") ?? "";
        public string SVNTmplDir => Setting("SVNTmplDir") ?? "";
        public string SDOCertInn => Setting("SDOCertInn") ?? "";
        public string SDOAddr => Setting("SDOAddr") ?? "";
        public string SDOEMail => Setting("SDOEMail") ?? "";
        public string PrgName => Setting("PrgName") ?? "";
        public string PrgNameWithVersion => PrgName + " " + Version;
        public string Version => Setting("Version") ?? "1.0";
        public string VersionRaw => Setting("VersionRaw") ?? "10000";
        public string DBVersionRaw => Setting("DBVersionRaw") ?? "10000";
        public string TempDir => Path.GetTempPath();
        public string MachineName => Environment.MachineName;
        public GlobalCfgPrgType PrgType => E("PrgType", default(GlobalCfgPrgType));
        public CfgLang Lang => E("Lang", default(CfgLang));
        public CfgLaw Law => E("Law", default(CfgLaw));
        public PrgInteropMode InteropMode => E("InteropMode", default(PrgInteropMode));
        public int? CheckWebGtInterval => int.TryParse(Setting("CheckWebGtInterval"), out int v) ? v : (int?)null;
        public bool GetCheckUsrLoginProc() => Flag("CheckUsrLoginProc");
        public void SaveCheckUsrLoginProc(bool value) => SetSetting("CheckUsrLoginProc", value);
        public string BuhINN(long firm) => Setting("BuhINN@" + firm) ?? "";
        public string DirINN(long firm) => Setting("DirINN@" + firm) ?? "";
        public ACSKType SighKeyType(long firm) => E("KeyType@" + firm, default(ACSKType));
        public void SaveKeyType(ACSKType keyType, long firm) => SetSetting("KeyType@" + firm, keyType);
        public bool GovUseTsp(long user) => Flag("GovUseTsp");
        public void SaveSdo2(bool use) => SetSetting("Sdo2", use);
        public DateTime GetWorkDateBeg(long firm) =>
            DateTime.TryParse(Setting("WorkDateBeg"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : new DateTime(2000, 1, 1);
        public bool IsSubSysModEnabled(SubSystems subSystem, SubSystemMods modId) => Flag("Mod@" + subSystem + "@" + modId);
        public void FillFirmDefaultValues() { }
        public MailAddrType GetAddrTypeForNaklAdd2(long firm) => E("AddrTypeForNaklAdd2", default(MailAddrType));

        public (byte[], DateTime?) RequestHelpFile(string fileName, ref DateTime? localFileCreationTime, long? localFileSize)
        {
            // The server's help files lie in the folder named by the HelpDir setting.
            string file = Path.Combine(Setting("HelpDir") ?? Path.GetTempPath(), fileName);
            if (!File.Exists(file))
                return (null, null);
            DateTime time = File.GetLastWriteTime(file);
            if (localFileCreationTime == time && localFileSize == new FileInfo(file).Length)
                return (null, time);
            return (File.ReadAllBytes(file), time);
        }

        public ulong GetDiskFreeMB(string path) => (ulong)(new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace / (1024 * 1024));
        public int GetKerberosConnectionTimeout() => int.TryParse(Setting("KerberosTimeout"), out int v) ? v : 30;
    }
}
