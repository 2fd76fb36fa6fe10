using System;

namespace ZvitInterface
{
    /// <summary>Program-wide settings kept by the server.</summary>
    public interface IGlobalConfig
    {
        bool SaveBackup { get; set; }

        string BackupDir { get; set; }

        bool XmlDataFilter { get; set; }

        bool MergedDocumentsEditAllow { get; set; }

        bool UseOcspTsp { get; }

        bool EditForm { get; }

        bool UseDirectRoute { get; }

        bool UseDirectConnection { get; }

        bool InZvit { get; }

        bool EnableDesign { get; }

        bool ModernView { get; }

        bool PFUArm { get; }

        bool IsUSCCertReqOffice { get; }

        bool IsUSCCertAutoProlong { get; }

        bool NewPDocXchg { get; }

        bool UseOldImportApproach { get; }

        bool ESV_NEW_09_13 { get; }

        bool UsePostConnection { get; }

        bool EditFastReport { get; }

        string TmplDir { get; }

        string SVNTmplDir { get; }

        string SDOCertInn { get; }

        string SDOAddr { get; }

        string SDOEMail { get; }

        string PrgName { get; }

        string PrgNameWithVersion { get; }

        string Version { get; }

        string VersionRaw { get; }

        string DBVersionRaw { get; }

        /// <summary>Temporary folder on the server's machine.</summary>
        string TempDir { get; }

        /// <summary>Name of the server's machine.</summary>
        string MachineName { get; }

        GlobalCfgPrgType PrgType { get; }

        CfgLang Lang { get; }

        CfgLaw Law { get; }

        PrgInteropMode InteropMode { get; }

        int? CheckWebGtInterval { get; }

        bool GetCheckUsrLoginProc();

        void SaveCheckUsrLoginProc(bool value);

        string BuhINN(long firm);

        string DirINN(long firm);

        ACSKType SighKeyType(long firm);

        void SaveKeyType(ACSKType keyType, long firm);

        bool GovUseTsp(long user);

        void SaveSdo2(bool use);

        DateTime GetWorkDateBeg(long firm);

        bool IsSubSysModEnabled(SubSystems subSystem, SubSystemMods modId);

        void FillFirmDefaultValues();

        MailAddrType GetAddrTypeForNaklAdd2(long firm);

        /// <summary>
        /// The help file when the server has a newer one than the local copy (time and size given, or
        /// null), else a null body; with the server file's time.
        /// </summary>
        (byte[], DateTime?) RequestHelpFile(string fileName, ref DateTime? localFileCreationTime, long? localFileSize);

        /// <summary>Free space on a disk of the server's machine, in MB.</summary>
        ulong GetDiskFreeMB(string path);

        int GetKerberosConnectionTimeout();
    }
}
