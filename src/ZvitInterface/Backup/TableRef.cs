namespace ZvitInterface.Backup
{
    /// <summary>
    /// A reference of a backup table: its SrcField holds the key DstField of table DstTable
    /// (SDstTable: that table's name in the archive). A cyclic reference is remapped after upload.
    /// </summary>
    public class TableRef
    {
        public string DstTable { get; set; }

        public string SDstTable { get; set; }

        public string DstField { get; set; }

        public string SrcField { get; set; }

        public bool IsCycleRef { get; set; }
    }
}
