// Stand-in for the SQL Server Compact 4.0 ADO.NET provider factory (System.Data.SqlServerCe,
// invariant name "System.Data.SqlServerCe.4.0"): creates the stand-in's connections, commands
// and parameters, which hand every call on to SQLite through Mono.Data.Sqlite.

using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The provider factory that DbProviderFactories hands out for "System.Data.SqlServerCe.4.0".
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        /// <summary>
        /// The one instance; DbProviderFactories reads this field.
        /// </summary>
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        private SqlCeProviderFactory()
        {
        }

        /// <summary>
        /// Creates a new, closed connection.
        /// </summary>
        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }

        /// <summary>
        /// Creates a new command with no connection.
        /// </summary>
        public override DbCommand CreateCommand()
        {
            return new SqlCeCommand();
        }

        /// <summary>
        /// Creates a new parameter.
        /// </summary>
        public override DbParameter CreateParameter()
        {
            return new SqlCeParameter();
        }
    }
}
