/*
 * Maps a backup file's name to its BackupFileType by extension alone; the extension is upper-cased
 * first, so "a.zbk" and "A.ZBK" match alike.
 */
using System;
using System.IO;

namespace ZvitInterface.Backup
{
    /// <summary>Backup file extensions: .ZBK (firms), .ZBF (full), .FZBK, .FBK (server copy).</summary>
    public static class BakFileExt
    {
        public static BackupFileType GetTypeByFileName(string fileName)
        {
            switch (Path.GetExtension(fileName).ToUpperInvariant())
            {
                case ".ZBK": return BackupFileType.Zbk;
                case ".ZBF": return BackupFileType.Zbf;
                case ".FZBK": return BackupFileType.FZbk;
                case ".FBK": return BackupFileType.Server;
                // Any other extension, or none at all, throws a plain Exception whose message
                // includes the file name.
                default: throw new Exception("Невідомий тип файлу резервної копії: " + fileName);
            }
        }
    }
}
