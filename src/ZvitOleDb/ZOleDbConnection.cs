/*
 * Wraps a provider connection that is created only when Open runs. Open picks a factory from
 * Providers by the connection string's Provider value, or uses a System.Data.OleDb connection
 * otherwise. Later properties, commands and transactions go to that inner connection. Before Open,
 * Database, DataSource and ServerVersion read as empty and State as Closed, while ChangeDatabase,
 * CreateCommand and BeginTransaction must follow Open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace ZvitOleDb
{
    /// <summary>
    /// The program's OLE DB connection. It hands every call on to a provider connection chosen by the
    /// connection string's "Provider": one registered in Providers under that name, otherwise the
    /// system's OLE DB (System.Data.OleDb).
    /// </summary>
    public class ZOleDbConnection : DbConnection
    {
        /// <summary>Provider connections by OLE DB provider name, set by the caller.</summary>
        public static IDictionary<string, Func<DbConnection>> Providers { get; } = new Dictionary<string, Func<DbConnection>>(StringComparer.OrdinalIgnoreCase);

        private DbConnection _Inner;

        public override string ConnectionString { get; set; }

        public override string Database => _Inner?.Database ?? string.Empty;

        public override string DataSource => _Inner?.DataSource ?? string.Empty;

        public override string ServerVersion => _Inner?.ServerVersion ?? string.Empty;

        public override ConnectionState State => _Inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            // DbConnectionStringBuilder matches keys regardless of case, so "provider=..." is
            // found too. A string without that key leaves provider null and falls to
            // OleDbConnection.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            object provider;
            builder.TryGetValue("Provider", out provider);
            Func<DbConnection> create;
            // The name lookup ignores case, so "MSDASQL" finds a factory registered as "msdasql".
            if (provider != null && Providers.TryGetValue(provider.ToString(), out create))
                _Inner = create();
            else
                _Inner = new OleDbConnection();
            // The inner connection gets the whole string, Provider key included.
            _Inner.ConnectionString = ConnectionString;
            _Inner.Open();
        }

        public override void Close()
        {
            _Inner?.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            _Inner.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// CreateDbCommand returns this same wrapper, so commands made through the base
        /// DbConnection API are wrapped as well.
        /// </summary>
        public new ZOleDbCommand CreateCommand()
        {
            return new ZOleDbCommand(this, _Inner.CreateCommand());
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return _Inner.BeginTransaction(isolationLevel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _Inner?.Dispose();
            base.Dispose(disposing);
        }
    }
}
