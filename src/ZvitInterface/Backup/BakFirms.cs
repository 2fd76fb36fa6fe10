using System.Collections.Generic;

namespace ZvitInterface.Backup
{
    /// <summary>The firms of a backup; FullBackup marks a whole-database (ZBF) backup.</summary>
    public class BakFirms : List<BakFirm>
    {
        public bool FullBackup { get; set; }
    }
}
