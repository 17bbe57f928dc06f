// Stand-in for the SQL Server Compact 4.0 transaction (System.Data.SqlServerCe.SqlCeTransaction):
// wraps a Mono.Data.Sqlite transaction.

using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A transaction on a <see cref="SqlCeConnection"/>.
    /// </summary>
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        /// <summary>
        /// The SQLite transaction every call is handed on to.
        /// </summary>
        internal SqliteTransaction Inner { get; }

        /// <summary>
        /// The isolation level SQLite runs the transaction with.
        /// </summary>
        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        /// <summary>
        /// The connection the transaction runs on.
        /// </summary>
        protected override DbConnection DbConnection
        {
            get { return _connection; }
        }

        /// <summary>
        /// Commits the transaction.
        /// </summary>
        public override void Commit()
        {
            Inner.Commit();
        }

        /// <summary>
        /// Rolls the transaction back.
        /// </summary>
        public override void Rollback()
        {
            Inner.Rollback();
        }

        /// <summary>
        /// Releases the transaction, rolling it back when it was neither committed nor rolled back.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
