// Stand-in for the SQL Server Compact 4.0 connection (System.Data.SqlServerCe.SqlCeConnection):
// wraps a Mono.Data.Sqlite connection on the file named by the SQL CE connection string.

using System.Data.Common;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to a database file, given by a SQL Server Compact connection string.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private const string DataDirectoryMacro = "|DataDirectory|";

        private string _connectionString = string.Empty;

        /// <summary>
        /// Creates a closed connection with no connection string.
        /// </summary>
        public SqlCeConnection()
        {
            Inner = new SqliteConnection();
        }

        /// <summary>
        /// The SQLite connection every call is handed on to.
        /// </summary>
        internal SqliteConnection Inner { get; }

        /// <summary>
        /// The SQL CE connection string, e.g. "Data Source=|DataDirectory|\EvroNo.sdf". Only
        /// Data Source is used; other keys (Password, Max Database Size, ...) are ignored.
        /// </summary>
        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value ?? string.Empty; }
        }

        /// <summary>
        /// The database file, with |DataDirectory| expanded.
        /// </summary>
        public override string DataSource
        {
            get { return ResolveDataSource(_connectionString); }
        }

        /// <summary>
        /// The database file, as for <see cref="DataSource"/>.
        /// </summary>
        public override string Database
        {
            get { return DataSource; }
        }

        /// <summary>
        /// The version of the SQLite engine underneath.
        /// </summary>
        public override string ServerVersion
        {
            get { return Inner.ServerVersion; }
        }

        /// <summary>
        /// Whether the connection is open.
        /// </summary>
        public override ConnectionState State
        {
            get { return Inner.State; }
        }

        /// <summary>
        /// Opens the database file, creating it when it does not exist. The file is kept in
        /// SQLite's write-ahead journal mode, so that, as in SQL CE, a writer does not wait for
        /// another connection's open reader.
        /// </summary>
        public override void Open()
        {
            var builder = new DbConnectionStringBuilder();
            builder["Data Source"] = ResolveDataSource(_connectionString);
            builder["Version"] = 3;
            builder["Journal Mode"] = "WAL";
            Inner.ConnectionString = builder.ConnectionString;
            Inner.Open();
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public override void Close()
        {
            Inner.Close();
        }

        /// <summary>
        /// Handed on to the SQLite connection.
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// Starts a transaction; SQLite knows Serializable and ReadCommitted, and every other
        /// level is taken as ReadCommitted (SQL CE's default).
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            var level = isolationLevel == IsolationLevel.Serializable ? IsolationLevel.Serializable : IsolationLevel.ReadCommitted;
            return new SqlCeTransaction(this, Inner.BeginTransaction(level));
        }

        /// <summary>
        /// Creates a command on this connection.
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        /// <summary>
        /// Closes and releases the SQLite connection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The file named by Data Source: |DataDirectory| becomes the AppDomain's "DataDirectory"
        /// (or its base directory when unset), and backslashes become the OS separator.
        /// </summary>
        private static string ResolveDataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            if (!builder.TryGetValue("Data Source", out value))
            {
                return string.Empty;
            }

            var path = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (path.StartsWith(DataDirectoryMacro, StringComparison.OrdinalIgnoreCase))
            {
                var directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(directory))
                {
                    directory = AppDomain.CurrentDomain.BaseDirectory;
                }

                path = directory.TrimEnd('\\', '/') + "\\" + path.Substring(DataDirectoryMacro.Length).TrimStart('\\', '/');
            }

            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
