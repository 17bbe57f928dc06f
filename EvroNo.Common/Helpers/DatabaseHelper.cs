using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace EvroNo.Common.Helpers
{
    /// <summary>
    /// Runs SQL through a provider factory. Values are bound in order to the SQL's @names, each
    /// name taking the next value at its first appearance.
    /// </summary>
    public static class DatabaseHelper
    {
        /// <summary>
        /// Executes SQL and returns the first column of the first row; null when there is no row.
        /// </summary>
        /// <param name="factory">The provider factory.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="sql">The SQL.</param>
        /// <param name="values">The values of the SQL's @names, in order.</param>
        /// <returns>The value.</returns>
        public static object ExecuteScalar(DbProviderFactory factory, string connectionString, string sql, params object[] values)
        {
            using (var connection = Open(factory, connectionString))
            using (var command = CreateCommand(factory, connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Executes SQL and returns the number of rows it changed.
        /// </summary>
        /// <param name="factory">The provider factory.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="sql">The SQL.</param>
        /// <param name="values">The values of the SQL's @names, in order.</param>
        /// <returns>The number of rows changed.</returns>
        public static int ExecuteNonQuery(DbProviderFactory factory, string connectionString, string sql, params object[] values)
        {
            using (var connection = Open(factory, connectionString))
            using (var command = CreateCommand(factory, connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static DbConnection Open(DbProviderFactory factory, string connectionString)
        {
            var connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
            return connection;
        }

        private static DbCommand CreateCommand(DbProviderFactory factory, DbConnection connection, string sql, object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            if (values == null || values.Length == 0)
                return command;

            var names = Regex.Matches(sql, @"@\w+").Cast<Match>().Select(m => m.Value).Distinct().ToArray();
            for (var i = 0; i < names.Length && i < values.Length; i++)
            {
                var parameter = factory.CreateParameter();
                parameter.ParameterName = names[i];
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }

            return command;
        }
    }
}
