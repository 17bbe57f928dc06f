// Stand-in for the SQL Server Compact 4.0 command (System.Data.SqlServerCe.SqlCeCommand): wraps a
// Mono.Data.Sqlite command. A script of several statements separated by ';' runs whole; scalars
// and rows come back with SQL CE's types (see SqlCeDataReader).

using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A SQL command on a <see cref="SqlCeConnection"/>.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;

        /// <summary>
        /// The SQL text; may hold several statements separated by ';'.
        /// </summary>
        public override string CommandText
        {
            get { return _inner.CommandText; }
            set { _inner.CommandText = value; }
        }

        /// <summary>
        /// Seconds to wait for a locked database before failing.
        /// </summary>
        public override int CommandTimeout
        {
            get { return _inner.CommandTimeout; }
            set { _inner.CommandTimeout = value; }
        }

        /// <summary>
        /// The command type; only Text is supported.
        /// </summary>
        public override CommandType CommandType
        {
            get { return _inner.CommandType; }
            set { _inner.CommandType = value; }
        }

        /// <summary>
        /// Handed on to the SQLite command.
        /// </summary>
        public override bool DesignTimeVisible
        {
            get { return _inner.DesignTimeVisible; }
            set { _inner.DesignTimeVisible = value; }
        }

        /// <summary>
        /// Handed on to the SQLite command.
        /// </summary>
        public override UpdateRowSource UpdatedRowSource
        {
            get { return _inner.UpdatedRowSource; }
            set { _inner.UpdatedRowSource = value; }
        }

        /// <summary>
        /// The connection the command runs on.
        /// </summary>
        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set
            {
                _connection = (SqlCeConnection)value;
                _inner.Connection = _connection?.Inner;
            }
        }

        /// <summary>
        /// The parameters, bound by name.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        /// <summary>
        /// The transaction the command runs in.
        /// </summary>
        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set
            {
                _transaction = (SqlCeTransaction)value;
                _inner.Transaction = _transaction?.Inner;
            }
        }

        /// <summary>
        /// Asks SQLite to stop the running command.
        /// </summary>
        public override void Cancel()
        {
            _inner.Cancel();
        }

        /// <summary>
        /// Runs every statement of the text and returns the number of rows changed.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            BindParameters();
            return _inner.ExecuteNonQuery();
        }

        /// <summary>
        /// The first column of the first row (null when there is no row), typed as the reader
        /// types it: an expression such as COUNT(*) or MAX(...) comes back as Int32 when it fits.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Handed on to the SQLite command.
        /// </summary>
        public override void Prepare()
        {
            _inner.Prepare();
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        /// <summary>
        /// Runs the text and returns a reader over its rows.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            BindParameters();
            return new SqlCeDataReader(_inner.ExecuteReader(behavior));
        }

        /// <summary>
        /// Releases the SQLite command.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }

            base.Dispose(disposing);
        }

        private void BindParameters()
        {
            _inner.Parameters.Clear();
            foreach (var parameter in _parameters.Items)
            {
                _inner.Parameters.Add(parameter.ToSqlite());
            }
        }
    }
}
