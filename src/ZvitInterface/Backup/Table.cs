using System.Collections.Generic;

namespace ZvitInterface.Backup
{
    /// <summary>
    /// A table of the backup tree: Name in the database, SName in the archive, key column and its
    /// generator. FullBak tables are kept whole (never cleared or restored per firm); OnlyNew tables
    /// get only rows whose OnlyNewKeys are new; Portion tables are uploaded in batches.
    /// </summary>
    public class Table
    {
        public string Name { get; set; }

        public string SName { get; set; }

        public string Key { get; set; }

        public string Gen { get; set; }

        public bool FullBak { get; set; }

        public bool OnlyNew { get; set; }

        public bool Portion { get; set; }

        public List<string> OnlyNewKeys { get; set; } = new List<string>();

        public TableRefList RefsTo { get; set; } = new TableRefList();
    }
}
