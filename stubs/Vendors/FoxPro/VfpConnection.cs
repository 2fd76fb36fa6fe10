// Stands in for the Visual FoxPro OLE DB provider (VFPOLEDB.1): the folder in "Data Source" is the database,
// its .DBF files are the tables.
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace FoxPro
{
    public class VfpConnection : DbConnection
    {
        private ConnectionState _State = ConnectionState.Closed;

        /// <summary>The table opened by the last USE of a script (the data session's work area).</summary>
        internal string UsedTable;

        public override string ConnectionString { get; set; }

        public override string DataSource
        {
            get
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
                return (string)builder["Data Source"];
            }
        }

        public override string Database => DataSource;

        public override string ServerVersion => "09.00.0000.0000";

        public override ConnectionState State => _State;

        public override void Open()
        {
            _State = ConnectionState.Open;
        }

        public override void Close()
        {
            UsedTable = null;
            _State = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new VfpCommand { Connection = this };
        }

        /// <summary>The file of a table named in a command: in the database folder, .DBF when no extension is given.</summary>
        internal string TablePath(string name)
        {
            return Path.Combine(DataSource, Path.HasExtension(name) ? name : name + ".DBF");
        }
    }
}
