using System.Data;

namespace PayInterface.Backup
{
    /// <summary>Schema of a payroll table in a backup: the columns its records are written with.</summary>
    public class TableSchema
    {
        public DataTable Table { get; set; }
    }
}
