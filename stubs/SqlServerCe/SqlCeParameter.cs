// Stand-in for the SQL Server Compact 4.0 parameter (System.Data.SqlServerCe.SqlCeParameter):
// holds a named value and hands it on to SQLite as a Mono.Data.Sqlite parameter in the stored
// form (Guid as "D" text, DateTime as sortable text, bool as 0/1).

using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A command parameter, named as in the SQL (e.g. "@cabinetId").
    /// </summary>
    public sealed class SqlCeParameter : DbParameter
    {
        private string _parameterName = string.Empty;
        private string _sourceColumn = string.Empty;

        /// <summary>
        /// The type given by the caller; DbType.Object when none was given.
        /// </summary>
        public override DbType DbType { get; set; } = DbType.Object;

        /// <summary>
        /// The direction; only Input is handed on.
        /// </summary>
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        /// <summary>
        /// Whether the parameter accepts nulls.
        /// </summary>
        public override bool IsNullable { get; set; }

        /// <summary>
        /// The name, as used in the SQL.
        /// </summary>
        public override string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value ?? string.Empty; }
        }

        /// <summary>
        /// The size; not used by SQLite.
        /// </summary>
        public override int Size { get; set; }

        /// <summary>
        /// The source column; not used here.
        /// </summary>
        public override string SourceColumn
        {
            get { return _sourceColumn; }
            set { _sourceColumn = value ?? string.Empty; }
        }

        /// <summary>
        /// Not used here.
        /// </summary>
        public override bool SourceColumnNullMapping { get; set; }

        /// <summary>
        /// The value, as the caller gave it.
        /// </summary>
        public override object Value { get; set; }

        /// <summary>
        /// Forgets the type given by the caller.
        /// </summary>
        public override void ResetDbType()
        {
            DbType = DbType.Object;
        }

        /// <summary>
        /// The SQLite parameter to bind: the same name, the value in its stored form.
        /// </summary>
        internal SqliteParameter ToSqlite()
        {
            return new SqliteParameter(ParameterName, SqlCeValues.ToStored(Value));
        }
    }
}
