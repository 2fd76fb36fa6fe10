using System;
using System.IO;

namespace ZvitInterface.Backup
{
    /// <summary>
    /// The header at the start of a backup file (ZBK/ZBF), before the zip data. Layout, all
    /// little-endian as BinaryReader/BinaryWriter read and write it:
    ///   Int32 Version (program version that wrote it, Major*100000 + Minor*1000 + Build)
    ///   Int32 FirmCount
    ///   Boolean FullBackup, then per firm: String EDRPOU, String Dept, String Name
    ///     (BinaryWriter strings: 7-bit length prefix + UTF-8)
    ///   Int32 PFUArm (1 when written by the PFU-ARM edition)
    /// FromStream, ReadFirms and FromStream_OtherParams read these three parts in turn.
    /// </summary>
    public class Header
    {
        /// <summary>First version whose archives carry the PFU-ARM mark (11.00.000).</summary>
        public const int RK_ARM_VERSION = 1100000;

        /// <summary>Type marker of the "header" entry of a full archive.</summary>
        public const int TYPE_VERSION = 3;

        /// <summary>First version whose archives carry RDINPROC (10.01.210).</summary>
        private const int RDINPROC_VERSION = 1001210;

        private int _PrgVersion;

        public int Version { get; set; }

        public int FirmCount { get; private set; }

        public int PFUArm { get; set; }

        public int BackupTypeVersion { get; set; }

        public Version BackupVersion => ConvertInt32ToVersion(Version);

        public string BackupVersionStr
        {
            get
            {
                Version v = BackupVersion;
                return string.Format("{0:D}.{1:D2}.{2:D3}", v.Major, v.Minor, v.Build);
            }
        }

        /// <summary>An archive can be restored by a program of the same or a later version.</summary>
        public bool CanRestore => Version <= _PrgVersion;

        public bool NeedUpdateRDINPROC()
        {
            return Version < RDINPROC_VERSION;
        }

        /// <summary>10.01.210 is stored as 1001210.</summary>
        public static Version ConvertInt32ToVersion(int version)
        {
            return new Version(version / 100000, version / 1000 % 100, version % 1000);
        }

        public static Header FromStream(BinaryReader rdr, int prgVersion)
        {
            Header hdr = new Header();
            hdr._PrgVersion = prgVersion;
            hdr.Version = rdr.ReadInt32();
            hdr.FirmCount = rdr.ReadInt32();
            return hdr;
        }

        public static BakFirms ReadFirms(BinaryReader rdr, int count)
        {
            BakFirms firms = new BakFirms();
            firms.FullBackup = rdr.ReadBoolean();
            for (int i = 0; i < count; i++)
                firms.Add(new BakFirm() { EDRPOU = rdr.ReadString(), Dept = rdr.ReadString(), Name = rdr.ReadString() });
            return firms;
        }

        public static Header FromStream_OtherParams(BinaryReader rdr, Header hdr)
        {
            hdr.PFUArm = rdr.ReadInt32();
            return hdr;
        }

        /// <summary>Writes the header with the firm list, as the three readers above read it.</summary>
        public void ToStream(BinaryWriter wr, BakFirms firms)
        {
            FirmCount = firms.Count;
            wr.Write(Version);
            wr.Write(FirmCount);
            wr.Write(firms.FullBackup);
            foreach (BakFirm firm in firms)
            {
                wr.Write(firm.EDRPOU ?? string.Empty);
                wr.Write(firm.Dept ?? string.Empty);
                wr.Write(firm.Name ?? string.Empty);
            }
            wr.Write(PFUArm);
        }
    }
}
