/*
 * Wraps a provider's DbCommand so that it reports the ZOleDbConnection it was made for as its
 * connection. Text, timeout, type, parameters, transaction, preparation and execution all pass
 * straight to the inner command. The wrapper owns the inner command and disposes of it along with
 * itself.
 */
using System.Data;
using System.Data.Common;

namespace ZvitOleDb
{
    /// <summary>A command of a ZOleDbConnection, handed on to the provider's command.</summary>
    public class ZOleDbCommand : DbCommand
    {
        private readonly DbCommand _Inner;
        private ZOleDbConnection _Connection;

        public ZOleDbCommand(ZOleDbConnection connection, DbCommand inner)
        {
            _Connection = connection;
            _Inner = inner;
        }

        public override string CommandText
        {
            get { return _Inner.CommandText; }
            set { _Inner.CommandText = value; }
        }

        public override int CommandTimeout
        {
            get { return _Inner.CommandTimeout; }
            set { _Inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _Inner.CommandType; }
            set { _Inner.CommandType = value; }
        }

        /// <summary>
        /// Kept on the wrapper only; the inner command's DesignTimeVisible is never set.
        /// </summary>
        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _Inner.UpdatedRowSource; }
            set { _Inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _Connection; }
            // The cast makes any connection other than a ZOleDbConnection throw
            // InvalidCastException, while null passes; the inner command's own connection stays
            // unchanged.
            set { _Connection = (ZOleDbConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => _Inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get { return _Inner.Transaction; }
            set { _Inner.Transaction = value; }
        }

        /// <summary>Adds a named parameter of the type and returns it for its value to be set.</summary>
        public DbParameter AddParameter(string name, DbType type)
        {
            // Created by the inner command so that it has the provider's parameter type, then
            // added to the inner collection, which is also the wrapper's Parameters; for example,
            // AddParameter("@id", DbType.Int64).Value = 5.
            DbParameter p = _Inner.CreateParameter();
            p.ParameterName = name;
            p.DbType = type;
            _Inner.Parameters.Add(p);
            return p;
        }

        public override void Cancel()
        {
            _Inner.Cancel();
        }

        public override int ExecuteNonQuery()
        {
            return _Inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return _Inner.ExecuteScalar();
        }

        public override void Prepare()
        {
            _Inner.Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            return _Inner.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return _Inner.ExecuteReader(behavior);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the inner command only on Dispose, not from a finalizer, because the inner
            // command may already have been finalized by then.
            if (disposing)
                _Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
