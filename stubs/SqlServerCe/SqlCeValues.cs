// Stand-in for SQL Server Compact's own value types: how the SQL CE stand-in stores .NET values
// in SQLite (Guid as "D" text, DateTime as sortable invariant text, bool as 0/1) and turns stored
// values back into the .NET types of the declared column types.

using System.Globalization;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Conversions between .NET values and the values stored in SQLite.
    /// </summary>
    internal static class SqlCeValues
    {
        /// <summary>
        /// The stored form of a DateTime: sortable, fixed width, invariant.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        /// <summary>
        /// The value to bind for a parameter value: Guid, DateTime and bool in their stored forms,
        /// null as NULL, anything else as it is.
        /// </summary>
        public static object ToStored(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            if (value is Guid)
            {
                return ((Guid)value).ToString("D");
            }

            if (value is DateTime)
            {
                return ((DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            }

            if (value is bool)
            {
                return (bool)value ? 1L : 0L;
            }

            return value;
        }

        /// <summary>
        /// The .NET type of a declared column type (e.g. "NVARCHAR(50)"), or null for an unknown
        /// or missing one (an expression such as COUNT(*)).
        /// </summary>
        public static Type ColumnType(string declaredType)
        {
            var name = (declaredType ?? string.Empty).Trim().ToUpperInvariant();
            var bracket = name.IndexOf('(');
            if (bracket >= 0)
            {
                name = name.Substring(0, bracket).Trim();
            }

            switch (name)
            {
                case "UNIQUEIDENTIFIER":
                    return typeof(Guid);
                case "INT":
                    return typeof(int);
                case "BIGINT":
                    return typeof(long);
                case "BIT":
                    return typeof(bool);
                case "DATETIME":
                    return typeof(DateTime);
                case "FLOAT":
                    return typeof(double);
                case "NVARCHAR":
                case "NCHAR":
                case "NTEXT":
                    return typeof(string);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converts a stored value (as Mono.Data.Sqlite hands it over) to the given type; DBNull
        /// stays DBNull.
        /// </summary>
        public static object ToClr(object value, Type type)
        {
            if (value is DBNull || value.GetType() == type)
            {
                return value;
            }

            if (type == typeof(Guid))
            {
                var bytes = value as byte[];
                return bytes != null ? new Guid(bytes) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            }

            if (type == typeof(DateTime) && value is string)
            {
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            }

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
